/*
 * Lists the dungeons whose trophy value is zero or more and opens a ranking window for the one the
 * player picks. An explain window describes the dungeon under the cursor. Create loads the dungeon
 * table synchronously and fills _dungeonList in step with the menu text, so menu row n maps to
 * _dungeonList[n]. Update switches between Top and Ranking. When the ranking window closes, it is
 * disposed and Open resets the state and reopens the list.
 */
using System.Collections.Generic;
using System.Linq;

using Alvanix;
using Alvanix.rLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

using JaldaVel.Data;


namespace JaldaVel
{
	public class BoardMenuWindow : IMenuWindow
	{
		private rResourceTag _resTag = new rResourceTag("Board");
		private rDatabase<Data.DungeonData> _dungeonDB;

		/// <summary>
		/// Maps rows to dungeons. For example, if only table rows 0, 2 and 5 have Trophy &gt;= 0,
		/// the list is {0, 2, 5}, and selecting menu row 1 opens the ranking for dungeon 2.
		/// </summary>
		private List<DungeonID> _dungeonList = new List<DungeonID>();

		enum State
		{
			Top,
			Archive,
			Ranking,
		}

		private State _state;
		private SimpleTextMenu _window;
		/// <summary>
		/// Created with a null owner because here it only shows text given through SetItemText.
		/// </summary>
		private ItemExplainMenuWindow _explainWindow = new ItemExplainMenuWindow(null);
		private RankingWindow _rankingWindow;

		public bool IsOpen { get { return (null != _window && (_window.IsOpen || State.Top != _state)); } }

		public BoardMenuWindow()
		{
		}

		~BoardMenuWindow()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (null != _window)
			{
				_window.Dispose();
				_window = null;
			}

			if (null != _rankingWindow)
			{
				_rankingWindow.Dispose();
				_rankingWindow = null;
			}

			_explainWindow.Dispose();
			_resTag.Free();
		}

		public bool Create()
		{
			_dungeonDB = new rDatabase<Data.DungeonData>(Data.DungeonData.CreateDB);
			_dungeonDB.LoadDataSync(_resTag.Get<rResourceFile>("database/Dungeon.dat"));

			List<string> conts = new List<string>();
			for (int i = 0; i < _dungeonDB.Length; i++)
			{
				Data.DungeonData data = _dungeonDB.GetData(i);
				// Rows with a negative Trophy value are skipped, so they never appear in the menu
				// or in _dungeonList.
				if (0 <= (int)data.Trophy)
				{
					_dungeonList.Add((DungeonID)i);
					conts.Add(GameMain.I.TextManager.GetText(TextC.RankingItemName, GameMain.I.TextManager.GetText(data.Name)));
				}
			}

			_window = new SimpleTextMenu();
			_window.Initialize(1, 6, new rRect(236, 100, -1, 30), rAnchor.At.CenterMiddle,
								conts.ToArray()); 

			bool ret = _window.Create();
			_window.IsFocus = true;
			_window.IsSelectVisible = true;

			_explainWindow.Create();

			return ret;
		}

		public bool Open()
		{
			if (null == _window)
			{
				return false;
			}

			// Open is also the return path from Ranking, so it resets the state to Top each time
			// it runs.
			_state = State.Top;
			GameMain.I.UIPannel.SetBackButton(true);

			_explainWindow.Open();
			return _window.Open();
		}

		public bool Close()
		{
			if (null == _window)
			{
				return true;
			}

			GameMain.I.UIPannel.SetMenuButton(true);

			_explainWindow.Close();
			return _window.Close();
		}

		public void Update(float dlt)
		{
			if (null == _window)
			{
				return;
			}

			_window.Update(dlt);

			switch (_state)
			{
				case State.Top:

					// The explain text is rebuilt every frame for the dungeon at CursorNo in
					// _dungeonList.
					_explainWindow.SetItemText(GameMain.I.TextManager.GetText(TextC.RankingItemExplain, GameMain.I.TextManager.GetText(_dungeonDB.GetData((int)_dungeonList[_window.CursorNo]).Name)));
					_explainWindow.Update(dlt);

					if (_window.IsSelected)
					{
						// SelectNo is a menu row, which becomes a DungeonID through _dungeonList.
						int no = _window.SelectNo;

						_state = State.Ranking;
						_rankingWindow = new RankingWindow(_dungeonList[no]);
						_rankingWindow.Create();
						_rankingWindow.Open();

						_window.Close();
					}

					// Once the list window is no longer open, Close restores the menu button and
					// closes the explain window.
					if (false == _window.IsOpen)
					{
						Close();
					}

					break;

				case State.Ranking:
					_rankingWindow.Update(dlt);
					if (false == _rankingWindow.IsOpen)
					{
						_state = State.Top;
						_rankingWindow.Close();
						_rankingWindow.Dispose();
						_rankingWindow = null;

						// Reopens the explain and list windows and puts the back button up again.
						Open();
					}
					break;

				case State.Archive:
					break;
			}
		}

		public void Render()
		{
			if (null == _window)
			{
				return;
			}

			_window.Render();

			if (_explainWindow.IsOpen)
			{
				_explainWindow.Render();
			}

			// The ranking window is drawn after the list and the explain window.
			if (null != _rankingWindow)
			{
				_rankingWindow.Render();
			}
		}

	}
}
