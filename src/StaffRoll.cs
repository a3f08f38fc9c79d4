/*
 * Shows the staff roll: the constructor fades in and requests the staff roll text, Create loads
 * five images and the text and works out the timing, and each Update call scrolls the text up by
 * one unit and cross-fades the main image twice. When the last line has scrolled past the top,
 * Update starts a fade-out and, once it ends, calls Dispose, which releases everything and sets
 * ProcEnd. Render draws a black backdrop and the three sprites; setting IsVisible adds or removes
 * the object on the root layer.
 */
using System;
using System.Threading;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	public class StaffRoll : rIRenderer, System.IDisposable, rIActor
	{
		/// <summary>
		/// False after Create; set true by Dispose, which Update calls when the closing fade is
		/// over.
		/// </summary>
		public bool ProcEnd{ get; protected set; }
		
		// 描画OnOff
		private bool _isVisible = false;
		public bool IsVisible
		{
			get{ return _isVisible; }
			set
			{
				// Setting the same value again returns early, so the object is never registered on
				// the layer twice.
				if( _isVisible==value )
				{
					return;
				}
				_isVisible = value;
				if( value )
				{
					GameMain.I.RootLayer.Regist( this, 4, "Staffroll" );
				}
				else
				{
					GameMain.I.RootLayer.Remove( this );
				}
			}
		}
		
		private const int START_Y_POS = 550;
		private const int WORD_Y_LEN = 33;

		private rResourceTag _resTag = new rResourceTag( "Staffroll" );
		private rSprite _MainImage = new rSprite( true );
		private rSprite _UpImage = new rSprite( true );
		private rSprite _DownImage = new rSprite( true );
		private rFontText _font;
		/// <summary>
		/// Number of Update calls since Create; it is both the scroll offset of the text and the
		/// clock for the image fades.
		/// </summary>
		private int _staffrollCount;
		private int _lineNum;
		/// <summary>
		/// Update count of the first image swap; the second swap happens at twice this value.
		/// </summary>
		private int _ChengeCount;
		private string _staffrollText;
		private bool _FadeFlag;
		private rTexture[] _ChangeTexture;

		public StaffRoll()
		{
			GameMain.I.DefaultFade.FadeIn(1.0f);
			GameMain.I.TextManager.Load( TextResourceID.Staffroll );
		}
		~StaffRoll()
		{
			Dispose();
		}
		public void Dispose()
		{
			if(_font!=null)
			{
				_font.Dispose();
				_font = null;
			}
            if (_MainImage != null)
            {
                _MainImage.Dispose();
                _MainImage = null;
            }
			if(_UpImage!=null)
			{
				_UpImage.Dispose();
				_UpImage = null;
			}
			if(_DownImage!=null)
			{
				_DownImage.Dispose();
				_DownImage = null;
			}
			if(_staffrollText!=null)
			{
				_staffrollText = null;
			}
			if(_ChangeTexture!=null)
			{
				for(var i=0;i<2;i++)
				{
					_ChangeTexture[i].Dispose();
					_ChangeTexture[i] = null;
				}
				_ChangeTexture = null;
			}
            GameMain.I.TextManager.Unload( TextResourceID.Staffroll );
            ProcEnd = true;
		}

		public bool Create()
		{
			var resBind = _resTag.Get<rBindFile>( "Staffroll.res");
			// Both waits block the calling thread: the bundle is read fully, then the loop sleeps
			// until the staff roll text has loaded, since GetText below needs it.
			resBind.ReadAllWait();

			while (GameMain.I.TextManager.IsLoading( TextResourceID.Staffroll ))
			{
				Thread.Sleep(10);
			}

			_ChangeTexture = new rTexture[2];
			// Bundle entries are used by index: 0 is the first main image, 1 and 2 are swapped in
			// later, 3 is the top overlay and 4 the bottom overlay.
			var tex = new rTexture( resBind.GetFile( 0 ).bytes, false );
			_MainImage.SetRectVertex(rAnchor.At.BaseCenter, false);
			_MainImage.SetTexture(tex, true);
			_MainImage.Shader = rGraphics.I.SpriteColorShader;
            _MainImage.Matrix.M41 = 0;
			_MainImage.Matrix.M42 = 0;
			_MainImage.Matrix.M43 = -81;

			_ChangeTexture[0] = new rTexture( resBind.GetFile( 1 ).bytes, false );
			_ChangeTexture[1] = new rTexture( resBind.GetFile( 2 ).bytes, false );

			tex = new rTexture( resBind.GetFile( 3 ).bytes, false );
			_UpImage.SetRectVertex(rAnchor.At.BaseCenter, false);
			_UpImage.SetTexture(tex, true);
			_UpImage.Shader = rGraphics.I.SpriteShader;
			_UpImage.Matrix.M41 = 0;
			_UpImage.Matrix.M42 = 0;
			_UpImage.Matrix.M43 = -80.5f;
			
			tex = new rTexture( resBind.GetFile( 4 ).bytes, false );
			_DownImage.SetRectVertex(rAnchor.At.BaseCenter, false);
			_DownImage.SetTexture(tex, true);
			_DownImage.Shader = rGraphics.I.SpriteShader;
			_DownImage.Matrix.M41 = 0;
			// Y is 544 minus the texture height, so a 100-pixel-high texture is placed at 444.
			_DownImage.Matrix.M42 = 544-tex.height;
			_DownImage.Matrix.M43 = -80.5f;
			
			// The tag can be freed once the textures have been built from the file bytes.
			_resTag.Free();

			_font = GameMain.I.DefaultFont.CreateFontText(true);
			_staffrollText = GameMain.I.TextManager.GetText(TextSR.StaffrollText);
			_lineNum = 0;
			// Lines are counted by '\n' before the markers are replaced; a final line without a
			// newline is not counted.
			foreach(var c in _staffrollText)
			{
				if(c=='\n')
				{
					_lineNum++;
				}
			}
			_staffrollText = _staffrollText.Replace("@"," ");
			_staffrollText = _staffrollText.Replace("!"," ");

			// With 60 newlines this gives (550 + 60*33) / 3 = 2530 / 3 = 843 in integer division,
			// so the swaps fall at 843 and 1686, about a third and two thirds of the 2530-unit
			// scroll.
			_ChengeCount = (START_Y_POS+_lineNum*WORD_Y_LEN)/3;
			ProcEnd = false;
			_FadeFlag = false;
			_staffrollCount = 0;
			return true;
		}
		
		public bool Open()
		{
			return true;
		}
		public bool Close()
		{
			return true;
		}

		public void Update( float delta )
		{
			if(_staffrollText==null)
			{
				return;
			}
			_staffrollCount++;
			// Y is 550 minus the count, so the text moves one unit per Update call whatever the
			// delta.
			_font.Set(_staffrollText,520.0f,START_Y_POS-_staffrollCount,-80.1f,rColors.White,true);
			// During the 100 calls before the swap the alpha falls from 1.0 to 0.01; with a swap
			// count of 843, call 793 gives (843-793)/100 = 0.5.
			if(_staffrollCount >= _ChengeCount-100 && _staffrollCount < _ChengeCount)
			{
				float color = (_ChengeCount-_staffrollCount)/100.0f;
				_MainImage.SetColor(new rVector4(1,1,1,color));
			}
			// At the swap count the image is made fully transparent and its texture replaced, then
			// the next 100 calls raise the alpha back from 0.01 to 1.0.
			if(_staffrollCount==_ChengeCount)
			{
				_MainImage.SetColor(new rVector4(1,1,1,0));
				_MainImage.SetTexture(_ChangeTexture[0],true);
			}
			if(_staffrollCount > _ChengeCount && _staffrollCount <= _ChengeCount+100)
			{
				float color = (_staffrollCount-_ChengeCount)/100.0f;
				_MainImage.SetColor(new rVector4(1,1,1,color));
			}
			// Same fade out, swap and fade in, centred on twice the swap count and using the
			// second texture.
			if(_staffrollCount >= _ChengeCount*2-100 && _staffrollCount < _ChengeCount*2)
			{
				float color = (_ChengeCount*2-_staffrollCount)/100.0f;
				_MainImage.SetColor(new rVector4(1,1,1,color));
			}
			if(_staffrollCount==_ChengeCount*2)
			{
				_MainImage.SetColor(new rVector4(1,1,1,0));
				_MainImage.SetTexture(_ChangeTexture[1],true);
			}
			if(_staffrollCount > _ChengeCount*2 && _staffrollCount <= _ChengeCount*2+100)
			{
				float color = (_staffrollCount-_ChengeCount*2)/100.0f;
				_MainImage.SetColor(new rVector4(1,1,1,color));
			}
			// With 60 newlines this becomes true at count 2531; the flag makes the fade-out start
			// only once.
			if(_FadeFlag==false && START_Y_POS+_lineNum*WORD_Y_LEN - _staffrollCount < 0)
			{			
				GameMain.I.DefaultFade.FadeOut(1.0f);
				_FadeFlag = true;
			}
			if(_FadeFlag==true && GameMain.I.DefaultFade.IsBusy==false)
			{
				// Dispose clears the text, so any later Update returns at its first check.
				Dispose();
			}
		}
		public void Render()
		{
            // After Dispose the sprites are null, so nothing is drawn.
            if (_DownImage == null)
            {
                return;
            }
			// Depth values stack the layers: -82 backdrop, -81 main image, -80.5 overlays and
			// -80.1 text.
			rGraphicsUtil2D.FillRect(0, 0, -82.0f, rGraphics.I.width, rGraphics.I.height, rColors.Black);
			// Alpha blending is on only while the sprites draw, so the fading alpha of the main
			// image shows.
			rGraphics.I.AlphaBlend = true;
			_MainImage.Render();
			_UpImage.Render();
			_DownImage.Render();
			rGraphics.I.AlphaBlend = false;
		}
	}
}
