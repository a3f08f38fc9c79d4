using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A list of items laid out in a grid of RowNum items a row and a given number of rows a page. It keeps
	/// the page and the cursor (an item number, negative for none) and calls back: OnItemSetHndl for each
	/// slot of a page shown, OnItemCursorHndl when the cursor moves, OnItemSelectHndl on a choice (with the
	/// slot number on the page). A touch on a slot moves the cursor there, a touch on the cursor's slot
	/// chooses it.
	/// </summary>
	public class rPageList : IDisposable
	{
		public enum SelectStyle
		{
			Select,
		}

		int _row = 1, _column = 1, _itemNum, _cursor = -1, _touched = -1;
		rVector2 _size;
		rRect _rect;
		rTouchObject _touch;

		public event Func<rPageList, int, bool> OnItemSetHndl;
		public event Func<rPageList, int, bool> OnItemCursorHndl;
		public event Func<rPageList, int, bool> OnItemSelectHndl;

		/// <summary>The whole list, top-left origin.</summary>
		public rRect Rect { get { return _rect; } }
		/// <summary>Space between the list's edge and its items.</summary>
		public rVector2 ListPadding { get; set; }
		public bool IsClickable { get; set; }
		/// <summary>Items in a row.</summary>
		public int RowNum { get { return _row; } }
		public int ItemNumPerPage { get { return _row * _column; } }
		public int ItemNum
		{
			get { return _itemNum; }
			set
			{
				_itemNum = value;
				if (_cursor >= value) _cursor = value - 1;
			}
		}
		public int PageNum { get { return Math.Max(1, (_itemNum + ItemNumPerPage - 1) / ItemNumPerPage); } }
		public int Page { get; private set; }
		public int PageTopNo { get { return Page * ItemNumPerPage; } }
		public int CursorNo
		{
			get { return _cursor; }
			set { _cursor = Math.Min(value, _itemNum - 1); }
		}

		/// <summary>row items a row, column rows, each item size big; camera is the one the list is drawn with.</summary>
		public void Initialize(int row, int column, rVector2 size, SelectStyle style, rCamera camera)
		{
			_row = row;
			_column = column;
			_size = size;
			Page = 0;
			_cursor = -1;
			_touch = new rTouchObject();
			_touch.Camera = camera;
			_touch.OnTouchDownEvent += OnTouch;
			rTouchController.I.Regist(_touch);
			SetSize(row * size.x + ListPadding.x * 2, column * size.y + ListPadding.y * 2);
		}

		public void SetPosition(rVector2 pos, rAnchor.At at)
		{
			SetRect(rAnchor.AnchorPos(new rRect(pos.x, pos.y, _rect.width, _rect.height), at, rAnchor.At.LT));
		}

		/// <summary>Resizes the list; its top-left stays.</summary>
		public void SetSize(float width, float height)
		{
			SetRect(new rRect(_rect.x, _rect.y, width, height));
		}

		void SetRect(rRect rect)
		{
			_rect = rect;
			if (_touch != null) _touch.Collider.rect = rect;
		}

		/// <summary>The rect of slot no of the page; false when there is no such slot.</summary>
		public bool GetItemRect(int no, ref rRect rect)
		{
			if (no < 0 || ItemNumPerPage <= no) return false;
			rect = new rRect(_rect.x + ListPadding.x + no % _row * _size.x, _rect.y + ListPadding.y + no / _row * _size.y, _size.x, _size.y);
			return true;
		}

		/// <summary>Shows page, the cursor keeping its slot.</summary>
		public void SetPage(int page)
		{
			Page = Math.Max(0, Math.Min(page, PageNum - 1));
			if (_cursor >= 0) _cursor = Math.Min(PageTopNo + _cursor % ItemNumPerPage, _itemNum - 1);
			for (int i = 0; i < ItemNumPerPage; i++)
			{
				if (OnItemSetHndl != null) OnItemSetHndl(this, i);
			}
		}

		public bool PrevPage()
		{
			if (Page <= 0) return false;
			SetPage(Page - 1);
			return true;
		}

		public bool NextPage()
		{
			if (PageNum - 1 <= Page) return false;
			SetPage(Page + 1);
			return true;
		}

		// The cursor moves within the page's items and wraps around.
		public void Up() { Move(0, -1); }
		public void Down() { Move(0, 1); }
		public void Left() { Move(-1, 0); }
		public void Right() { Move(1, 0); }

		void Move(int dx, int dy)
		{
			int count = Math.Min(ItemNumPerPage, _itemNum - PageTopNo), pos = _cursor - PageTopNo;
			if (count <= 0) return;
			if (pos < 0 || count <= pos)
			{
				pos = 0;
			}
			else
			{
				int c = pos % _row, r = pos / _row;
				if (dy != 0)
				{
					int n = (count - 1 - c) / _row + 1;
					r = (r + dy + n) % n;
				}
				else
				{
					int n = Math.Min(_row, count - r * _row);
					c = (c + dx + n) % n;
				}
				pos = r * _row + c;
			}
			SetCursor(pos);
		}

		void SetCursor(int pos)
		{
			if (PageTopNo + pos == _cursor) return;
			_cursor = PageTopNo + pos;
			if (OnItemCursorHndl != null) OnItemCursorHndl(this, pos);
		}

		/// <summary>Chooses the item under the cursor.</summary>
		public void Select()
		{
			if (_cursor >= 0 && OnItemSelectHndl != null) OnItemSelectHndl(this, _cursor - PageTopNo);
		}

		/// <summary>Starts taking input afresh (a touch made before is dropped).</summary>
		public void Start()
		{
			_touched = -1;
		}

		public void Update(float dlt)
		{
			int no = _touched;
			_touched = -1;
			if (no < 0 || !IsClickable || _itemNum <= PageTopNo + no) return;
			if (PageTopNo + no == _cursor) Select();
			else SetCursor(no);
		}

		void OnTouch(rTouchControllData data)
		{
			rRect r = new rRect();
			for (int i = 0; GetItemRect(i, ref r); i++)
			{
				if (rTouchController.Hit(_touch.Camera, r, data.touch.position)) _touched = i;
			}
		}

		public void Dispose()
		{
			OnItemSetHndl = OnItemCursorHndl = OnItemSelectHndl = null;
			if (_touch != null) rTouchController.I.Remove(_touch);
			_touch = null;
		}
	}
}
