/*
 * Shows the outcome of a cook. On success, a window lists a title and the recipe's icon and name,
 * the recipe's first function is applied to Owner, and experience is added; on failure only a
 * message is written. In both cases the shared ExplainWindow gets three lines and a jingle plays.
 * When the function is not None the explanation takes two pages: the first describes the effect,
 * then the first Decide press or touch in Update adds the experience and shows the exp/level page,
 * and the next press closes. CookSuccess and ExplainWindow must be set before Create.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

using rUI = Sce.PlayStation.HighLevel.UI;

using Alvanix.rLib;

using JaldaVel.Data;
using JaldaVel.Sound;


namespace JaldaVel
{
	/// <summary>
	/// 料理完成メニューウィンドウ
	/// </summary>
	public class CookResultMenu : IMenuWindow
	{
		/// <summary>
		/// メニューが開いているかどうか
		/// </summary>
		public bool IsOpen { get; protected set; }
		/// <summary>
		/// 料理に成功したかどうか
		/// </summary>
		public bool CookSuccess { get; set; }

		/// <summary>
		/// 説明窓
		/// </summary>
		public SimpleTextMenu ExplainWindow { get; set; }

		private CharacterBase Owner { get; set; }
		private SimpleTextMenu _cookResultMenu = null;
		/// <summary>
		/// True while the experience has not yet been added and shown; Update does both on the next
		/// press and clears it.
		/// </summary>
		private bool _nextPage = false;
		private IRecipeData _recipe = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CookResultMenu(IRecipeData recipe, CharacterBase owner)
		{
			_recipe = recipe;
			this.Owner = owner;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~CookResultMenu()
		{
			// Dispose nulls the window after freeing it, so a call here after an explicit Dispose
			// does nothing more.
			this.Dispose();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			if (_cookResultMenu != null)
			{
				_cookResultMenu.Dispose();
				_cookResultMenu = null;
			}
		}

		/// <summary>
		/// 作成
		/// </summary>
		public bool Create()
		{
			String[] text;

			if (CookSuccess)
			{
				text = new String[2];
				_cookResultMenu = new SimpleTextMenu();
				text[0] = GameMain.I.TextManager.GetText(TextEC.CookResult_001);
				text[1] = GameMain.I.TextManager.GetText(_recipe.Name);
				// The recipe's icon character is put in front of its localized name.
				text[1] = UIIconType.sData[(int)_recipe.Icon].IconCharacter + text[1];
				_cookResultMenu.Initialize(1, 2, new rRect(230, 100, 400, 30), rAnchor.At.LT, text);
				_cookResultMenu.Create();
				text = null;

				CookFuncType type = _recipe.Function[0].Type;
				text = new String[3];
				if (type == CookFuncType.None)
				{
					// Experience is added here only when there is no function; otherwise it waits
					// for the second page in Update, so it is added once either way.
					int level = this.SetCookExp(_recipe.Exp);
					text[0] = GameMain.I.TextManager.GetText(TextEC.RecipeFunction_000, _recipe.Exp);
					if (level > 1)
					{
						text[1] = GameMain.I.TextManager.GetText(TextEC.RecipeFunction_001, Owner.Name, level);
					}
					else
					{
						text[1] = " ";
					}
					text[2] = " ";
					_nextPage = false;
				}
				else
				{
					// Text ids are found by offset: RecipeFunction_002 belongs to function type
					// value 1, so type value n uses RecipeFunction_002 + (n - 1); for example type
					// 3 uses RecipeFunction_002 + 2. This relies on the two enums keeping matching
					// order.
					text[0] = GameMain.I.TextManager.GetText(TextEC.RecipeFunction_002 + ((int)type - 1), _recipe.Function[0].Param);
					text[1] = " ";
					text[2] = " ";
					_nextPage = true;
				}

				// Runs on every success, including type None, which changes no status but is still
				// stored as the player's CookEffect.
				this.SetCookFunc(_recipe.Function[0]);

				GameMain.I.SoundManager.LoadAndPlay(JingleID.jin_create, false);
			}
			else
			{
				text = new String[3];
				text[0] = GameMain.I.TextManager.GetText(TextEC.CookResult_002);
				text[1] = " ";
				text[2] = " ";
				_nextPage = false;
				GameMain.I.SoundManager.LoadAndPlay(JingleID.jin_miss, false);
			}

			// All three lines are written so no earlier text remains; ExplainWindow must not be
			// null here.
			for (int i = 0; i < text.Length; i++)
			{
				ExplainWindow.SetText(i, text[i]);
			}

			return true;
		}

		/// <summary>
		/// メニューを開く
		/// </summary>
		/// <returns>true：正常に開いた</returns>
		public bool Open()
		{
			if (IsOpen == true)
			{
				return true;
			}

			IsOpen = true;
			ExplainWindow.Open();
			if (_cookResultMenu != null)
			{
				_cookResultMenu.Open(-1);
				// The result window is display only: no focus and no visible selection.
				_cookResultMenu.IsFocus = false;
				_cookResultMenu.IsSelectVisible = false;
			}

			return true;
		}

		/// <summary>
		/// メニューを閉じる
		/// </summary>
		/// <returns>true：正常に閉じた</returns>
		public bool Close()
		{
			if (IsOpen == false)
			{
				return true;
			}

			IsOpen = false;
			if (_cookResultMenu != null)
			{
				_cookResultMenu.Close();
			}

			return true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float delta)
		{
			if (IsOpen == true)
			{
				if (_cookResultMenu != null)
				{
					_cookResultMenu.Update(delta);
				}
				VButtonData trig = GameMain.I.VirtualPad.Trig;
				// A Decide trigger or any touch this frame advances the page or closes.
				if (trig.Check(VButton.Decide) || GameMain.I.Touch.IsTouchNow)
				{
					if (_nextPage)
					{
						String[] text = new String[3];
						// Second page: experience for recipes whose first page showed the function
						// is added here.
						int level = this.SetCookExp(_recipe.Exp);
						text[0] = GameMain.I.TextManager.GetText(TextEC.RecipeFunction_000, _recipe.Exp);
						if (level > 1)
						{
							text[1] = GameMain.I.TextManager.GetText(TextEC.RecipeFunction_001, Owner.Name, level);
						}
						else
						{
							text[1] = " ";
						}
						text[2] = " ";
						for (int i = 0; i < text.Length; i++)
						{
							ExplainWindow.SetText(i, text[i]);
						}
						_nextPage = false;
					}
					else
					{
						this.Close();
					}
				}
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public void Render()
		{
			if (IsOpen == false)
			{
				return;
			}
			if (_cookResultMenu != null)
			{
				_cookResultMenu.Render();
			}
		}

		/// <summary>
		/// 料理機能セット
		/// </summary>
		public void SetCookFunc(RecipeFunctionData data)
		{
			int param = data.Param;
			switch (data.Type)
			{
				// "Plus" types raise both the maximum and the current value by param; e.g. 50/50
				// with param 10 becomes 60/60.
				case CookFuncType.StrengthPlus:
					Owner.Status.MaxStrength += param;
					Owner.Status.Strength += param;
					break;
				case CookFuncType.SatietyPlus:
					Owner.Status.MaxSatiety += param;
					Owner.Status.Satiety += param;
					break;
				case CookFuncType.SatietyOver:
					// "Over" types write the current value while the maximum temporarily equals
					// param, then write the old maximum back.
					int handi = Owner.Status.MaxSatiety;
					Owner.Status.MaxSatiety = param;
					Owner.Status.Satiety = param;
					Owner.Status.MaxSatiety = handi;
					break;
				case CookFuncType.StrengthOver:
					int handi2 = Owner.Status.MaxStrength;
					Owner.Status.MaxStrength = param;
					Owner.Status.Strength = param;
					Owner.Status.MaxStrength = handi2;
					break;
				case CookFuncType.ExpIncrease:
					// Replaces the growth speed instead of stacking: param 20 gives 1.2, param 0
					// gives 1.0.
					Owner.Status.GrowSpeed = (100 + param) / 100.0f;
					break;
				case CookFuncType.MaxHPPlus:
					Owner.Status.MaxHp += param;
					Owner.Status.Hp += param;
					// The UI panel is refreshed only for HP types: MaxHPPlus updates both values,
					// HPOver only Hp.
					GameMain.I.UIPannel.MaxHp = Owner.Status.MaxHp;
					GameMain.I.UIPannel.Hp = Owner.Status.Hp;
					break;
				case CookFuncType.HPOver:
					int handi3 = Owner.Status.MaxHp;
					Owner.Status.MaxHp = param;
					Owner.Status.Hp = param;
					Owner.Status.MaxHp = handi3;
					GameMain.I.UIPannel.Hp = Owner.Status.Hp;
					break;
				// The types from here down change no status in this method; the only effect here
				// is the CookEffect record below.
				case CookFuncType.AntiPoison:
					break;
				case CookFuncType.AntiSleep:
					break;
				case CookFuncType.AntiMindControll:
					break;
				case CookFuncType.AntiTrip:
					break;
				case CookFuncType.AntiDrain:
					break;
				case CookFuncType.Floating:
					break;
				case CookFuncType.Beacon:
					break;
				case CookFuncType.StrongStomach:
					break;
				case CookFuncType.AntiBadStatus:
					break;
			}

			// Only a PlayerCharacter owner keeps the function as its current CookEffect.
			if (Owner is PlayerCharacter)
			{
				(Owner as PlayerCharacter).PlayerData.CookEffect = data;
			}
		}

		/// <summary>
		/// 料理経験値を入れ、レベルを返す
		/// </summary>
		public int SetCookExp(int param)
		{
			// The level is read after the exp is added and shown when it is above 1.
			Owner.Status.Exp += param;

			// The level is read after the experience is added.
			return Owner.Status.Level;
		}
	}
}
