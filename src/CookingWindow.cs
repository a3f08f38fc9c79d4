/*
 * Runs the cooking screen for a normal recipe with four ingredient slots, each holding a food id,
 * -2 for an unknown ingredient still to place, or -1 for an unused slot. Create fills the slots,
 * revealing every ingredient when the recipe is mastered or only hinted ones otherwise, and checks
 * stock. If the recipe is mastered or a known ingredient is out of stock, picking is skipped and
 * Open starts in Check. Otherwise Update walks Set, Category, FoodList and Check, building each
 * submenu on entry and disposing it on exit. A yes in Check sets IsSuccess, uses up the placed
 * foods and records the recipe on success. Create must precede Open, and ExplainWindow must be set
 * first.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

using rUI = Sce.PlayStation.HighLevel.UI;

using Alvanix.rLib;

using JaldaVel.Data;


namespace JaldaVel
{
	/// <summary>
	/// 料理メニューウィンドウ
	/// </summary>
	public class CookingWindow : ICookingMenu
	{
		/// <summary>
		/// Passed to Initialize when building the category list; the food list gets one more.
		/// </summary>
		private const int CATE_LIST_NUM = 5;
		private const int FOOD_LIST_NUM = CATE_LIST_NUM + 1;

		/// <summary>
		/// 実行アクション
		/// </summary>
		public enum Action
		{
			SetFood,	// 材料をセットする
			SelCategory,// 料理分類を選ぶ
			SelFood,	// 食材を選ぶ
			CookCheck,	// 料理開始確認
		};
		/// <summary>
		/// メニュー状態
		/// </summary>
		private enum State
		{
			Set,		// 材料セット中
			Category,	// 料理分類選択中
			FoodList,	// 食材リスト選択中
			Check,		// 料理開始確認中
		};

		/// <summary>
		/// メニューが開いているかどうか
		/// </summary>
		public bool IsOpen { get; protected set; }
		/// <summary>
		/// 選ばれているアクション
		/// </summary>
		public CookingWindow.Action SelectedAction { get; protected set; }
		/// <summary>
		/// メニューが決定したかどうか
		/// </summary>
		public bool IsDecided { get; protected set; }
		/// <summary>
		/// 料理に成功したかどうか
		/// </summary>
		public bool IsSuccess { get; protected set; }

		/// <summary>
		/// 説明窓
		/// </summary>
		public SimpleTextMenu ExplainWindow { get; set; }

		/// <summary>
		/// Replaced by Open before Update reads it.
		/// </summary>
		private State _state = State.FoodList;
		private SimpleTextMenu _helpWindow = new SimpleTextMenu();
		private SimpleTextMenu _foodSetMenu = null;
		private SimpleTextMenu _foodCategoryMenu = null;
		private SimpleTextMenu _foodList = null;
		private BranchMenu _cookCheck = null;
		/// <summary>
		/// Used as the RecipeID both for reading the recipe level and for recording it after a
		/// successful cook.
		/// </summary>
		private int _itemId = 0;
		private int _setPos = 0;
		/// <summary>
		/// Recipe ingredients per slot; a negative value means the slot has no ingredient.
		/// </summary>
		private int[] _recipeFoodID = new int[4];
		/// <summary>
		/// Player's placement per slot: a food id, -2 for an unknown slot still to fill, or -1 for
		/// an unused slot.
		/// </summary>
		private int[] _setFoodID = new int[4];
		/// <summary>
		/// Food ids of the current food list in display order, so a row number maps back to a food
		/// id; the loops scan ids 0 to 59.
		/// </summary>
		private int[] _foodListID = new int[60];
		/// <summary>
		/// True when the placement steps are skipped and the window goes straight to Check.
		/// </summary>
		private bool _makeSkip = false;
		/// <summary>
		/// False when a known ingredient has no stock; Check then only waits for a button and
		/// closes without cooking.
		/// </summary>
		private bool _haveFood = true;
		private RecipeData _recipe;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CookingWindow(RecipeData recipe, int id)
		{
			_recipe = recipe;
			_itemId = id;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~CookingWindow()
		{
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			_foodSetMenu.Dispose();
			if (_foodCategoryMenu != null)
			{
				_foodCategoryMenu.Dispose();
				_foodCategoryMenu = null;
			}
			if (_foodList != null)
			{
				_foodList.Dispose();
				_foodList = null;
			}
			if (_cookCheck != null)
			{
				_cookCheck.Dispose();
				_cookCheck = null;
			}
			_helpWindow.Dispose();
			_recipeFoodID = null;
			_setFoodID = null;
			_foodListID = null;
		}

		/// <summary>
		/// 作成
		/// </summary>
		public bool Create()
		{
			RecipeData recipe = _recipe;
			bool isMaster;

			IsDecided = false;
			_recipeFoodID = new int[4];
			_setFoodID = new int[4];

			_haveFood = true;
			if (GameMain.I.GameData.Town.GetRecipeLevel((RecipeID)(_itemId)) == TownData.RecipeLevel.Master)
			{
				isMaster = true;
			}
			else
			{
				isMaster = false;
			}

			// 必要な材料をセットする
			for (int i = 0; i < 4; i++)
			{
				_recipeFoodID[i] = (int)recipe.Ingredient[i];
				if (isMaster)
				{
					_setFoodID[i] = _recipeFoodID[i];
				}
				else
				{
					if (recipe.Hint[i] == true)
					{
						_setFoodID[i] = _recipeFoodID[i];
					}
					else
					{
						// A real ingredient without a hint becomes -2, so the player must find it;
						// empty slots stay as they are.
						if (_recipeFoodID[i] >= 0)
						{
							_setFoodID[i] = -2;
						}
						else
						{
							_setFoodID[i] = _recipeFoodID[i];
						}
					}
				}
				// 食材が足りなければ作れない
				if (_setFoodID[i] >= 0 && GameMain.I.GameData.Town.FoodStocks[_setFoodID[i]] <= 0)
				{
					_haveFood = false;
				}
			}

			if (isMaster || !_haveFood)
			{
				_makeSkip = true;
			}
			else
			{
				_makeSkip = false;
			}

			// Builds the slot menu without opening it; Open opens it.
			this.SetFoodList(false);

			if (_makeSkip)
			{
				if (_haveFood)
				{
					// 料理開始の確認
					_cookCheck = new BranchMenu(GameMain.I.TextManager.GetText(TextC.System_Retire_002), new rVector2(480, 282), rAnchor.At.CC);
					_cookCheck.Open(1, true, true);
					GameMain.I.UIPannel.SetMenuButton(false);
				}
				else
				{
					// 食材が足りない場合は選べないようにする
					for (int i = 0; i < 4; i++)
					{
						// Each known ingredient that is out of stock is shown as not usable.
						if (_setFoodID[i] >= 0 && GameMain.I.GameData.Town.FoodStocks[_setFoodID[i]] <= 0)
						{
							_foodSetMenu.SetUsable(i, false);
						}
					}
				}
				this.SetExplain();
			}
			else
			{
				// ごちそうできるする場所を説明する
				_helpWindow.Initialize(1, 1, new rRect(180, 500, 600, 30), rAnchor.At.LT, new TextEC[] { TextEC.FoodPosExplain });
				_helpWindow.Create();
				_helpWindow.IsFocus = false;
				_helpWindow.IsSelectVisible = false;
				this.SetHelpText();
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
			_foodSetMenu.Open(-1);
			if (_makeSkip)
			{
				// On the skip path the slot menu is shown unfocused and the confirmation or
				// no-food wait begins at once.
				_foodSetMenu.IsFocus = false;
				_state = State.Check;
			}
			else
			{
				_state = State.Set;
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
			_foodSetMenu.Close();
			_helpWindow.Close();

			return true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float delta)
		{
			// Child menus are updated every frame; the state logic below runs only while open.
			_foodSetMenu.Update(delta);
			if (_foodCategoryMenu != null)
			{
				_foodCategoryMenu.Update(delta);
			}
			if (_foodList != null)
			{
				_foodList.Update(delta);
			}
			_helpWindow.Update(delta);
			if (IsOpen == true)
			{
				switch (_state)
				{
					case State.Set:
						if (_foodSetMenu.IsSelected)
						{
							_setPos = _foodSetMenu.SelectNo;
							// Choosing an unused slot just clears the selection and stays in Set.
							if (_setFoodID[_setPos] == -1)
							{
								_foodSetMenu.Reset();
								break;
							}
							_foodSetMenu.IsFocus = false;

							// 食材の分類を表示する
							String[] category = new String[9];
							// Builds 9 category rows from FoodCategory_001 onward, each with the
							// icon of FoodStuffTypeData entry i in front.
							for (int i = 0; i < 9; i++)
							{
								category[i] = GameMain.I.TextManager.GetText((TextEC)((int)TextEC.FoodCategory_001 + i));
								int icon = (int)FoodStuffTypeData.sData[i].Icon;
								category[i] = UIIconType.sData[icon].IconCharacter + category[i];
							}

							_foodCategoryMenu = new SimpleTextMenu();
							_foodCategoryMenu.Initialize(1, CATE_LIST_NUM, new rRect(220, 270, 250, -1), rAnchor.At.LT, true, category);
							_foodCategoryMenu.Create();
							_foodCategoryMenu.Open(-1);

							// A category is usable only if at least one of the 60 foods of that
							// type is in stock; e.g. a type with no stocked food is disabled.
							for (int i = 0; i < 9; i++)
							{
								int stockNum = 0;
								FoodStuff foodStuff;
								for (int j = 0; j < 60; j++)
								{
									foodStuff = GameMain.I.Database.FoodStuffDB.GetData(j);
									if ((int)foodStuff.Type == i && GameMain.I.GameData.Town.FoodStocks[j] > 0)
									{
										stockNum++;
									}
								}
								bool flag;
								if (stockNum > 0)
								{
									flag = true;
								}
								else
								{
									flag = false;
								}
								_foodCategoryMenu.SetUsable(i, flag);
							}
							ExplainWindow.Close();
							_state = State.Category;
						}
						else if (_foodSetMenu.IsOpen == false)
						{
							GameMain.I.VirtualPad.Use();
							IsDecided = false;
							this.Close();
						}
						break;
					case State.Category:
						if (_foodCategoryMenu.IsSelected)
						{
							// 食材リストを表示する
							int stockNum = 0;
							FoodStuff foodStuff;
							for (int i = 0; i < 60; i++)
							{
								foodStuff = GameMain.I.Database.FoodStuffDB.GetData(i);
								if ((int)foodStuff.Type == _foodCategoryMenu.SelectNo && GameMain.I.GameData.Town.FoodStocks[i] > 0)
								{
									_foodListID[stockNum++] = i;
								}
							}
							_foodCategoryMenu.IsFocus = false;

							// 食材リストを出す
							String[] foodList = new String[stockNum];
							for (int i = 0; i < stockNum; i++)
							{
								foodStuff = GameMain.I.Database.FoodStuffDB.GetData(_foodListID[i]);
								int icon = (int)FoodStuffTypeData.sData[(int)foodStuff.Type].Icon;
								foodList[i] = String.Format(GameMain.I.TextManager.GetText(TextEC.CookFoodStuffList), UIIconType.sData[icon].IconCharacter, GameMain.I.TextManager.GetText(foodStuff.Name), GameMain.I.GameData.Town.FoodStocks[_foodListID[i]]);
							}

							_foodList = new SimpleTextMenu();
							_foodList.Initialize(1, FOOD_LIST_NUM, new rRect(490, 270, -1, -1), rAnchor.At.LT, true, foodList);
							_foodList.Create();
							_foodList.Open(-1);

							// 同じ食材は選べないようにする
							foodList = null;
							// Foods already placed in other slots are disabled; the slot being
							// edited keeps its own food selectable.
							for (int j = 0; j < 4; j++)
							{
								if (j != _foodSetMenu.SelectNo)
								{
									for (int k = 0; k < stockNum; k++)
									{
										if (_foodListID[k] == _setFoodID[j])
										{
											_foodList.SetUsable(k, false);
										}
									}
								}
							}

							_state = State.FoodList;
						}
						else if (_foodCategoryMenu.IsOpen == false)
						{
							GameMain.I.VirtualPad.Use();
							_foodCategoryMenu.Dispose();
							_foodCategoryMenu = null;
							_foodSetMenu.IsFocus = true;
							_foodSetMenu.Reset();
							_state = State.Set;
						}
						break;
					case State.FoodList:
						if (_foodList.IsSelected)
						{
							// The chosen row is mapped back to a food id and stored in the slot
							// picked in Set.
							_setFoodID[_setPos] = _foodListID[_foodList.SelectNo];
							_foodCategoryMenu.Dispose();
							_foodCategoryMenu = null;
							_foodList.Dispose();
							_foodList = null;
							// Rebuilds the slot menu so the new food's label shows, keeping the
							// cursor position.
							SetFoodList(true);
							bool flag = true;
							// Confirmation appears only once no -2 slot is left; otherwise the
							// player returns to Set to fill another.
							for (int i = 0; i < 4; i++)
							{
								if (_setFoodID[i] == -2)
								{
									flag = false;
								}
							}
							if (flag)
							{
								// 料理開始の確認
								_foodSetMenu.IsFocus = false;
								_cookCheck = new BranchMenu(GameMain.I.TextManager.GetText(TextC.System_Retire_002), new rVector2(480, 282), rAnchor.At.CC);
								_cookCheck.Open(1, true, true);
								ExplainWindow.Open();
								this.SetExplain();
								GameMain.I.UIPannel.SetMenuButton(false);
								_state = State.Check;
							}
							else
							{
								_state = State.Set;
							}
						}
						else if (_foodList.IsOpen == false)
						{
							GameMain.I.VirtualPad.Use();
							_foodList.Dispose();
							_foodList = null;
							_foodCategoryMenu.IsFocus = true;
							_foodCategoryMenu.Reset();
							_state = State.Category;
						}
						break;
					case State.Check:
						if (_haveFood)
						{
							if (_cookCheck.IsSelected)
							{
								if (_cookCheck.SelectNo == 0)
								{
									// 料理を作る
									IsSuccess = true;
									// Each used recipe slot's placed food must match some recipe
									// ingredient in any slot, so order does not matter: recipe
									// {3,7,-1,-1} with placement {7,3,-1,-1} succeeds.
									for (int j = 0; j < 4; j++)
									{
										if (_recipeFoodID[j] != -1)
										{
											bool flag = false;
											for (int i = 0; i < 4; i++)
											{
												if (_setFoodID[j] == _recipeFoodID[i])
												{
													flag = true;
												}
											}
											if (!flag)
											{
												IsSuccess = false;
											}
										}
									}

									// 食材の数を減らす
									for (int i = 0; i < 4; i++)
									{
										// Every placed food is consumed once, whether the cook
										// succeeds or not.
										if (_setFoodID[i] >= 0)
										{
											GameMain.I.GameData.Town.FoodStocks[_setFoodID[i]]--;
										}
									}

									// 料理したのを記録しておく
									if (IsSuccess)
									{
										GameMain.I.GameData.Town.SetRecipeLevel((RecipeID)(_itemId));
									}

									IsDecided = true;
									this.Close();
								}
								else
								{
									// A "no" answer closes on the skip path; otherwise the player
									// goes back to editing slots with the help text.
									if (_makeSkip)
									{
										IsDecided = false;
										this.Close();
									}
									else
									{
										_foodSetMenu.IsFocus = true;
										this.SetHelpText();
										_state = State.Set;
									}
									GameMain.I.UIPannel.SetBackButton(false);
								}
								// 破棄
								_cookCheck.Dispose();
								_cookCheck = null;
							}
							else if (_cookCheck.IsOpen == false)
							{
								// Closing the confirmation without an answer is handled the same
								// as "no".
								if (_makeSkip)
								{
									IsDecided = false;
									this.Close();
								}
								else
								{
									_foodSetMenu.IsFocus = true;
									this.SetHelpText();
									_state = State.Set;
								}
								// 破棄
								_cookCheck.Dispose();
								_cookCheck = null;
								GameMain.I.UIPannel.SetBackButton(false);
							}
						}
						else
						{
							// No-food path: any Decide, Cancel or Back trigger closes the window
							// with IsDecided false.
							if (GameMain.I.VirtualPad.Trig.Check(VButton.Decide)
								|| GameMain.I.VirtualPad.Trig.Check(VButton.Cancel)
								|| GameMain.I.VirtualPad.Trig.Check(VButton.Back))
							{
								GameMain.I.VirtualPad.Use();
								IsDecided = false;
								this.Close();
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public void Render()
		{
			// _foodSetMenu must exist, so Create must run before Render.
			_foodSetMenu.Render();
			if (_foodCategoryMenu != null)
			{
				_foodCategoryMenu.Render();
			}
			if (_foodList != null)
			{
				_foodList.Render();
			}
			_helpWindow.Render();
		}

		/// <summary>
		/// 食材リストをセットする
		/// </summary>
		public void SetFoodList(bool reset)
		{
			// Slot labels are a food's name text (FoodStuff_001 plus its id) with its type icon,
			// FoodPosSpace with icon entry 28 for -2, or FoodPosNone otherwise.
			String[] setList = new String[4];
			int cursorNo = -1;
			if (reset)
			{
				// On a rebuild the cursor is kept and the old menu freed; without reset the new
				// menu stays closed until Open.
				cursorNo = _foodSetMenu.CursorNo;
				_foodSetMenu.Dispose();
				_foodSetMenu = null;
			}
			for (int i = 0; i < 4; i++)
			{
				if (_setFoodID[i] >= 0)
				{
					setList[i] = GameMain.I.TextManager.GetText((TextC)((int)TextC.FoodStuff_001 + _setFoodID[i]));
				}
				else if (_setFoodID[i] == -2)
				{
					setList[i] = GameMain.I.TextManager.GetText(TextEC.FoodPosSpace);
				}
				else
				{
					setList[i] = GameMain.I.TextManager.GetText(TextEC.FoodPosNone);
				}
				if (_setFoodID[i] >= 0)
				{
					FoodStuff foodStuff = GameMain.I.Database.FoodStuffDB.GetData(_setFoodID[i]);
					int icon = (int)FoodStuffTypeData.sData[(int)foodStuff.Type].Icon;
					setList[i] = UIIconType.sData[icon].IconCharacter + setList[i];
				}
				else if (_setFoodID[i] == -2)
				{
					setList[i] = UIIconType.sData[28].IconCharacter + setList[i];
				}
			}

			_foodSetMenu = new SimpleTextMenu();
			_foodSetMenu.Initialize(1, -1, new rRect(230, 100, -1, -1), rAnchor.At.LT, setList);
			_foodSetMenu.Create();
			setList = null;
			for (int i = 0; i < 4; i++)
			{
				// Unused slots cannot be chosen.
				if (_setFoodID[i] == -1)
				{
					_foodSetMenu.SetUsable(i, false);
				}
			}
			if (reset)
			{
				_foodSetMenu.Open(cursorNo);
			}
		}

		/// <summary>
		/// 説明文を表示する
		/// </summary>
		private void SetExplain()
		{
			// Swaps the help window for ExplainWindow; SetHelpText does the reverse.
			_helpWindow.Close();
			ExplainWindow.Open();
			if (_haveFood)
			{
				ExplainWindow.SetText(0, TextEC.CookCheck_001);
			}
			else
			{
				ExplainWindow.SetText(0, TextEC.CookCheck_002);
			}
			ExplainWindow.SetText(1, "");
			ExplainWindow.SetText(2, "");
		}

		/// <summary>
		/// 料理に使用する材料入力を促す説明文を表示する
		/// </summary>
		private void SetHelpText()
		{
			ExplainWindow.Close();
			_helpWindow.SetText(0, TextEC.FoodPosExplain);
			_helpWindow.Open();
		}
	}
}
