/*
 * Shows a list of text items laid out in a grid of rows and columns, with optional paging, a
 * finger cursor and per-item enabled, visible and color state. The rPageList handles layout,
 * paging and cursor movement, and it calls back into OnSetItem, OnCursorItem and OnSelected. Each
 * rFontText stands for one on-page slot, while _texts, _usableList, _visibleList and _colorList
 * are indexed by the global item number. The expected order is Initialize, then Create (which
 * builds the cursor and page indicator), then Open. After that, Update reads pad input each frame
 * and sets IsSelected and SelectNo when a usable item is chosen.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel {
	/// <summary>
	/// 単純にテキストが並ぶだけのメニュー。
	/// </summary>
	public class SimpleTextMenu : IMenuWindow {
		public bool IsSelected { get; protected set; }
		public int SelectNo { get; protected set; }
		public int CursorNo { get { return _pageList.CursorNo; } }
		/// <summary>
		/// Cursor slot relative to the first item of the current page; for example, item 7 with
		/// PageTopNo 5 gives slot 2.
		/// </summary>
		public int CursorPos { get { return _pageList.CursorNo - _pageList.PageTopNo; } }
		public int PageNo {
			get { return _pageList.Page; }
			set {
				_pageList.SetPage(value);
				SetPage();
			}
		}
		public int ItemNum { get { return _pageList.ItemNum; } }
		public int PageNum { get { return _pageList.PageNum; } }
		public bool IsOpen { get; protected set; }

		private rFontText[] _fonts;
		private string[] _texts;

		private bool _isVisible;
		public bool IsVisible {
			get { return _isVisible; }
			set {
				if (_isVisible == value)
					return;

				if (IsOpen) {
					for (int i = 0; i < _fonts.Length; i++) {
						// A page slot whose global index falls past the flag array is hidden; the
						// others follow their item's visible flag combined with the new value.
						_fonts[i].IsVisible = _pageList.PageTopNo + i < _visibleList.Length ? _visibleList[_pageList.PageTopNo+i] && value : false;
					}
					if (_cursor != null)
						_cursor.IsVisible = value && IsSelectVisible && IsOpen;		//UIを見せるとき、IsOpen以外見れない
					if (_pageText != null) {
						_pageLeft.IsVisible
						=  _pageRight.IsVisible
						=  _pageText.IsVisible
						=  value;
					}
				}
				_isVisible = value;
			}
		}

		private bool _isFocus;
		public bool IsFocus {
			get { return _isFocus; }
			set {
				_isFocus = value;
				_pageList.IsClickable = value;
				// The cursor shows the normal finger cut while focused and the dark finger cut
				// while not.
				if (_cursor != null) {
					iCutSpriteData data;
					if (value)
						data = GameMain.I.UISprite.GetData((int)CommonUICut.Finger);
					else
						data = GameMain.I.UISprite.GetData((int)CommonUICut.FingerDark);
					_cursor.SetTextureRect(_cursor.Texture,
							data.Left, data.Width,
							data.Top, data.Height, false);
				}
			}
		}

		private bool _isSelectVisible;
		public bool IsSelectVisible {
			get { return _isSelectVisible; }
			set {
				_isSelectVisible = value;
				if (_cursor != null)
					_cursor.IsVisible = value && IsVisible && IsOpen;		//UIを見せるとき、IsOpen以外見れない
			}
		}

		/// <summary>
		/// キャンセルボタンを押すことで、メニューを閉じることができるか。
		/// </summary>
		public bool CanCancel { get; set; }

		private rVector3 _position;
		public rVector3 Position {
			get { return _position; }
			set {
				// Only the change in position is applied, so slot offsets set through
				// SetFontPosition are kept.
				var move = value - _position;
				_position = value;
				for (int i = 0; i < _fonts.Length; i++) {
					var m = _fonts[i].Matrix;
					m.M41 += move.x;
					m.M42 += move.y;
					m.M43 += move.z;
					_fonts[i].Matrix = m;
				}
			}
		}

		private rVector2 _padding;
		public rVector2 Padding {
			get { return _padding; }
			set {
				// The list grows by twice the change in padding, one share per side, and then
				// every font slot is placed again at its item rectangle plus Position.
				var plus = value - _padding;
				_padding = value;
				var rect = _pageList.Rect;
				_pageList.SetSize(rect.Width + plus.x * 2, rect.height + plus.y * 2);

				_pageList.ListPadding += value;

				rRect r = new rRect();
				for (int i = 0; i < _fonts.Length; i++) {
					_pageList.GetItemRect(i, ref r);
					var m = _fonts[i].Matrix;
					m.M41 = r.x + _position.x;
					m.M42 = r.y + _position.y;
					_fonts[i].Matrix = m;
				}
			}
		}

		public rRect Rect {
			get { return _pageList.Rect; }
		}

		public rVector4 WindowColor { get; set; }

		public rVector2 CursorAdjust { get; set; }

		private rPageList _pageList = new rPageList();

		public SimpleTextMenu() { }
		~SimpleTextMenu() { Dispose(); }

		public bool Initialize(int row, int column, rRect rect, rAnchor.At at, params string[] texts) {
			return Initialize(row, column, rect, at, false, texts);
		}

		public bool Initialize(int row, int column, rRect rect, rAnchor.At at, bool page, params string[] texts) {
			// Any previous fonts, page controls and cursor are released first, so the menu can be
			// initialized again.
			Dispose();
			WindowColor = MenuWindow.WINDOW_COLOR;

			// A negative count is derived from the item count; for example, 7 texts with column 2
			// give row ((7-1)/2)+1 = 4.
			if (row < 0) {
				row = ((texts.Length - 1) / column) + 1;
			}
			if (column < 0) {
				column = ((texts.Length - 1) / row) + 1;
			}

			_texts = texts;
			// One font slot per grid cell; cells without text get an empty string.
			_fonts = new rFontText[row * column];

			for (int i = 0; i < _fonts.Length; i++) {
				_fonts[i] = GameMain.I.DefaultFont.CreateFontText(true);
				if (i < texts.Length)
					_fonts[i].Set(texts[i], 0, 0, -50, Def.MenuTextColor);
				else
					_fonts[i].Set("", 0, 0, -50, Def.MenuTextColor);
			}

			// A negative width becomes the widest text plus 10, and a negative height becomes the
			// first slot's height.
			if (rect.width < 0) {
				float w = 0;
				for (int i = 0; i < _fonts.Length; i++) {
					if (w < _fonts[i].Bounds.width)
						w = _fonts[i].Bounds.width;
				}
				rect.width = w + 10;
			}
			if (rect.height < 0) {
				rect.height = _fonts[0].Bounds.height;
			}

			var size = new rVector2(rect.width, rect.height);
			_pageList.ListPadding = new rVector2(5, 5);
			_pageList.Initialize(row, column, size, rPageList.SelectStyle.Select, rGraphics.I.Camera);
			_pageList.SetPosition(new rVector2(rect.x, rect.y), at);
			_pageList.ItemNum = texts.Length;

			_pageList.OnItemSetHndl += OnSetItem;
			_pageList.OnItemCursorHndl += OnCursorItem;
			_pageList.OnItemSelectHndl += OnSelected;

			rRect r = new rRect();
			for (int i = 0; i < _fonts.Length; i++) {
				_pageList.GetItemRect(i, ref r);
				var m = _fonts[i].Matrix;
				m.M41 = r.x;
				m.M42 = r.y;
				_fonts[i].Matrix = m;
			}

			// Sized to cover every slot on every page, so that PageTopNo+i indexing in Open and in
			// the IsVisible setter stays inside the arrays.
			_usableList = new bool[Math.Max(texts.Length, (_pageList.ItemNumPerPage * _pageList.PageNum))];
			_visibleList = new bool[_usableList.Length];
			for (int i = 0; i < _usableList.Length; i++) {
				_usableList[i] = true;
				_visibleList[i] = true;
			}

			_colorList = new rVector4[_usableList.Length];
			for (int i = 0; i < _colorList.Length; i++) {
				_colorList[i] = Def.MenuTextColor;
			}

			_pageVisible = page;

			// Every flag starts true, so the menu can be cancelled and shows its cursor unless the
			// caller changes this.
			IsFocus =
			IsVisible =
			IsSelectVisible =
			CanCancel = true;

			return true;
		}

		public bool Initialize(int row, int column, rRect rect, rAnchor.At at, params TextC[] textIDs) {
			string[] texts = new string[textIDs.Length];
			for (int i = 0; i < texts.Length; i++) {
				texts[i] = GameMain.I.TextManager.GetText(textIDs[i]);
			}

			return Initialize(row, column, rect, at, texts);
		}

		public bool Initialize(int row, int column, rRect rect, rAnchor.At at, params TextEC[] textIDs) {
			string[] texts = new string[textIDs.Length];
			for (int i = 0; i < texts.Length; i++) {
				texts[i] = GameMain.I.TextManager.GetText(textIDs[i]);
			}

			return Initialize(row, column, rect, at, texts);
		}

		private bool _pageVisible;
		public bool Create() {
			if (_pageVisible) {
				//ページ関係
				var title = _pageList.Rect;
				rRect lastFont = new rRect();
				_pageList.GetItemRect(_fonts.Length - 1, ref lastFont);
				var data = GameMain.I.UISprite.GetData((int)CommonUICut.RightPage);
				// The page count fills both numbers, so the measured width matches later
				// "current/total" strings padded to two characters.
				string text = string.Format("{0,2}/{1,2}", _pageList.PageNum, _pageList.PageNum);

				_pageText = GameMain.I.DefaultFont.CreateFontText(true);
				_pageText.Height = 16;
				_pageText.Set(text, 0, 0, -50, rColors.White);
				var matrix = _pageText.Matrix;
				// The indicator sits below the last slot, right-aligned with room for the right
				// arrow; the left arrow is anchored to its left edge and the right arrow to its
				// right edge.
				matrix.M41 = lastFont.x + title.width - _pageText.Bounds.width - data.Width;
				matrix.M42 = lastFont.y + lastFont.height;
				_pageText.Matrix = matrix;

				_pageLeft = new UIButton();
				_pageLeft.SetSprite(GameMain.I.UISprite, (int)CommonUICut.LeftPage, rAnchor.At.TopRight, -50);
				_pageRight = new UIButton();
				_pageRight.SetSprite(GameMain.I.UISprite, (int)CommonUICut.RightPage, rAnchor.At.TopLeft, -50);

				_pageLeft.SetPosition(matrix.M41, matrix.M42, 0);
				_pageRight.SetPosition(matrix.M41 + _pageText.Bounds.width, matrix.M42, 0);

				_pageLeft.SetPushAction(VButton.Left, GameMain.I.UICamera);
				_pageRight.SetPushAction(VButton.Right, GameMain.I.UICamera);
				// The list grows by the taller of the indicator text and the arrow sprite, to make
				// room for the page row.
				title.Height += Math.Max(_pageText.Height, data.Height);
				_pageList.SetSize(title.width, title.height);
			}

			// Open uses the cursor without checking for null, so Create has to run before Open.
			_cursor = GameMain.I.UISprite.GetSprite((int)CommonUICut.Finger, rAnchor.At.MiddleRight, -50, true);

			_pageList.SetPage(0);

			return _fonts != null;
		}

		public void Dispose() {
			_pageList.Dispose();
			if (_fonts != null) {
				for (int i = 0; i < _fonts.Length; i++) {
					GameMain.I.DefaultFont.RemoveFontText(_fonts[i]);
				}
				_fonts = null;
			}
			if(_pageText != null){
				GameMain.I.DefaultFont.RemoveFontText(_pageText);
				_pageText = null;
				_pageLeft.Dispose();
				_pageRight.Dispose();
				_pageLeft = null;
				_pageRight = null;
			}
			GameMain.I.UISprite.DeleteSprite(_cursor);
			_cursor = null;

			IsOpen = false;
		}

		public void Reset() {
			IsSelected = false;
			SelectNo = -1;
		}
		
		/// <summary>
		/// カーソルを置かずにメニューを開きます。
		/// </summary>
		public bool OpenNoCursor() {
			return Open(-2);
		}
		
		public bool Open() {
			return Open(0);
		}

		/// <summary>
		/// メニューを開きます。
		/// </summary>
		/// <param name="init">開始時に、カーソルを置く項目No。-1で直前のカーソル位置、-2でカーソルがない。</param>
		public bool Open(int init) {
			if (IsOpen)
				return true;

			IsSelected = false;
			SelectNo = -1;

			if (init == -1) {
				// -1 reuses the previous cursor and falls back to item 0 when there was none.
				init = CursorNo >= 0 ? CursorNo : 0;
			}
			if (init >= 0) {
				// Moves to the page that holds the item; for example, init 7 with 5 items per page
				// gives page 1.
				_pageList.SetPage(init / _pageList.ItemNumPerPage);
			}

			IsOpen = true;
			IsSelected = false;
			_pageList.Start();

			for (int i = 0; i < _fonts.Length; i++) {
				_fonts[i].IsVisible = _visibleList[_pageList.PageTopNo+i];
			}
			for (int i = 0; i < _pageList.ItemNumPerPage; i++) {
				_fonts[i].SetColor(_colorList[_pageList.PageTopNo+i]);
			}

			if (_pageText != null) {
				var str = string.Format("{0,2}/{1,2}", PageNo + 1, _pageList.PageNum);
				_pageText.Set(str, 0, 0, -50, rColors.White, true);
				_pageLeft.IsVisible
				= _pageRight.IsVisible
				= true;
			}

			if (init >= 0) {
				// Resetting the cached index makes the next Update move the cursor sprite to its
				// slot.
				_cursorIdx = -1;
				_cursor.IsVisible = IsSelectVisible && IsVisible && IsFocus;
			} else {
				_cursor.IsVisible = false;
			}
			_pageList.IsClickable = true;

			_pageList.CursorNo = init;

			return true;
		}

		public bool Close() {
			if (!IsOpen)
				return true;	//すでに閉じてる

			IsOpen = false;
			_pageList.IsClickable = false;

			for (int i = 0; i < _fonts.Length; i++) {
				_fonts[i].IsVisible = false;
			}
			if(_pageText != null){
				_pageText.IsVisible = false;
				_pageLeft.IsVisible
					= _pageRight.IsVisible = false;
			}
			if (_cursor != null)
				_cursor.IsVisible = false;

			return true;
		}

		public void SetText(int no, TextC textID) {
			SetText(no, GameMain.I.TextManager.GetText(textID));
		}

		public void SetText(int no, TextEC textID) {
			SetText(no, GameMain.I.TextManager.GetText(textID));
		}

		public void SetText(int no, string text) {
			if (no < 0)
				return;

			// The global item number is mapped to a slot on the current page; items on other pages
			// only update _texts and show up when OnSetItem fills their page.
			int pageNo = no - _pageList.PageTopNo;
			if (0 <= pageNo && pageNo < _fonts.Length) {
				_fonts[pageNo].Set(text, 0, 0, 0, _colorList[no], _visibleList[no]);
			}
			if (no < _texts.Length)
				_texts[no] = text;
		}

		public string GetText(int no) {
			return _texts[no];
		}

		public void RemoveText(int no) {
			if (no < 0 || _texts.Length <= no)
				return;

			// Every per-item array loses the entry and gets a default one appended, so each array
			// keeps the length set in Initialize.
			var list = new List<string>(_texts);
			list.RemoveAt(no);
			_texts = list.ToArray();

			var blist = new List<bool>(_usableList);
			blist.RemoveAt(no);
			blist.Add(true);
			_usableList = blist.ToArray();

			blist = new List<bool>(_visibleList);
			blist.RemoveAt(no);
			blist.Add(true);
			_visibleList = blist.ToArray();

			var clist = new List<rVector4>(_colorList);
			clist.RemoveAt(no);
			clist.Add(Def.MenuTextColor);
			_colorList = clist.ToArray();

			_pageList.ItemNum--;

			// Only the current page is redrawn, and only when the removed item is on it: slots
			// from the removed one onward take the shifted texts, and the slots left over are
			// hidden and blanked.
			if (_pageList.PageTopNo <= no && no < _pageList.PageTopNo + _pageList.ItemNumPerPage) {
				int sp = no - _pageList.PageTopNo;
				int i = sp;
				for(; i < _pageList.ItemNumPerPage && i + _pageList.PageTopNo < _pageList.ItemNum; i++) {
					_fonts[i].Set(_texts[i + _pageList.PageTopNo], 0, 0, -50, Def.MenuTextColor, _visibleList[i+_pageList.PageTopNo]);
				}
				for(; i < _pageList.ItemNumPerPage; i++) {
					_fonts[i].IsVisible = false;
					_fonts[i].Set("", 0, 0, -50, Def.MenuTextColor);
				}
			}
		}

		public void SetFontPosition(int no, float x, float y) {
			if (no < 0 || _fonts.Length <= no)
				return;

			rRect rect = new rRect();
			_pageList.GetItemRect(no, ref rect);

			var matrix = _fonts[no].Matrix;
			matrix.M41 = rect.x + x;
			matrix.M42 = rect.y + y;

			_fonts[no].Matrix = matrix;
		}

		public void GetFontRect(int no, out rRect rect) {
			rect = rRect.Zero;
			if (no < 0 || _fonts.Length <= no)
				return;

			rect = _fonts[no].Bounds;
		}

		/// <summary>
		/// These three arrays are indexed by the global item number, not by page slot.
		/// </summary>
		bool[] _usableList;
		bool[] _visibleList;
		rVector4[] _colorList;
		public void SetUsable(int no, bool flag) {
			if (no < 0) return;

			if (_texts.Length <= no)
				return;

			_usableList[no] = flag;

			// Disabled items are greyed out but can still be highlighted; OnSelected refuses them.
			SetTextColor(no, flag ? Def.MenuTextColor : Def.MenuDisableTextColor);
		}

		public bool GetUsable(int idx) {
			if (idx < 0)
				return false;

			if (idx < _usableList.Length)
				return _usableList[idx];
			else
				return false;
		}

		public void SetTextColor(int no, rVector4 color) {
			_colorList[no] = color;

			int idx = no - _pageList.PageTopNo;
			if (0 <= idx && idx < _fonts.Length) {
				_fonts[idx].SetColor(color);
			}

		}

		public bool GetItemRect(int no, out rRect rect) {
			rect = new rRect();
			return _pageList.GetItemRect(no, ref rect);
		}

		private rSprite _cursor;
		private int _cursorIdx;
		private UIButton _pageLeft, _pageRight;
		private rFontText _pageText;

		public void Update(float dlt) {
			if (IsOpen && IsVisible && IsFocus) {
				var trig = GameMain.I.VirtualPad.Trig;
				var repeat = GameMain.I.VirtualPad.Repeat;

				if (trig.Check(VButton.Decide)) {
					// Decide does nothing while no cursor is placed, as after OpenNoCursor.
					if (CursorNo >= 0) {//カーソルある場合
						_pageList.Select();
						GameMain.I.VirtualPad.Use();
					}
				} else if (trig.Or(VButton.Cancel, VButton.Back) && CanCancel) {
					Close();
					GameMain.I.VirtualPad.Use();
					GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Cancel, false);
				}

				if (repeat.Check(VButton.Up)) {
					if (CursorNo >= 0) {
						_pageList.Up();
					} else {
						// With no cursor, Up places it on the last slot of the page and Down on
						// the first.
						_pageList.CursorNo = _pageList.ItemNumPerPage - 1;
						_cursorIdx = -1;
						_cursor.IsVisible = IsSelectVisible && IsVisible && IsFocus;
					}
				} else if (repeat.Check(VButton.Down)) {
					if (CursorNo >= 0) {
						_pageList.Down();
					} else {
						_pageList.CursorNo = 0;
						_cursorIdx = -1;
						_cursor.IsVisible = IsSelectVisible && IsVisible && IsFocus;
					}
				}

				if (repeat.Check(VButton.Left)) {
					// With more than one row, Left and Right move the cursor; otherwise they turn
					// the page and play the page sound.
					if (1 < _pageList.RowNum) {
						_pageList.Left();
						GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Cursor, false);
					} else if (_pageList.PrevPage()) {
						SetPage();
						GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Page, false);
					}
				} else if (repeat.Check(VButton.Right)) {
					if (1 < _pageList.RowNum) {
						_pageList.Right();
						GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Cursor, false);
					} else if (_pageList.NextPage()) {
						SetPage();
						GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Page, false);
					}
				}

				// The sprite is moved only when the cursor item changes: 5 pixels right of the
				// slot's left edge, centred on the font height, plus CursorAdjust.
				if (CursorNo >= 0 && _cursorIdx != CursorNo && CursorPos >= 0) {
					//フォントの位置に合わせる
					rRect rect = new rRect();
					_pageList.GetItemRect(CursorPos, ref rect);					
					_cursor.Matrix.M41 = rect.x + 5 + CursorAdjust.x;
					_cursor.Matrix.M42 = rect.y + _fonts[CursorPos].Height / 2 + CursorAdjust.y;
					_cursor.IsUpdate = true;
					_cursorIdx = CursorNo;
				}
			}

			_pageList.Update(dlt);
		}

		public void Render() {
			if (!IsOpen || !IsVisible) return;

			var rect = _pageList.Rect;
			// Only the window background and its frame are drawn here, offset by Position plus the
			// list rectangle.
			rMatrix4 m = rMatrix4.Identity;
			m.M41 = Position.x + rect.x;
			m.M42 = Position.y + rect.y;
			m.M43 = Position.z;
			rGraphics.I.PushMatrix(ref m);
			rGraphics.I.PushRenderState();

			rGraphics.I.AlphaBlend = true;
			rGraphicsUtil2D.FillRect(0, 0, -51, rect.width, rect.height, WindowColor);
			rGraphicsUtil2D.DrawRect(0, 0, -51, rect.width, rect.height, MenuWindow.WINDOW_FRAME_COLOR, 4);

			rGraphics.I.PopRenderState();
			rGraphics.I.PopMatrix();
		}

		/// <summary>
		/// Called by rPageList to fill page slot no; slots past the last text are cleared and
		/// hidden.
		/// </summary>
		private bool OnSetItem(rPageList list, int no) {
			int idx = list.PageTopNo + no; 
			if (idx < _texts.Length) {
				_fonts[no].Set(_texts[idx], 0, 0, -50, rColors.White, true);
			} else {
				_fonts[no].Set(null, 0, 0, -50, rColors.White, false);
			}
			return true;
		}

		private bool OnCursorItem(rPageList list, int no) {
			GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Cursor, false);
			return true;
		}

		/// <summary>
		/// An unusable item plays the buzzer and returns false, leaving IsSelected unchanged.
		/// </summary>
		private bool OnSelected(rPageList list, int no) {
			int idx = list.PageTopNo + no;
			if (_usableList[idx]) {
				IsSelected = true;
				SelectNo = idx;
				GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Decide, false);
				return true;
			} else {
				GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Buzzer, false);
				return false;
			}
		}

		/// <summary>
		/// After a page change, each slot is recoloured from _colorList and the indicator text is
		/// updated; for example, page 0 of 3 shows " 1/ 3".
		/// </summary>
		private void SetPage() {
			for(int i=0; i < _pageList.ItemNumPerPage && i+_pageList.PageTopNo < _pageList.ItemNum; i++) {
				_fonts[i].SetColor(_colorList[_pageList.PageTopNo+i]);
			}
			if (_pageVisible) {
				var str = string.Format("{0,2}/{1,2}", PageNo + 1, _pageList.PageNum);
				_pageText.Set(str, 0, 0, -50, rColors.White, true);
			}
		}

	}
}
