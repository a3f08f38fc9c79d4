/*
 * Builds a six-line, read-only status panel for one character from a snapshot of game and
 * character data taken in Create. The texts are fixed once built, so new values need a new Create.
 * Open, Close, Update and Render only forward to the text menu, and Update and Render do nothing
 * before Create.
 */
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class StatusWindow
	{
		private static readonly rRect WINDOW_RECT=new rRect(178.0f, 404.0f, 296.0f, -1.0f);

		private SimpleTextMenu _menu;

		CharacterBase _owner;

		public bool IsOpen
		{
			get
			{
				return _menu.IsOpen;
			}
		}

		public bool IsVisible
		{
			get
			{ 
				return _menu.IsVisible;
			}
			set
			{
				_menu.IsVisible=value;
			}
		}

		public StatusWindow(CharacterBase owner)
		{
			_owner=owner;
		}

		~StatusWindow()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (_menu!=null)
			{
				_menu.Dispose();
				_menu=null;
			}
		}

		public bool Create()
		{
			_menu=new SimpleTextMenu();
			
			TextC[] textids=new TextC[]{
				TextC.StatusText_001, TextC.StatusText_002, TextC.StatusText_003,
				TextC.StatusText_004, TextC.StatusText_005, TextC.StatusText_006
			};
			string[] texts=new string[6];

			// 1行目
			if ((int)GameMain.I.GameData.Dungeon.DungeonID >= 0)
			{ // ダンジョン
				// A non-negative DungeonID selects that dungeon's record; otherwise the overall
				// deepest floor is shown. The stored floor is shown plus one, e.g. a stored 4
				// reads as 5.
				texts[0] = GameMain.I.TextManager.GetText(
					textids[0], 
					GameMain.I.GameData.User.DungeonPlayInfoList[(int)GameMain.I.GameData.Dungeon.DungeonID].DeepestFloor + 1);
			}
			else
			{ // 街の中

                texts[0] = GameMain.I.TextManager.GetText(
					textids[0], GameMain.I.GameData.User.DeepestFloor + 1);
			}

			// 2行目
			texts[1]=GameMain.I.TextManager.GetText(textids[1], _owner.Status.Satiety, _owner.Status.MaxSatiety);

			// 3行目
			texts[2] = GameMain.I.TextManager.GetText(
				textids[2], 
				_owner.Status.Sword != null ? 
				_owner.Status.Sword.ItemData.Power + _owner.Status.SwordPlus : 0);
			// 4行目
			texts[3] = GameMain.I.TextManager.GetText(textids[3], _owner.Status.StrengthSum, _owner.Status.MaxStrengthSum);



			// 5行目
			texts[4]=GameMain.I.TextManager.GetText(textids[4], _owner.Status.Shield!=null ? _owner.Status.Shield.ItemData.Power+_owner.Status.ShieldPlus : 0);

			// 6行目
			int necessaryExp=-1;
			// Only a PlayerStatus below HeroDB's length gets a figure: the Exp of the current
			// level's row minus current Exp, e.g. 150 - 120 = 30. Otherwise necessaryExp stays -1
			// and dashes are shown.
			if (_owner.Status is PlayerStatus && _owner.Status.Level<GameMain.I.Database.HeroDB.Length)
			{
				int nextLvExp=GameMain.I.Database.HeroDB.GetData(_owner.Status.Level).Exp;
				necessaryExp=nextLvExp-_owner.Status.Exp;
			}

			if (0<=necessaryExp)
			{
				texts[5]=GameMain.I.TextManager.GetText(textids[5], necessaryExp);
			}
			else
			{
				texts[5]=GameMain.I.TextManager.GetText(textids[5], "----");
				
			}


			_menu.Initialize(2, 3, WINDOW_RECT, rAnchor.At.LEFT, texts);
			_menu.Create();
			_menu.IsSelectVisible=false;
			_menu.IsFocus=false;
			
			return true;
		}

		public bool Open()
		{
			return _menu.Open();
		}

		public bool Close()
		{
			return _menu.Close();
		}

		public void Update(float dlt)
		{
			if (_menu==null)
			{
				return;
			}
			_menu.Update(dlt);
		}

		public void Render()
		{
			if (_menu==null)
			{
				return;
			}
			_menu.Render();
		}
	}
}
