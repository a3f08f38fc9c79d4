/*
 * Wraps one cut of a shared CutSprite as a button that can react to touch. SetSprite must run
 * first, since every action setter sizes the touch area from the cut data and the current sprite
 * position. The first action setter creates and registers one touch object, which then serves the
 * down, slide and up events. Each setter swaps out its own previous handler, and Dispose returns
 * the sprite to the CutSprite and unregisters the touch object.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// 独自で画像を持っていないボタングラフィック
	/// </summary>
	public class UIButton:IDisposable
	{
		CutSprite _parent;
		rSprite _sprite;
		rAnchor.At _anchor;
		iCutSpriteData _cutdata;

		rTouchObject _touchObject=null;
		
		Action<rTouchControllData> _pushAction;
		Action<rTouchControllData> _holdAction;
		Action<rTouchControllData> _releaseAction;

		public bool IsVisible
		{
			get
			{
				if (_sprite==null)
				{
					return false;
				}
				return _sprite.IsVisible;
			}
			set
			{
				if (_sprite!=null)
				{
					_sprite.IsVisible=value;
				}
			}
		}

		public rSprite Sprite
		{
			get
			{
				return _sprite;
			}
		}

		public UIButton()
		{

		}

		~UIButton()
		{
			Dispose();
		}

		/// <summary>
		/// Keeps the parent, cut data and anchor because Dispose and SetRect need them later.
		/// </summary>
		public bool SetSprite(CutSprite cs, int no, rAnchor.At at, float z)
		{
			_parent=cs;
			_cutdata=cs.GetData(no);
			_sprite=cs.GetSprite(no, at, z, true);
			_anchor=at;
			
			return true;
		}

		public void Dispose()
		{
			// Suppressing finalization here means the finalizer's Dispose runs only for buttons
			// never disposed explicitly.
			GC.SuppressFinalize(this);
			if (_parent!=null)
			{
				_parent.DeleteSprite(_sprite);
			}
			_sprite=null;

			if (_touchObject!=null)
			{
				rTouchController.I.Remove(_touchObject);
				_touchObject=null;
			}
		}

		public void SetPosition(float x, float y, float z)
		{
			// The touch area does not follow this call; it is read from the sprite position only
			// when an action setter runs SetRect, so position the sprite before setting actions.
			_sprite.Matrix.Translate(x, y, z);
		}

		public void SetPushAction(Action<rTouchControllData> push, rCamera camera)
		{
			if (_touchObject==null)
			{
				_touchObject=new rTouchObject();
				_touchObject.Camera=camera;
				rTouchController.I.Regist(_touchObject);
			}

			SetRect();

			// The previous handler is removed first so repeated calls do not stack handlers.
			_touchObject.OnTouchDownEvent-=_pushAction;
			_touchObject.OnTouchDownEvent+=push;
			_pushAction=push;
		}

		public void SetPushAction(VButton vbtn, rCamera camera)
		{
			if (_touchObject==null)
			{
				_touchObject=new rTouchObject();
				_touchObject.Camera=camera;
				rTouchController.I.Regist(_touchObject);
			}

			SetRect();

			_touchObject.OnTouchDownEvent-=_pushAction;
			// A press sets the button in both the trigger and repeat states of the virtual pad.
			Action<rTouchControllData> action=(data)=>
			{
				GameMain.I.VirtualPad.Trig.Set(vbtn);
				GameMain.I.VirtualPad.Repeat.Set(vbtn);
			};
			_touchObject.OnTouchDownEvent+=action;
			_pushAction=action;
		}

		public void SetHoldAction(Action<rTouchControllData> hold, rCamera camera)
		{
			if (_touchObject==null)
			{
				_touchObject=new rTouchObject();
				_touchObject.Camera=camera;
				rTouchController.I.Regist(_touchObject);
			}

			SetRect();

			_touchObject.OnTouchSlideEvent-=_holdAction;
			_touchObject.OnTouchSlideEvent+=hold;
			_holdAction=hold;
		}

		public void SetHoldAction(VButton vbtn, rCamera camera)
		{
			if (_touchObject==null)
			{
				_touchObject=new rTouchObject();
				_touchObject.Camera=camera;
				rTouchController.I.Regist(_touchObject);
			}

			SetRect();

			_touchObject.OnTouchSlideEvent-=_holdAction;
			// Every slide event sets the button in the pad's scan state again.
			Action<rTouchControllData> action=(data)=>
			{
				GameMain.I.VirtualPad.Scan.Set(vbtn);
			};
			_touchObject.OnTouchSlideEvent+=action;
			_holdAction=action;
		}

		public void SetReleaseAction(Action<rTouchControllData> release, rCamera camera)
		{
			if (_touchObject==null)
			{
				_touchObject=new rTouchObject();
				_touchObject.Camera=camera;
				rTouchController.I.Regist(_touchObject);
			}

			SetRect();

			_touchObject.OnTouchUpEvent-=_releaseAction;
			_touchObject.OnTouchUpEvent+=release;
			_releaseAction=release;
		}

		public void SetReleaseAction(VButton vbtn, rCamera camera)
		{
			if (_touchObject==null)
			{
				_touchObject=new rTouchObject();
				_touchObject.Camera=camera;
				rTouchController.I.Regist(_touchObject);
			}

			SetRect();

			_touchObject.OnTouchUpEvent-=_releaseAction;
			// Lifting the touch sets the button in the pad's free state.
			Action<rTouchControllData> action=(data)=>
			{
				GameMain.I.VirtualPad.Free.Set(vbtn);
			};
			_touchObject.OnTouchUpEvent+=action;
			_releaseAction=action;
		}

		/// <summary>
		/// Takes the cut's rect, replaces its position with the sprite's translation, and converts
		/// it from the sprite's anchor to a left-anchored rect for the collider.
		/// </summary>
		private void SetRect()
		{
			rRect rect=_cutdata.Rect;
			rect.x=_sprite.Matrix.M41;
			rect.y=_sprite.Matrix.M42;
			_touchObject.Collider.rect=rAnchor.AnchorPos(rect, _anchor, rAnchor.At.LEFT);
		}
	}
}
