/*
 * Shows dialogue in an on-screen box: text waits in a queue, is revealed a few characters at a
 * time, scrolls up when it overflows, and waits for the decide button or a touch. Messages go into
 * a pending queue through AddMessage or AddMessageNowait, and Update moves them into a fixed ring
 * of six text slots. The first slot not yet marked done is the only one that advances each frame,
 * so slots run strictly in order. Create must run before Open, Update, Render, Close or setting
 * Name, because it builds the sprites and fonts those members use. Render draws the frame, the
 * name plate and the text, with the text clipped to the inside of the window.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.UI;
using Alvanix.rLib;
using JaldaVel.Data;
using JaldaVel.Sound;

namespace JaldaVel
{
	/// <summary>
	/// Holds per-frame state and is meant to be driven by calling Update and then Render while the
	/// window is open.
	/// </summary>
	public class MessageWindow : rIRenderer, IDisposable
	{
		/// <summary>
		/// Tells Update how a slot behaves once its text is shown; AsIs gets no extra handling, so
		/// the slot is marked done as soon as its reveal ends.
		/// </summary>
		public enum SetType  {
			AsIs,
			Scroll,
			KeyAndScroll,
			PostKeyWait,
			PostPageWait,
		}
		
		/// <summary>
		/// Number of text slots, which caps how many messages can be laid out in the window at
		/// once.
		/// </summary>
		private const int	MESSAGE_NUM = 6;
		private const float	MESSAGE_WAIT_DEFAULT = 0.3f;
		
		private static readonly rVector2	WINDOW_SPAN = new rVector2( 20, 8 );
		private static readonly rVector2	WINDOW_BIG_SIZE = new rVector2( 602, 124 );
		private static readonly rVector2	WINDOW_SIZE = new rVector2( 602, 124 );
		private static readonly rVector4	TEXT_COLOR = new rVector4(UInt32.MaxValue);
		
		/// <summary>
		/// Bottom-left corner of the window in UI camera coordinates; the window and text
		/// rectangles are measured upward from here by the window height.
		/// </summary>
		private static readonly rVector2	WINDOW_LEFT_BOTTOM = new rVector2( 178, 530 );
		private static readonly rVector2	TEXT_SPACING = new rVector2(1,4);
		private static readonly rVector2	NAME_WINDOW_SIZE = new rVector2( 200, 48 );
		
		/// <summary>
		/// A message waiting for a free slot; speed is characters revealed per second, and zero or
		/// less means the text appears all at once.
		/// </summary>
		private class QueData {
			public string		msg;
			public float		speed;
			public SetType		settype;
			public QueData( string s, float spd, SetType settype ) {
				msg = s;
				speed = spd;
				this.settype = settype;
			}
		}
		/// <summary>
		/// One reusable text slot; line is the newline count plus one, and done marks that Update
		/// has finished with it.
		/// </summary>
		private class Message	{
			public FontWithIcon text;
			public rEasing dispEase;
			public SetType	setType;
			public bool		done;
			public int		line;
			
			public void Clear() {
				dispEase.Stop();
				text.Clear();
			}
			/// <summary>
			/// Stops the reveal and paints the whole string in full color, which is how a key press
			/// skips the typing effect.
			/// </summary>
			public void DisplayAllText() {
				dispEase.Stop();
				text.SetColor( 0, -1, TEXT_COLOR );
			}
		};
		
		/// <summary>
		/// Messages queued but not yet placed in a slot, kept in the order they were added.
		/// </summary>
		private Queue<QueData>				_msgQueue = new Queue<QueData>();
		/// <summary>
		/// Slots in display order from the top of the window; scrolled-off or paged-out slots are
		/// dequeued and enqueued again so they are reused at the bottom.
		/// </summary>
		private Queue<Message>				_message = new Queue<Message>(MESSAGE_NUM);
		private rVector2					_size;
		
		/// <summary>
		/// Groups every slot's text sprite; its matrix holds the text origin plus the current
		/// scroll offset, and Render pushes it before drawing the slots.
		/// </summary>
		private rSpritePackage				_textSprite = new rSpritePackage(true);
		/// <summary>
		/// Runs from 0 to a negative pixel offset while the text scrolls upward by whole lines.
		/// </summary>
		private rEasing						_scrollEase;
		
		public bool	IsBusy {
			get;
			protected set;
		}
		
		public bool	IsBusyWithoutScroll {
			get;
			protected set;
		}
		
		public bool IsOpen {
			get;
			protected set;
		}
		
		public rVector2	LBPos {
			get;
			set;
		}
		
		/// <summary>
		/// Seconds left before the window clears and closes itself; it only counts down while no
		/// slot is pending.
		/// </summary>
		private float	_autoCloseTime;
		
		private string	_name;
		public string	Name {
			get {
				return _name;
			}
			// Rebuilding the name plate is deferred to the next Update of an open window through
			// _resetWindowFlag; an empty or null name hides the plate.
			set {
				_name = value;
				_nameFont.Set( value, WINDOW_SPAN.X, WINDOW_SPAN.Y, 0, TEXT_COLOR, true );
				_nameSprite.IsVisible = (_name != null && 0 < _name.Length);
				
				_resetWindowFlag = true;
			}
		}
		private bool	_resetWindowFlag;
		
		private rSprite	_windowSprite, _nameSprite;
		private rFontText	_nameFont;
		CutSprite			_cutspriteBuf;
		
		public MessageWindow()
		{
			// LBPos is set here because Create uses it to place the window and name sprites.
			LBPos = WINDOW_LEFT_BOTTOM;
		}
		
		public void Create( CutSprite cutsprite )
		{
			// Every slot gets its own font text, starts hidden, and has a linear reveal ease, so
			// character reveal advances at a constant rate.
			for (int i = 0; i < MESSAGE_NUM; ++i ) {
				Message msg = new Message();
				msg.text = GameMain.I.DefaultFont.CreateFontText(false);
				msg.text.IsVisible = false;
				msg.text.Space = TEXT_SPACING;
				msg.dispEase = new rEasing();
				msg.dispEase.SetEaseType( EasingType.Linear );
				_message.Enqueue( msg );
				
				_textSprite.AddSprite( msg.text.TextSprite );
				// Every slot sprite shares the default font's shader and texture, so the package
				// draws with them.
				_textSprite.Shader = GameMain.I.DefaultFont.Font.Shader;
				_textSprite.Texture = GameMain.I.DefaultFont.Font.Texture;
			}
			
			_size = WINDOW_BIG_SIZE;
			
			// The window's bottom edge sits on LBPos.Y, so its top is LBPos.Y minus the height:
			// 530 - 124 = 406.
			_windowSprite = CreateWindowSprite( cutsprite, _size, LBPos.X, LBPos.Y - _size.Y, -49f );
			// The name plate sits 8 pixels above the window: 406 - 8 - 48 = 350, with its left
			// edge at x 198.
			_nameSprite = CreateNameWindowSprite( cutsprite, NAME_WINDOW_SIZE, 198, LBPos.Y - _size.Y - 8 - NAME_WINDOW_SIZE.Y, -49 );
			_nameFont = GameMain.I.DefaultFont.CreateFontText(false);
			
			rMatrix4 mtx = rMatrix4.Identity;
			mtx.M41 = 198;
			// The name text uses the same origin as the name plate so the two line up.
			mtx.M42 = LBPos.Y - _size.Y - 8 - NAME_WINDOW_SIZE.Y;
			mtx.M43 = -48;
			_nameFont.Matrix = mtx;
			
			_scrollEase = new rEasing();
			_scrollEase.SetEaseType( EasingType.Linear );
			
			_resetWindowFlag = false;
			
			// Kept so Update can rebuild the name plate at the new width when the name changes.
			_cutspriteBuf = cutsprite;
		}
		
		public void Dispose()
		{
			// Frees each slot's text and the sprites and name font built in Create; the null
			// checks let a second call pass over what is already gone.
			foreach( var elem in _message ) {
				elem.text.Dispose();
			}
			if( _windowSprite != null ) {
				_windowSprite.Dispose();
				_windowSprite = null;
			}
			if( _nameSprite != null ) {
				_nameSprite.Dispose();
				_nameSprite = null;
			}
			if( _nameFont != null ) {
				GameMain.I.DefaultFont.RemoveFontText( _nameFont );
				_nameFont = null;
			}
			_message.Clear();
			_scrollEase = null;
		}
		
		public bool Update( float dlt )
		{
			// A closed window does nothing, so queued messages wait until Open.
			if (!IsOpen) {
				return true;
			}
			
			if( _resetWindowFlag ) {
				// Resizes the name plate to fit the text plus one and a half text heights of
				// padding: a 100-pixel-wide name 20 pixels high gives a plate 130 wide.
				if( _nameSprite.IsVisible ) {
					CreateNameWindowSprite( _cutspriteBuf, _nameSprite, new rVector2(_nameFont.Bounds.width+_nameFont.Bounds.height*1.5f,48) );
					_nameSprite.IsVisible = true;
				}
				_resetWindowFlag = false;
			}
			
			// Fills empty slots from the queue in order and stacks each one under the slot before
			// it, with posy tracking the next free offset.
			if (0 < _msgQueue.Count) {
				float	posy = 0;
				
				foreach( var elem in _message ) {
					if( _msgQueue.Count <= 0 ) {
						break;
					}
					// A slot whose Text is null is free; occupied slots are skipped but still
					// advance posy.
					if( elem.text.Text == null ) {
						QueData	msg = _msgQueue.Dequeue();
						
						elem.text.Set( msg.msg, LBPos.X + WINDOW_SPAN.X, 0, 0, TEXT_COLOR, true );
						elem.text.IsVisible = true;
						elem.setType = msg.settype;
						elem.done = false;
						
						// Counts lines by finding newlines, so "a\nb\nc" gives line = 3; the count
						// feeds the stacking and scroll math.
						int	line = 1;
						int	pos = -1;
						if (!String.IsNullOrEmpty(elem.text.Text)) {
							while (0 < (pos = elem.text.Text.IndexOf('\n',pos+1))) {
								line++;
							}
						}
						elem.line = line;
						
						// With a positive speed the reveal runs from 0 to Length characters over
						// Length / speed seconds (100 characters at 50 per second take 2 seconds),
						// and the text starts fully transparent.
						if( 0 < msg.speed ) {
							elem.dispEase.Set( elem.text.Length / msg.speed, 0, elem.text.Length );
							var c = TEXT_COLOR;
							c.A = 0;
							elem.text.SetColor( 0, -1, c );
						}

						rMatrix4	mtx = elem.text.Matrix;
						mtx.M42 = posy;
						elem.text.Matrix = mtx;
					}
					// Each line takes the text height plus the vertical spacing, so the next slot
					// starts below this one's last line.
					if( elem.setType != SetType.PostPageWait ) {
						posy = elem.text.Matrix.M42 + elem.line*(elem.text.Bounds.Height+elem.text.Space.Y);
					}
					else {
						// After a page-wait message the next one begins a fresh page, so the
						// offset goes back to 0.
						posy = 0;	// ページが切り替わるので0からはじまる
					}
				}
			}
			
			Message	firstmsg = null;
			
			bool	isBusy = false;
			// Only the first slot not yet done is processed this frame; later slots wait their
			// turn.
			foreach( var elem in _message ) {
				if( !elem.done ) {
					firstmsg = elem;
					break;
				}
			}

			if( firstmsg != null ) {
				// 文字を表示してく
				if( !firstmsg.dispEase.IsEnd ) {
					if( !firstmsg.dispEase.IsExecuting ) {
						firstmsg.dispEase.Start();
					}
					// Casting the ease value to int gives whole characters; only the newly passed
					// range is recolored, e.g. going from 12.7 to 13.4 paints one character at
					// index 12.
					int	prevtxt = (int)firstmsg.dispEase.Current;
					firstmsg.dispEase.Add(dlt);
					int	nowtxt = (int)firstmsg.dispEase.Current;
					if( prevtxt < nowtxt ) {
						firstmsg.text.SetColor( prevtxt, nowtxt - prevtxt, TEXT_COLOR );
					}
				}
				
				isBusy = !firstmsg.dispEase.IsEnd;
				
				switch( firstmsg.setType ) {
				case SetType.Scroll:
					if( !_scrollEase.IsExecuting ) {
						// Bottom of this message relative to the text origin, used to test whether
						// it runs past the window height.
						float	y = firstmsg.text.Matrix.M42 + firstmsg.line*(firstmsg.text.Bounds.Height+firstmsg.text.Space.Y);	// 上プラスにしてる
						if( _size.Y < y ) {
							// ページ領域からの文章のはみ出し
							int		pagecnt = 1+(int)((y - _size.Y - 0.1f) / (firstmsg.text.Bounds.Height+firstmsg.text.Space.Y));
							// Each scrolled line takes a quarter second, and the target is
							// negative because the text moves up by whole lines.
							_scrollEase.Set( 0.25f*pagecnt, 0, -pagecnt*(firstmsg.text.Bounds.Height+firstmsg.text.Space.Y) );
							_scrollEase.Start();
							isBusy = true;
						}
					}
					else {
						// ページ送りイージング中
						_scrollEase.Add(dlt);
						rMatrix4	mtx = _textSprite.Matrix;
						mtx.M42 = LBPos.Y - _size.Y + WINDOW_SPAN.Y + (int)_scrollEase.Current;
						_textSprite.Matrix = mtx;
						
						if( _scrollEase.IsEnd ) {
							// Once the scroll ends, the offset is baked into each slot's own
							// matrix and the package matrix goes back to the base origin, so later
							// scrolls start from zero.
							float	dify = mtx.M42 - (LBPos.Y - _size.Y + WINDOW_SPAN.Y);
							// Iterates a copy because slots that leave the top are dequeued and
							// enqueued while looping; the front of the queue is taken to be the
							// topmost slot.
							Message[]	msgarray = _message.ToArray();
							foreach( Message elem in msgarray ) {
								if( elem.text.Text != null ) {
									rMatrix4	elemMatrix = elem.text.Matrix;
									elemMatrix.M42 += dify;
									elem.text.Matrix = elemMatrix;
									// A slot whose last line is now above the top edge is cleared
									// and moved to the back for reuse.
									if( elemMatrix.M42 + elem.line*(firstmsg.text.Bounds.Height+firstmsg.text.Space.Y) < 0 ) {
										// 上部へはみ出したので削除
										elem.text.Clear();
										_message.Dequeue();
										_message.Enqueue( elem );
									}
								}
							}
							
							mtx.M42 = LBPos.Y - _size.Y + WINDOW_SPAN.Y;
							_textSprite.Matrix = mtx;
						}
						else {
							isBusy = true;
						}
					}
					break;
				case SetType.KeyAndScroll:
					// A press first finishes the reveal; a later press turns the slot into a plain
					// Scroll slot so the next frame runs the overflow check.
					if (IsNext) {
						if( !firstmsg.dispEase.IsEnd ) {
							firstmsg.DisplayAllText();
						}
						else {
							firstmsg.setType = SetType.Scroll;
						}
						isBusy = true;	// スクロールさせるための処理が必要なのでそのまま
					}
					break;
				case SetType.PostKeyWait:
					// Holds the slot busy until a press; the first press shows all text with the
					// cursor sound, the next one releases it with the page sound.
					isBusy = true;
					if (IsNext) {
						if( !firstmsg.dispEase.IsEnd ) {
							firstmsg.DisplayAllText();
							GameMain.I.SoundManager.LoadAndPlay( Sound.Def.Cursor, false );
						}
						else {
							isBusy = false;
							GameMain.I.SoundManager.LoadAndPlay( Sound.Def.Page, false );
						}
					}
					break;
				case SetType.PostPageWait:
					isBusy = true;
					if (IsNext) {
						if( !firstmsg.dispEase.IsEnd ) {
							firstmsg.DisplayAllText();
							GameMain.I.SoundManager.LoadAndPlay( Sound.Def.Cursor, false );
						}
						else {
							// cnt is the index of this slot in the queue, so cnt + 1 slots from
							// the front, up to and including this one, are cleared and moved to
							// the back; a slot at index 2 frees three slots.
							int	cnt = 0;
							foreach( var elem in _message ) {
								if( elem == firstmsg ) {
									break;
								}
								++cnt;
							}
							for (int i=0;i<=cnt;++i) {
								var f = _message.Peek();
								f.text.Clear();
								_message.Dequeue();
								_message.Enqueue(f);
							}
							isBusy = false;
							GameMain.I.SoundManager.LoadAndPlay( Sound.Def.Page, false );
						}
					}
					break;
				default:
					break;
				}
				// A slot is done only when its reveal, its scroll and any wait for a press have
				// all ended.
				if( !isBusy ) {
					firstmsg.done = true;
				}
			}
			
			// Busy whenever some slot is not done; IsBusyWithoutScroll ignores a slot that is only
			// scrolling.
			IsBusy = (firstmsg != null);
			IsBusyWithoutScroll = (firstmsg != null) && (firstmsg.setType != SetType.Scroll);
			
			// Auto close runs only after every slot is done and a positive time has been set with
			// AutoClose.
			if (firstmsg == null && 0 < _autoCloseTime) {
				_autoCloseTime -= dlt;
				if (_autoCloseTime <= 0f) {
					Clear();
					Close();
				}
			}
			
			return true;
		}

		
		public void Render()
		{
			if (!IsOpen) {
				return;
			}
			rGraphics.I.Camera = GameMain.I.UICamera;
			
			int inset = 7;
			rGraphics.I.PushRenderState();
			// Clips to the window rectangle shrunk by 7 pixels on each side: x 185, y 413, 588
			// wide, 110 high for the default position and size.
			rGraphics.I.SetScissor( rGraphics.I.Camera, (int)LBPos.X+inset, (int)(LBPos.Y - _size.Y+inset), (int)_size.X-inset*2, (int)_size.Y-inset*2 );
			rGraphics.I.AlphaBlend = true;
			
			// The frame and name plate are drawn before ScissorTest is turned on, so only the
			// message text is clipped.
			_nameSprite.Render();
			_windowSprite.Render();
			_nameFont.Render();
			rGraphics.I.ScissorTest = true;
			// Applies the text origin and the current scroll offset to every slot while it is
			// drawn.
			rGraphics.I.PushMatrix( ref _textSprite.Matrix );
			foreach( var elem in _message ) {
				if( elem.text != null ) {
					elem.text.Render();
				}
			}
			rGraphics.I.PopMatrix();
			
			rGraphics.I.PopRenderState();
		}
		
		public bool Open( bool big )
		{
			rVector2	size;
			if( big ) {
				size = WINDOW_BIG_SIZE;
			}
			else {
				size = WINDOW_SIZE;
			}
			// Reopening at the same size does nothing, so the current text origin and scroll
			// position stay as they are.
			if( IsOpen && _size == size ) {
				return true;
			}
			
			if( _size != size ) {
				_size = size;
			}
			rMatrix4	mtx = _textSprite.Matrix;
			// Places the text origin inside the top edge of the window by WINDOW_SPAN.Y: 530 - 124
			// + 8 = 414.
			mtx.M42 = LBPos.Y - size.Y + WINDOW_SPAN.Y;
			_textSprite.Matrix = mtx;
			
			_windowSprite.IsVisible = true;
			
			IsOpen = true;
			return true;
		}
		
		public bool Close()
		{
			// Hides the window but keeps queued messages and slot text; Clear must be called to
			// drop the text.
			IsOpen = false;
			IsBusy = IsBusyWithoutScroll = false;
			_windowSprite.IsVisible = false;
			_nameSprite.IsVisible = false;
			_nameFont.IsVisible = false;
			return true;
		}
		
		public void AutoClose(float time) {
			_autoCloseTime = time;
		}
		
		public bool AddMessage( string msg, SetType settype )
		{
			// Uses a reveal speed of 50 characters per second.
			_msgQueue.Enqueue( new QueData( msg, 50, settype ) );
			if( IsOpen ) {
				// Setting the busy flags here lets a caller polling IsBusy see the new message
				// before the next Update runs.
				IsBusyWithoutScroll = IsBusy = true;
			}
			return true;
		}
		
		public bool AddMessage( string msg, float speed, SetType settype )
		{
			// A key-wait message first clears every slot that is still in Scroll mode.
			if (settype == SetType.PostKeyWait || settype == SetType.PostKeyWait) {
				foreach( var elem in _message ) {
					if( elem.setType == SetType.Scroll ) {
						elem.Clear();
					}
				}
			}

			_msgQueue.Enqueue( new QueData( msg, speed, settype ) );
			if( IsOpen ) {
				IsBusyWithoutScroll = IsBusy = true;
			}
			return true;
		}
		
		public bool AddMessageNowait( string msg, SetType settype, params object[] args )
		{
			// Formats the text with String.Format and passes a speed of -1, so it appears without
			// the reveal effect.
			return AddMessage( String.Format(msg,args), -1, settype );
		}
		
		public bool AddMessageNowait( TextC msg, SetType settype, params object[] args )
		{
			// Gets the text from the text manager by key and arguments, then adds it with no
			// reveal effect.
			string str = GameMain.I.TextManager.GetText(msg,args);
			return AddMessage( str, -1, settype );
		}
		
		public bool Clear()
		{
			// Stops reveals and clears slot text only; the pending queue and the done flags stay
			// as they are.
			foreach( var elem in _message ) {
				elem.Clear();
			}
			return true;
		}
		
		protected bool Next()
		{
			return true;
		}

		private rSprite CreateWindowSprite( CutSprite cutsprite, rVector2 size, float posX, float posY, float posZ )
		{
			rSprite	sprite = new rSprite(true);
			// Three rows of eight vertices, one top and one bottom vertex at each of four column
			// edges, give 24 vertices.
			int		vertexnum = 3*4*2;
			sprite.Verticies.Create( vertexnum );
			sprite.Matrix.Translate( posX, posY, posZ );
			CreateWindowSprite( cutsprite, sprite, size );
			return sprite;
		}
		
		private void CreateWindowSprite( CutSprite cutsprite, rSprite sprite, rVector2 size )
		{
			const int	TBLH = 4;
			const int	TBLW = 2;
			const int	TBLUNIT = TBLH*TBLW;
			const int	VERTEXSTRIDE = TBLUNIT;
			
			// Reads nine cut entries in a row from WindowUL; w0, w1 and w2 are the 1st to 3rd, w3
			// the 4th and w4 the 7th, and the others are fetched and skipped.
			int		cutspnum = (int)CommonUICut.WindowUL;
			iCutSpriteData	w0 = cutsprite.GetData( cutspnum++ );
			iCutSpriteData	w1 = cutsprite.GetData( cutspnum++ );
			iCutSpriteData	w2 = cutsprite.GetData( cutspnum++ );
			iCutSpriteData	w3 = cutsprite.GetData( cutspnum++ );
			cutsprite.GetData( cutspnum++ );
			cutsprite.GetData( cutspnum++ );
			iCutSpriteData	w4 = cutsprite.GetData( cutspnum++ );
			cutsprite.GetData( cutspnum++ );
			cutsprite.GetData( cutspnum++ );
			
			bool	isWindow = true;
			// When the height cannot fit both the top and bottom pieces, the middle row is left
			// out of the index list.
			if( size.y < w0.Height + w4.Height ) {
				isWindow = false;
			}
			
			rVerticesP3TC	verticies = sprite.VerticiesColor;
			// Texture coordinates are cut pixel positions divided by the sheet size, so Left 32 on
			// a 256-pixel-wide sheet maps to 0.125.
			float	immw = cutsprite.Width;
			float	immh = cutsprite.Height;
			int		index = 0;
			{
				float	x = 0, y = 0;
				// h is where the stretched middle row ends and the bottom row begins.
				float	h = size.Y - w4.Height;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w0.Left/immw;		verticies.Tex[index].y = w0.Top/immh;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w0.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;	verticies.Tex[index].y = w0.Bottom/immh;	++index;
				x += w0.Width;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w0.Right/immw;		verticies.Tex[index].y = verticies.Tex[0].y;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w0.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;		verticies.Tex[index].y = verticies.Tex[1].y;	++index;
				// The edge columns keep their cut widths while the centre column stretches to fill
				// the rest of the width; each row reuses the u values from w0, w1 and w2.
				x = size.X - w2.Width;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w1.Right/immw;		verticies.Tex[index].y = verticies.Tex[0].y;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w1.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;	verticies.Tex[index].y = verticies.Tex[1].y;	++index;
				x = size.X;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w2.Right/immw;		verticies.Tex[index].y = verticies.Tex[0].y;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w2.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;	verticies.Tex[index].y = verticies.Tex[1].y;	++index;

				index = 0;
				x = 0; y += w0.Height;
				// The middle row runs from the bottom of the top piece to h and takes its v range
				// from w3.
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = y;					verticies.Tex[VERTEXSTRIDE*1+index].x = w0.Left/immw;	verticies.Tex[VERTEXSTRIDE*1+index].y = w3.Top/immh;	++index;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = h;					verticies.Tex[VERTEXSTRIDE*1+index].x = verticies.Tex[VERTEXSTRIDE*1+index-1].x;	verticies.Tex[VERTEXSTRIDE*1+index].y = w3.Bottom/immh;	++index;
				x += w0.Width;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = y;					verticies.Tex[VERTEXSTRIDE*1+index].x = w0.Right/immw;	verticies.Tex[VERTEXSTRIDE*1+index].y = verticies.Tex[VERTEXSTRIDE*1+0].y;	++index;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = h;					verticies.Tex[VERTEXSTRIDE*1+index].x = verticies.Tex[VERTEXSTRIDE*1+index-1].x;		verticies.Tex[VERTEXSTRIDE*1+index].y = verticies.Tex[VERTEXSTRIDE*1+1].y;	++index;
				x = size.X - w2.Width;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = y;					verticies.Tex[VERTEXSTRIDE*1+index].x = w1.Right/immw;	verticies.Tex[VERTEXSTRIDE*1+index].y = verticies.Tex[VERTEXSTRIDE*1+0].y;	++index;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = h;					verticies.Tex[VERTEXSTRIDE*1+index].x = verticies.Tex[VERTEXSTRIDE*1+index-1].x;	verticies.Tex[VERTEXSTRIDE*1+index].y = verticies.Tex[VERTEXSTRIDE*1+1].y;	++index;
				x = size.X;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = y;					verticies.Tex[VERTEXSTRIDE*1+index].x = w2.Right/immw;	verticies.Tex[VERTEXSTRIDE*1+index].y = verticies.Tex[VERTEXSTRIDE*1+0].y;	++index;
				verticies.Pos[VERTEXSTRIDE*1+index].x = x;				verticies.Pos[VERTEXSTRIDE*1+index].y = h;					verticies.Tex[VERTEXSTRIDE*1+index].x = verticies.Tex[VERTEXSTRIDE*1+index-1].x;	verticies.Tex[VERTEXSTRIDE*1+index].y = verticies.Tex[VERTEXSTRIDE*1+1].y;	++index;

				index = 0;
				x = 0; y = size.Y - w4.Height;
				// The bottom row spans the last w4.Height pixels up to size.Y and takes its v
				// range from w4.
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = y;					verticies.Tex[VERTEXSTRIDE*2+index].x = w0.Left/immw;	verticies.Tex[VERTEXSTRIDE*2+index].y = w4.Top/immh;	++index;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = size.Y;				verticies.Tex[VERTEXSTRIDE*2+index].x = verticies.Tex[VERTEXSTRIDE*2+index-1].x;	verticies.Tex[VERTEXSTRIDE*2+index].y = w4.Bottom/immh;	++index;
				x += w0.Width;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = y;					verticies.Tex[VERTEXSTRIDE*2+index].x = w0.Right/immw;verticies.Tex[VERTEXSTRIDE*2+index].y = verticies.Tex[VERTEXSTRIDE*2+0].y;	++index;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = size.Y;				verticies.Tex[VERTEXSTRIDE*2+index].x = verticies.Tex[VERTEXSTRIDE*2+index-1].x;	verticies.Tex[VERTEXSTRIDE*2+index].y = verticies.Tex[VERTEXSTRIDE*2+1].y;	++index;
				x = size.X - w2.Width;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = y;					verticies.Tex[VERTEXSTRIDE*2+index].x = w1.Right/immw;	verticies.Tex[VERTEXSTRIDE*2+index].y = verticies.Tex[VERTEXSTRIDE*2+0].y;	++index;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = size.Y;				verticies.Tex[VERTEXSTRIDE*2+index].x = verticies.Tex[VERTEXSTRIDE*2+index-1].x;	verticies.Tex[VERTEXSTRIDE*2+index].y = verticies.Tex[VERTEXSTRIDE*2+1].y;	++index;
				x = size.X;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = y;					verticies.Tex[VERTEXSTRIDE*2+index].x = w2.Right/immw;	verticies.Tex[VERTEXSTRIDE*2+index].y = verticies.Tex[VERTEXSTRIDE*2+0].y;	++index;
				verticies.Pos[VERTEXSTRIDE*2+index].x = x;				verticies.Pos[VERTEXSTRIDE*2+index].y = size.Y;				verticies.Tex[VERTEXSTRIDE*2+index].x = verticies.Tex[VERTEXSTRIDE*2+index-1].x;	verticies.Tex[VERTEXSTRIDE*2+index].y = verticies.Tex[VERTEXSTRIDE*2+1].y;
			}
			// White vertex color leaves the texture colors unchanged.
			for( index = 0; index < verticies.Color.Length; ++index )
			{
				verticies.Color[index] = rColors.White;
			}
			
			if( isWindow ) {
				// Each row is three quads made of two triangles each, using the row's eight
				// vertices with the two vertices of each column edge in top-then-bottom order.
				sprite.Indices = new ushort[] {
					// 上
					TBLUNIT*0+0,TBLUNIT*0+2,TBLUNIT*0+1,
					TBLUNIT*0+1,TBLUNIT*0+2,TBLUNIT*0+3,
					TBLUNIT*0+2,TBLUNIT*0+4,TBLUNIT*0+3,
					TBLUNIT*0+3,TBLUNIT*0+4,TBLUNIT*0+5,
					TBLUNIT*0+4,TBLUNIT*0+6,TBLUNIT*0+5,
					TBLUNIT*0+5,TBLUNIT*0+6,TBLUNIT*0+7,

					// 中段
					TBLUNIT*1+0,TBLUNIT*1+2,TBLUNIT*1+1,
					TBLUNIT*1+1,TBLUNIT*1+2,TBLUNIT*1+3,
					TBLUNIT*1+2,TBLUNIT*1+4,TBLUNIT*1+3,
					TBLUNIT*1+3,TBLUNIT*1+4,TBLUNIT*1+5,
					TBLUNIT*1+4,TBLUNIT*1+6,TBLUNIT*1+5,
					TBLUNIT*1+5,TBLUNIT*1+6,TBLUNIT*1+7,
					
					// 下
					TBLUNIT*2+0,TBLUNIT*2+2,TBLUNIT*2+1,
					TBLUNIT*2+1,TBLUNIT*2+2,TBLUNIT*2+3,
					TBLUNIT*2+2,TBLUNIT*2+4,TBLUNIT*2+3,
					TBLUNIT*2+3,TBLUNIT*2+4,TBLUNIT*2+5,
					TBLUNIT*2+4,TBLUNIT*2+6,TBLUNIT*2+5,
					TBLUNIT*2+5,TBLUNIT*2+6,TBLUNIT*2+7
				};
			}
			else {
				sprite.Indices = new ushort[] {
					// 上
					TBLUNIT*0+0,TBLUNIT*0+2,TBLUNIT*0+1,
					TBLUNIT*0+1,TBLUNIT*0+2,TBLUNIT*0+3,
					TBLUNIT*0+2,TBLUNIT*0+4,TBLUNIT*0+3,
					TBLUNIT*0+3,TBLUNIT*0+4,TBLUNIT*0+5,
					TBLUNIT*0+4,TBLUNIT*0+6,TBLUNIT*0+5,
					TBLUNIT*0+5,TBLUNIT*0+6,TBLUNIT*0+7,
					
					// 下
					TBLUNIT*2+0,TBLUNIT*2+2,TBLUNIT*2+1,
					TBLUNIT*2+1,TBLUNIT*2+2,TBLUNIT*2+3,
					TBLUNIT*2+2,TBLUNIT*2+4,TBLUNIT*2+3,
					TBLUNIT*2+3,TBLUNIT*2+4,TBLUNIT*2+5,
					TBLUNIT*2+4,TBLUNIT*2+6,TBLUNIT*2+5,
					TBLUNIT*2+5,TBLUNIT*2+6,TBLUNIT*2+7
				};
			}
			
			for( index = VERTEXSTRIDE*2+4; index < VERTEXSTRIDE*2+7; ++index )
			{
				verticies.Pos[index].z = 0.5f;
			}
			
			sprite.Shader = rGraphics.I.SpriteShader;
			sprite.SetTexture( cutsprite.Sprite.Texture );
			// Left hidden; Open turns the window on.
			sprite.IsVisible = false;
		}
		
		private rSprite CreateNameWindowSprite( CutSprite cutsprite, rVector2 size, float posX, float posY, float posZ )
		{
			rSprite		sprite = new rSprite(true);
			// A single row of three pieces needs 8 vertices.
			int			vertexnum = 2*4;
			sprite.Verticies.Create( vertexnum );
			sprite.Matrix.Translate( posX, posY, posZ );
			CreateNameWindowSprite( cutsprite, sprite, size );
			return sprite;
		}
		
		/// <summary>
		/// Rewrites the vertices of an existing sprite in place, which is how Update resizes the
		/// name plate; height comes from the cut pieces, and only size.X is used.
		/// </summary>
		private void CreateNameWindowSprite( CutSprite cutsprite, rSprite sprite, rVector2 size )
		{
			int		cutspnum = (int)CommonUICut.NameWindowL;
			iCutSpriteData	w0 = cutsprite.GetData( cutspnum++ );
			iCutSpriteData	w1 = cutsprite.GetData( cutspnum++ );
			iCutSpriteData	w2 = cutsprite.GetData( cutspnum++ );

			rVerticesP3TC	verticies = sprite.VerticiesColor;
			float	immw = cutsprite.Width;
			float	immh = cutsprite.Height;
			int		index = 0;
			{
				float	x = 0, y = 0;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w0.Left/immw;		verticies.Tex[index].y = w0.Top/immh;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w0.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;		verticies.Tex[index].y = w0.Bottom/immh;	++index;
				x += w0.Width;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w0.Right/immw;		verticies.Tex[index].y = verticies.Tex[0].y;		++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w0.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;		verticies.Tex[index].y = verticies.Tex[1].y;	++index;
				// Only the centre piece stretches, so the plate width follows size.X while both
				// end caps keep their cut widths.
				x = size.X - w2.Width;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w1.Right/immw;		verticies.Tex[index].y = verticies.Tex[0].y;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w1.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;		verticies.Tex[index].y = verticies.Tex[1].y;	++index;
				x = size.X;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y;				verticies.Tex[index].x = w2.Right/immw;		verticies.Tex[index].y = verticies.Tex[0].y;	++index;
				verticies.Pos[index].x = x;				verticies.Pos[index].y = y + w2.Height;	verticies.Tex[index].x = verticies.Tex[index-1].x;		verticies.Tex[index].y = verticies.Tex[1].y;	++index;
			}
			for( index = 0; index < verticies.Color.Length; ++index )
			{
				verticies.Color[index] = rColors.White;
			}
			
			// Three quads of two triangles each, with the same vertex order as a row of the main
			// window.
			sprite.Indices = new ushort[] {
				0,2,1,
				1,2,3,
				2,4,3,
				3,4,5,
				4,6,5,
				5,6,7
			};
			
			sprite.Shader = rGraphics.I.SpriteShader;
			sprite.SetTexture( cutsprite.Sprite.Texture );
			sprite.IsVisible = false;
		}
		
		private bool IsNext {
			get {
				// Input that advances a wait: the decide button on the frame it goes down, or a
				// touch in progress.
				return GameMain.I.VirtualPad.Trig.Check(VButton.Decide) || GameMain.I.Touch.IsTouchNow;
			}
		}
	}
}
