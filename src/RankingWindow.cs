/*
 * Shows one dungeon's saved ranking as a paged list with one detail line under it. Create must run
 * before Open, Update or Render take effect, since they do nothing while the list is null. Update
 * holds all menu input while a TweetDialog is open or its tweet is still being sent. Otherwise it
 * passes input to the list and rebuilds the detail text only when the cursor row changes.
 */
using System;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// One dungeon's ranking: Def.RankingLineNum ranks a page, and the detail of the rank under
	/// the cursor below them. Decide or Cancel closes it; Shoot opens a TweetDialog over it.
	/// </summary>
	public class RankingWindow : IMenuWindow
	{
		private RankingData _ranking;
		private SimpleTextMenu _list;
		private SimpleTextMenu _detail;
		/// <summary>
		/// The row the detail text was last built for; it is compared with the list cursor every
		/// frame.
		/// </summary>
		private int _cursorNo;
		private TweetDialog _tweetDialog;

		public bool IsOpen { get { return (null != _list && _list.IsOpen); } }

		public RankingWindow(DungeonID dungeon)
		{
			_ranking = GameMain.I.GameData.User.DungeonPlayInfoList[(int)dungeon].Ranking;
		}

		~RankingWindow()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (null != _list)
			{
				_list.Dispose();
				_list = null;
			}
			if (null != _detail)
			{
				_detail.Dispose();
				_detail = null;
			}
		}

		public bool Create()
		{
			// Every rank has a row; ranks not yet reached stay blank.
			string[] texts = new string[Def.RankingDataNum];
			// Rows past the last entry stay empty strings, so a table with 3 of Def.RankingDataNum
			// entries shows blank lower ranks.
			for (int i = 0; i < texts.Length; i++)
			{
				texts[i] = "";
				if (i < _ranking.Entries.Count)
				{
					RankingData.Entry e = _ranking.Entries[i];
					string result = GameMain.I.TextManager.GetText(e.IsClear ? TextC.RankingSuccess : TextC.RankingFail);
					texts[i] = GameMain.I.TextManager.GetText(TextC.RankingDisplay, i + 1, e.Score, result);
				}
			}

			_list = new SimpleTextMenu();
			_list.Initialize(1, Def.RankingLineNum, new rRect(Def.RankingWindowPosX, Def.RankingWindowPosY, Def.RankingWindowWidth, 30),
							 rAnchor.At.CenterMiddle, true, texts);
			bool ret = _list.Create();
			_list.IsFocus = true;

			rRect r = _list.Rect;
			_detail = new SimpleTextMenu();
			// Reads _list.Rect after _list.Create, so the detail box is placed 10 units below the
			// list as it was actually laid out.
			_detail.Initialize(1, 1, new rRect(Def.RankingWindowPosX, r.y + r.height + 10, Def.RankingWindowWidth, 30),
							   rAnchor.At.CenterMiddle, new string[] { "" });
			_detail.Create();
			_detail.IsFocus = false;
			_detail.IsSelectVisible = false;

			return ret;
		}

		public bool Open()
		{
			if (null == _list)
			{
				return false;
			}

			// No cursor row is -1, so the first Update always fills in the detail line.
			_cursorNo = -1;
			_detail.Open();
			return _list.Open();
		}

		public bool Close()
		{
			if (null == _list)
			{
				return true;
			}

			_detail.Close();
			return _list.Close();
		}

		public void Update(float dlt)
		{
			if (null == _list)
			{
				return;
			}

			if (null != _tweetDialog)
			{
				// The platform UI takes the touches while the dialog shows and while its tweet is on its way.
				GameMain.I.UIManager.IsEnable = _tweetDialog.IsOpen || GameMain.I.Twitter.IsBusy;
				if (GameMain.I.UIManager.IsEnable)
				{
					return;
				}
				// The dialog is dropped only once it is closed and the tweet is finished, and
				// input is handled again on the same frame.
				_tweetDialog = null;
			}
			if (GameMain.I.VirtualPad.Trig.Check(VButton.Shoot))
			{
				_tweetDialog = new TweetDialog();
				_tweetDialog.Show();
				GameMain.I.UIManager.IsEnable = true;
				// Returning here keeps the list from also handling this frame's input.
				return;
			}

			_list.Update(dlt);

			if (_cursorNo != _list.CursorNo)
			{
				_cursorNo = _list.CursorNo;
				string text = "";
				// A blank rank's row, or a cursor of -1, gives an empty detail line.
				if (0 <= _cursorNo && _cursorNo < _ranking.Entries.Count)
				{
					RankingData.Entry e = _ranking.Entries[_cursorNo];
					text = GameMain.I.TextManager.GetText(TextC.RankingDisplayDetail, e.MaxHP, e.MaxStrength);
				}
				_detail.SetText(0, text);
			}

			if (_list.IsSelected || !_list.IsOpen)
			{
				Close();
			}
		}

		public void Render()
		{
			if (null == _list)
			{
				return;
			}

			_list.Render();
			_detail.Render();
		}
	}
}
