using System;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// 分岐メニュー
	/// </summary>
	public class BranchMenu : rIActor, IDisposable
	{
        private SimpleTextMenu _branchMenu = new SimpleTextMenu();
        private bool _isRegist = false;
        private float _timer = -1;
        private int _initSelect;
		
		public bool IsSelected {
			get {
				if (_branchMenu == null) {
					return false;
				}
				
				return _branchMenu.IsSelected;
			}
		}
		
		public int SelectNo {
			get {
				if (_branchMenu == null) {
					return -1;
				}
				
				return _branchMenu.SelectNo;
			}
		}
		
		public bool IsOpen{
			get{
				return _branchMenu.IsOpen;
			}
		}
				
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BranchMenu(string text)
		{
			// Each line of the text becomes one menu entry, so the entry count equals the number
			// of newline-separated parts.
			string[] str = text.Split(new char[]{'\n'});
			_branchMenu.Initialize(1, str.Length, 
				new rRect(480, 272, -1, -1), 
				rAnchor.At.Center,
				str);
			_branchMenu.Create();
		}
		

		//任意の座標指定
		public BranchMenu(string text, rVector2 pos, rAnchor.At at)
		{
			string[] str = text.Split(new char[]{'\n'});
			_branchMenu.Initialize(1, str.Length, 
				new rRect(pos.x, pos.y, -1, -1), 
				at,
				str);
			_branchMenu.Create();
		}
		
		/// <summary>
		/// 開放
		/// </summary>
		public void Dispose()
		{
			// Only unregister when Open registered the menu, since registration happens only with
			// auto set. The wait overload registers this object as the actor, the others the menu.
			if(_isRegist) {
				GameMain.I.RootLayer.Remove(_branchMenu);
				GameMain.I.ActorManager.Remove(_branchMenu);
				GameMain.I.ActorManager.Remove(this);
			}
			
			_branchMenu.Dispose();
		}
		
		/// <summary>
		/// 開く
		/// </summary>
		public void Open(int init, bool auto) {
			Open(init, auto, false);
		}
		
		public void Open(int init, bool auto, bool canCancel) {
			_branchMenu.Open(init);
			if(auto) {
				GameMain.I.RootLayer.Regist(_branchMenu, 8, "Branch");
				GameMain.I.ActorManager.Regist(_branchMenu, 0);
				_isRegist = true;
			}
			_branchMenu.CanCancel = canCancel;
		}
		
		public void OpenNoCursor(bool auto, bool canCancel) {
			_branchMenu.OpenNoCursor();
			if(auto) {
				GameMain.I.RootLayer.Regist(_branchMenu, 8, "Branch");
				GameMain.I.ActorManager.Regist(_branchMenu, 0);
				_isRegist = true;
			}
			_branchMenu.CanCancel = canCancel;
		}
		
		/// <summary>
		/// With a positive wait the menu is not opened now; Update counts the timer down and opens
		/// it with _initSelect. Here this object is registered as the actor, not the inner menu, so
		/// its own Update runs the timer.
		/// </summary>
		public void Open(int init, bool auto, bool canCancel, float wait) {
			if(wait <= 0) {
				_branchMenu.Open(init);
				_timer = -1;
			}
			else {
				_timer      = wait;
				_initSelect = init;
			}
			
			if(auto) {
				GameMain.I.RootLayer.Regist(_branchMenu, 8, "Branch");
				GameMain.I.ActorManager.Regist(this, 0);
				_isRegist = true;
			}
			
			_branchMenu.CanCancel = canCancel;
		}
		
		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close()
		{
			_branchMenu.Close();
		}
		
		/// <summary>
		/// 使用可能不可能を設定
		/// </summary>
		public void SetUsable(int no, bool flag)
		{
			_branchMenu.SetUsable(no, flag);
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float delta)
		{
			if(_timer >= 0) {
				_timer -= delta;
				if(_timer <= 0) {
					_timer = -1;
					// Opens the inner menu only; registration and CanCancel were set by the wait overload.
					bool canCancel = _branchMenu.CanCancel;
					_branchMenu.Open(_initSelect);
					_branchMenu.CanCancel = canCancel;
				}
			}
			_branchMenu.Update(delta);
		}
		
		/// <summary>
		/// 表示
		/// </summary>
		public void Render()
		{
			_branchMenu.Render();
		}
	}
}
