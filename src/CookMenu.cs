using System.Collections.Generic;
using JaldaVel.Data;
using Alvanix;
using Alvanix.rLib;

namespace JaldaVel
{
    public class CookMenu : rIRenderer, System.IDisposable, rIActor
    {
        //プロパティ
        public bool IsReady { get { return _recipeDB.IsLoaded && _spRecipeDB.IsLoaded; } }
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if ( _isVisible == value ) return;
                _isVisible = value;
                if (value)
                {
                    GameMain.I.RootLayer.Regist(this, 4, "MenuWindow");
                }
                else
                {
                    GameMain.I.RootLayer.Remove(this);
                }
            }
        }
        public bool IsOpen { get; protected set; }

        //フィールド
        private const int DEPTH_BG = -200;
        private bool _isVisible;
        private Type MenuType { get; set; }
        private rDatabase<RecipeData> _recipeDB = new rDatabase<RecipeData>(RecipeData.CreateDB);
        private rDatabase<SpecialRecipeData> _spRecipeDB = new rDatabase<SpecialRecipeData>(SpecialRecipeData.CreateDB);
        private int _cursorNoBuf;
        private SimpleTextMenu _recipeCategory;
        private SimpleTextMenu _explainWindow;
        private RecipeListBase _recipeList;
        private ICookingMenu _cookMenu;
        private CookResultMenu _resultwindow;
        private bool _specialRecipe;
        private CharacterBase Owner { get; set; }
        private rResourceTag _resTag = new rResourceTag("cook");
        //描画オブジェクト
        private rTexture _bgTexture;
        private rSprite _bgSprite;
        //コンストラクタ・デストラクタ
        public CookMenu(CharacterBase owner)
        {
            Owner = owner;
            _recipeDB.LoadData(_resTag.Get<rResourceFile>("database/Recipe.dat"));
            _spRecipeDB.LoadData(_resTag.Get<rResourceFile>("database/RecipeSpecial.dat"));
        }
        //オーバーライド
        public void Dispose()
        {
            Close();

            if (_bgTexture != null) _bgTexture = null;
            if (_bgSprite != null) { _bgSprite.Dispose(); _bgSprite = null; }

            if (_recipeCategory != null) { _recipeCategory.Dispose(); _recipeCategory = null; }
            if (_cookMenu != null) { _cookMenu.Dispose(); _cookMenu = null; }

            if (_resultwindow != null) { _resultwindow.Dispose(); _resultwindow = null; }
            if (_explainWindow != null) { _explainWindow.Dispose(); _explainWindow = null; }

            _recipeDB.UnloadData();

            _resTag.Free();

            GameMain.I.UIPannel.SetMenuButton(false);
        }

        public bool Create()
        {
            _bgTexture = _resTag.Get<rTexture>((int)ResourceID.Image_Cook, "Common");
            _bgSprite = new rSprite(true);
            _bgSprite.SetRectVertex(rAnchor.At.Center, true);
            _bgSprite.SetColor(new rVector4(1, 1, 1, 1));

            rMatrix4 bgmat = rMatrix4.Identity;
            bgmat.M11 = _bgTexture.width;
            bgmat.M22 = _bgTexture.height;
            bgmat.M41 = 160;
            bgmat.M42 = 0;
            bgmat.M43 = DEPTH_BG;
            _bgSprite.Matrix = bgmat;
            _bgSprite.SetTextureRect(_bgTexture, 0, _bgTexture.width, 0, _bgTexture.height);
            _bgSprite.Shader = rGraphics.I.SpriteColorShader;

            _recipeCategory = new SimpleTextMenu();
            _recipeCategory.Initialize(1, -1,
                new rRect(230, 100, -1, -1), rAnchor.At.Center,
                new TextEC[]
                {
                    TextEC.CookMethod_001,
                    TextEC.CookMethod_002,
                    TextEC.CookMethod_003,
                    TextEC.CookMethod_004,
                    TextEC.CookMethod_005,
                });
            _recipeCategory.Create();

            _explainWindow = new SimpleTextMenu();
            _explainWindow.Initialize(1, 3, new rRect(180, 410, 600, 40), rAnchor.At.Center,
                new TextEC[]
                {
                    TextEC.CookMenuExplain_001,
                });
            _explainWindow.Create();
            _explainWindow.IsFocus = false;
            _explainWindow.IsSelectVisible=false;

            _cursorNoBuf = 0;

            GameMain.I.UIPannel.SetBackButton(false);
            return true;
        }
        public bool Open()
        {
            IsOpen = true;
            MenuType = Type.Top;

            _recipeCategory.Open(-1);
            _explainWindow.Open();

            RecipeCanSelectCheck();
            return true;
        }
        public bool Close()
        {
            if (!IsOpen) return true;
            IsOpen = false;
            MenuType = Type.None;

            _recipeCategory.Close();
            _explainWindow.Close();

            if (_recipeList != null) { _recipeList.Dispose(); _recipeList = null; }

            GameMain.I.UIPannel.SetGold();
            GameMain.I.UIPannel.IsStatusVisible=false;
            return true;
        }
        public void Update(float delta)
        {   
            _explainWindow.Update(delta);
            switch (MenuType)
            {
                case Type.Top:
                    _recipeCategory.Update(delta);
                    if (_cursorNoBuf != _recipeCategory.CursorNo)
                    {
                        _explainWindow.SetText(0, (TextEC)((int)TextEC.CookMenuExplain_001 + _recipeCategory.CursorNo));
                        _explainWindow.SetText(1, "");
                        _explainWindow.SetText(2, "");
                        _cursorNoBuf = _recipeCategory.CursorNo;
                    }

                    if(_recipeCategory.IsSelected)
                    {
                        if (_recipeCategory.SelectNo != (int)CookMethodType.Special)
                        {
                            _specialRecipe = false;
                            _recipeList = new RecipeListMenu(
                                System.Array.FindAll(_recipeDB.DB,
                                    (RecipeData recipe) =>
                                    {
                                        return ((recipe.Method == (CookMethodType)_recipeCategory.SelectNo) && ((int)recipe.AppearFlag <= GameMain.I.GameData.Scenario.ScenarioFlag));
                                    }));

                            MenuType = Type.RecipeList;
                        }
                        else
                        {
                            GameMain.I.UIPannel.Hp = Owner.Status.Hp;
                            GameMain.I.UIPannel.MaxHp = Owner.Status.MaxHp;
                            GameMain.I.UIPannel.Level = Owner.Status.Level;
                            GameMain.I.UIPannel.Gold = Owner.Status.Gold;
                            GameMain.I.UIPannel.IsStatusVisible = true;
                            GameMain.I.UIPannel.SetJewel();
                            GameMain.I.UIPannel.Jewel = GameMain.I.GameData.User.Jewel;
                            _specialRecipe = true;
                            _recipeList = new SpecialRecipeList(
                                System.Array.FindAll(_spRecipeDB.DB,
                                    (SpecialRecipeData recipe) =>
                                    {
                                        return ((int)recipe.AppearFlag <= GameMain.I.GameData.Scenario.ScenarioFlag);
                                    }));

                            MenuType = Type.SpRecipeList;
                        }
                        _recipeList.ExplainWindow = _explainWindow;
                        _recipeList.Create();
                        _recipeList.Open();
                        _recipeCategory.Close();
                    }
                    else if (!_recipeCategory.IsOpen)
                    {
                        Close();
                    }
                    break;

                case Type.RecipeList:
                    _recipeList.Update(delta);
                    if (!_recipeList.IsOpen)
                    {
                        if (_recipeList.IsSelected)
                        {
                            _cookMenu = new CookingWindow(((RecipeData)_recipeList.SelectItem), System.Array.IndexOf(_recipeDB.DB, _recipeList.SelectItem));
                            _cookMenu.ExplainWindow = _explainWindow;
                            _cookMenu.Create();
                            _cookMenu.Open();
                            MenuType = Type.Cooking;
                        }
                        else if (!_recipeList.IsOpen)
                        {
                            _recipeList.Dispose(); _recipeList = null;
                            _recipeCategory.Open(-1);
                            _cursorNoBuf = -1;
                            MenuType = Type.Top;
                        }
                    }
                    break;

                case Type.Cooking:
                    _cookMenu.Update(delta);
                    if (!_cookMenu.IsOpen)
                    {
                        if (_cookMenu.IsDecided)
                        {
                            if (!_specialRecipe)
                            {
                                _resultwindow = new CookResultMenu(_recipeList.SelectItem, Owner);
                            }
                            else
                            {
                                var recipe = ((SpecialRecipeData)_recipeList.SelectItem);
                                GameMain.I.GameData.User.Jewel -= recipe.Jewel;
                                GameMain.I.UIPannel.Jewel = GameMain.I.GameData.User.Jewel;
                                _resultwindow = new CookResultMenu(recipe, Owner);
                            }
                            _resultwindow.ExplainWindow = _explainWindow;
                            _resultwindow.CookSuccess = _cookMenu.IsSuccess;
                            _resultwindow.Create();
                            _resultwindow.Open();
                            MenuType = Type.Result;
                        }
                        else
                        {
                            _cookMenu.Dispose();
                            _cookMenu = null;
                            _recipeList.Open();
                            if (!_specialRecipe)
                            {
                                MenuType = Type.RecipeList;
                            }
                            else
                            {
                                MenuType = Type.SpRecipeList;
                            }
                        }
                    }
                    break;

                case Type.Result:
                    _resultwindow.Update(delta);
                    if (!_resultwindow.IsOpen)
                    {
                        GameMain.I.SaveGameSaveData(0);
                        Close();
                    }
                    break;
                    
                case Type.SpRecipeList:
                    _recipeList.Update(delta);
                    if (!_recipeList.IsOpen)
                    {
                        if (_recipeList.IsSelected)
                        {
                            _cookMenu = new CookConfirmMenu((SpecialRecipeData)_recipeList.SelectItem);
                            _cookMenu.ExplainWindow = _explainWindow;
                            _cookMenu.Create();
                            _cookMenu.Open();
                            MenuType = Type.Cooking;
                        }
                        else if (!_recipeList.IsOpen)
                        {
                            _recipeList.Dispose(); _recipeList = null;
                            _recipeCategory.Open(-1);
                            _explainWindow.Open(-1);
                            _cursorNoBuf = -1;
                            MenuType = Type.Top;
                            GameMain.I.UIPannel.SetGold();
                            GameMain.I.UIPannel.IsStatusVisible=false;
                        }
                    }
                    break;


            }
        }
        public void Render()
        {
            _bgSprite.Render();
            _explainWindow.Render();
            switch (MenuType)
            {
                case Type.Top:
                    _recipeCategory.Render();
                    break;

                case Type.RecipeList:
                case Type.SpRecipeList:
                    _recipeList.Render();
                    break;

                case Type.Cooking:
                    _cookMenu.Render();
                    break;

                case Type.Result:
                    _resultwindow.Render();
                    break;



            }
        }

        private void RecipeCanSelectCheck()
        {
            for (var method = CookMethodType.Easy; (int)method < (int)CookMethodType.Special; method++)
            {
                RecipeData[] list = System.Array.FindAll(_recipeDB.DB, (RecipeData recipe) =>
                {
                    return ((recipe.Method == method) && ((int)recipe.AppearFlag <= GameMain.I.GameData.Scenario.ScenarioFlag));
                });
                _recipeCategory.SetUsable((int)method, (0 < list.Length));
            }
            _recipeCategory.SetUsable((int)CookMethodType.Special,
                (0 < System.Array.FindAll(_spRecipeDB.DB,
                    (SpecialRecipeData recipe) =>
                    {
                        return ((int)recipe.AppearFlag <= GameMain.I.GameData.Scenario.ScenarioFlag);
                    }).Length));
        }




        enum Type
        {
            None,
            Top, RecipeList, Cooking, Result, SpRecipeList, SpRecipeConfirm,
        }
    }

    public abstract class RecipeListBase : IMenuWindow
    {
        //フィールド
        private int _prevCursorNo;
        private SimpleTextMenu _list;
        //プロパティ
        protected abstract int ListNum { get; }

        public bool IsOpen { get; protected set; }
        public bool IsSelected { get { return _list.IsSelected; } }
        public JaldaVel.Data.IRecipeData SelectItem { get; set; }
        protected virtual int ListWidth { get { return 400; } }
        public JaldaVel.SimpleTextMenu ExplainWindow { get; set; }
        protected abstract JaldaVel.Data.IRecipeData GetItemNo(int no);
        protected abstract string GetListText(int no);
        protected abstract string[] GetExplainText(int no);
        protected abstract bool GetUsable(int no);
        //コンストラクタ・デストラクタ
        public RecipeListBase() { }
        ~RecipeListBase() { }
        //オーバーライド
        public void Dispose()
        {
            if (_list != null) { _list.Dispose(); _list = null; }
        }
        public bool Create()
        {
            SetList();
            return true;
        }
        public bool Open()
        {
            if (IsOpen) return true;
            IsOpen = true;

            ExplainWindow.Open();

            _list.IsFocus = true;
            _list.Open(-1);

            _prevCursorNo = -1;
            return true;
        }
        public bool Close()
        {
            if (!IsOpen) return true;
            IsOpen = false;

            _list.Close();

            return true;
        }
        public void Update(float delta)
        {
            if (!IsOpen) return;
            _list.Update(delta);

            if (_prevCursorNo != _list.CursorNo)
            {
                string[] text = GetExplainText(_list.CursorNo);
                for (int loop = 0; loop < 3; loop++)
                {
                    ExplainWindow.SetText(loop, text[loop]);
                }
                _prevCursorNo = _list.CursorNo;
            }

            if (_list.IsSelected)
            {
                _list.IsFocus = false;
                SelectItem = GetItemNo(_list.SelectNo);
                Close();
            }
            else if (!_list.IsOpen)
            {
                Close();
            }

        }
        public void Render()
        {
            if (!IsOpen) return;
            _list.Render();
        }
        private void SetList()
        {
            _list = new SimpleTextMenu();
            string[] text = new string[ListNum];
            for (int loop = 0; loop < text.Length; loop++)
            {
                text[loop] = GetListText(loop);
            }
            _list.Initialize(1, 7,
                new rRect(230, 100, ListWidth, 30), rAnchor.At.Center, true, text);
            _list.Create();
            for (int loop=0; loop<text.Length; loop++)
            {
                _list.SetUsable(loop, GetUsable(loop));
            }
            _list.Open(-1);
        }
    }



    public class RecipeListMenu : RecipeListBase
    {
        //プロパティ
        protected override int ListNum { get { return _list.Length; } }
        //フィールド
        private RecipeData[] _list;
        //コンストラクタ・デストラクタ
        public RecipeListMenu(RecipeData[] db)
        {
            _list = db;
        }
        ~RecipeListMenu() { }
        //オーバーライド
        protected override IRecipeData GetItemNo(int no)
        {
            return (_list[no]);
        }
        protected override string GetListText(int no)
        {
            var recipe = _list[no];
            return (UIIconType.sData[(int)recipe.Icon].IconCharacter + GameMain.I.TextManager.GetText(recipe.Name));
        }
        protected override string[] GetExplainText(int no)
        {
            string[] returnText = new string[3];
            var recipe = _list[no];
            returnText[0] = GameMain.I.TextManager.GetText(recipe.Explain);
            var func = recipe.Function[0].Type;
            if (func == CookFuncType.None)
            {
                returnText[1] = GameMain.I.TextManager.GetText(TextEC.CookExp, recipe.Exp);
                returnText[2] = " ";
            }
            else
            {
                var param = recipe.Function[0].Param;
                returnText[1] = GameMain.I.TextManager.GetText((TextEC)(502 + ((int)func - (int)CookFuncType.AntiPoison)), param);
                returnText[2] = GameMain.I.TextManager.GetText(TextEC.CookExp, recipe.Exp);
            }
            return returnText;
        }
        protected override bool GetUsable(int no)
        {
            return true;
        }
    }


}
