/*
 * Cuts one texture into numbered rectangles described by a binary table and builds a sprite for
 * each requested cut. The table is a 4-byte lead, an Int32 count at offset 4, then one record per
 * cut. Plain records hold a rectangle; design records add a position. Either Initialize method
 * must run before GetSprite, GetData or Render, because the texture and cut list are set there.
 * Sprites registered through GetSprite are drawn together by Render under the class's alpha-blend
 * setting.
 */
using System;
using Alvanix.rLib;

namespace JaldaVel
{
	public class CutSprite : rIRenderer, IDisposable
	{
		/// <summary>
		/// Root package that collects registered sprites; its Texture also supplies Width and
		/// Height.
		/// </summary>
		private rSpritePackage _rootSprite = new rSpritePackage( true );
		private rTexture _image;
		/// <summary>
		/// カットスプライトデータ
		/// </summary>
		private iCutSpriteData[] _cutDataList;
		/// <summary>
		/// 描画スプライト
		/// </summary>
		/// <value>The sprite.</value>
		public rSpritePackage Sprite { get { return _rootSprite; } }
		/// <summary>
		/// 幅
		/// </summary>
		public float Width { get { return _rootSprite.Texture.width; } }
		/// <summary>
		/// 高さ
		/// </summary>
		public float Height { get { return _rootSprite.Texture.height; } }
		/// <summary>
		/// アルファブレンドフラグ
		/// </summary>
		public bool AlphaBlend { get; set; }
		// 画像の管理をCutSpriteが行うか
		bool _isImageOwner;
		/// <summary>
		/// コンストラクタです. 
		/// </summary>
		public CutSprite( string name ) : base()
		{
		}
		public void Initialize( rTexture image , rDataBuffer data , bool isImageOwner )
		{
			this._image = image;

			rBytesConverter converter = new rBytesConverter( data );
			// The count sits after the first 4 bytes. The length test picks the format: with 3
			// cuts, plain 8-byte records fill exactly 3*8+8 = 32 bytes, while 12-byte design
			// records make the buffer longer, so the design parser is chosen.
			converter.Seek( 4 );
			// カットデータの個数の取得
			int cutDataNum = converter.ToInt32();
			// ファイルサイズから分割用のデータか判定
			if( ( cutDataNum * 8 + 8 ) < data.Length ) {
				// デザイン用のサイズ分割データ
				this._cutDataList = CutSpriteDesignData.CreateDB( data );
			} else {
				// 分割用のデータ
				this._cutDataList = CutSpriteData.CreateDB( data );
			}

			// Read by Dispose to decide whether the texture is released with this object.
			this._isImageOwner = isImageOwner;
			this._rootSprite.Texture = image;
			this._rootSprite.Shader = rGraphics.I.SpriteColorShader;
		}
		public void InitializeWithDesign( rTexture image , rDataBuffer data , bool isImageOwner )
		{
			// Unlike Initialize, the buffer is always parsed as design records, with no length
			// check.
			this._image = image;
			this._cutDataList = CutSpriteDesignData.CreateDB( data );

			this._isImageOwner = isImageOwner;
			this._rootSprite.Texture = image;
			this._rootSprite.Shader = rGraphics.I.SpriteColorShader;
		}
		public void Dispose()
		{
			// A shared texture is left alive; the cut list is dropped and the root package is
			// disposed in every case.
			if( this._isImageOwner && this._image != null ) {
				this._image.Dispose();
			}

			this._image = null;

			this._cutDataList = null;
			this._rootSprite.Dispose();
		}
		/// <summary>
		/// No.を指定して帯域のスプライトを取得です
		/// </summary>
		public rSprite GetSprite( int no , rAnchor.At at , bool regist )
		{
			return this.GetSprite( no , at , 0f , regist );
		}
		/// <summary>
		/// No.を指定して帯域のスプライトを取得です
		/// </summary>
		public rSprite GetSprite( int no , rAnchor.At at , float z , bool regist )
		{
			// An index at or past the count yields null instead of a sprite.
			if( this._cutDataList.Length <= no ) {
				return null;
			}
			iCutSpriteData data = this._cutDataList[ no ];
			rSprite sprite = new rSprite( true );
			sprite.Shader = this._rootSprite.Shader;
			// The quad takes the cut's size and is anchored by `at`; the next call maps the cut's
			// Left/Top/Width/Height region of the texture onto it.
			sprite.SetRectVertex( ( float )data.Width , ( float )data.Height , at , true );
			// textureの設定
			sprite.SetTexture( this._image , data.Left , data.Width , data.Top , data.Height , false );
			// 位置の設定
			if( data is CutSpriteDesignData ) {
				CutSpriteDesignData d = data as CutSpriteDesignData;
				// Design cuts are moved to their stored position and plain cuts stay at the
				// origin; z is applied in both cases.
				sprite.Matrix.Translate( d.Position.x , d.Position.y , z );
			} else {
				sprite.Matrix.Translate( 0f , 0f , z );
			}
			// 描画スプライトに登録
			if( regist ) {
				// Only registered sprites are drawn by Render; otherwise the caller holds the
				// sprite alone.
				this._rootSprite.AddSprite( sprite );
			}
			return sprite;
		}
		public void DeleteSprite( rSprite sprite )
		{
			if( sprite == null ) {
				return;
			}
			// Taken out of the root package before disposal so Render no longer reaches it.
			this._rootSprite.RemoveSprite( sprite );
			sprite.Dispose();
		}
		/// <summary>
		/// カットスプライトのデータを取得します.
		/// </summary>
		public iCutSpriteData GetData( int no )
		{
			if( this._cutDataList.Length <= no ) {
				// Past the end, a fresh all-zero record is returned instead of null.
				return new CutSpriteData();
			}
			return this._cutDataList[ no ];
		}
		public void Render()
		{
			// The global blend state is saved and restored so later drawing keeps its own setting.
			bool alphaBlend = rGraphics.I.AlphaBlend;
			rGraphics.I.AlphaBlend = this.AlphaBlend;
			this._rootSprite.Render();
			rGraphics.I.AlphaBlend = alphaBlend;
		}
	}

	/// <summary>
	/// Plain cut record of four Int16 values, 8 bytes in all.
	/// </summary>
	public class CutSpriteData : iCutSpriteData
	{
		public const int DATA_SIZE = 8;
		public short Left { get; set; }
		public short Top { get; set; }
		/// <summary>
		/// Computed as int, e.g. Left 10 plus Width 32 gives 42.
		/// </summary>
		public int Right { get { return this.Left + this.Width; } }
		public int Bottom { get { return this.Top + this.Height; } }
		public short Width { get; set; }
		public short Height { get; set; }
		public rRect Rect { get { return new rRect( this.Left , this.Top , this.Width , this.Height ); } }
		public static CutSpriteData[] CreateDB( rDataBuffer data )
		{
			rBytesConverter converter = new rBytesConverter( data );
			converter.Seek( 4 );
			int cutNum = converter.ToInt32();
			CutSpriteData[] list = new CutSpriteData[ cutNum ];
			for( int n = 0 ; n < cutNum ; n++ ) {
				list[ n ] = new CutSpriteData();
			}
			// Records are read in file order: Left, Top, Width, Height.
			for( int n = 0 ; n < cutNum ; n++ ) {
				list[ n ].Left = converter.ToInt16();
				list[ n ].Top = converter.ToInt16();
				list[ n ].Width = converter.ToInt16();
				list[ n ].Height = converter.ToInt16();
			}
			return list;
		}
	}
	/// <summary>
	/// Design cut record: the same rectangle plus two Int16 position values, 12 bytes per record.
	/// </summary>
	public class CutSpriteDesignData : iCutSpriteData
	{
		public rVector2 Position;
		public short Left { get; set; }
		public short Top { get; set; }
		public int Right { get { return this.Left + this.Width; } }
		public int Bottom { get { return this.Top + this.Height; } }
		public short Width { get; set; }
		public short Height { get; set; }
		public rRect Rect { get { return new rRect( this.Left , this.Top , this.Width , this.Height ); } }
		public static CutSpriteDesignData[] CreateDB( rDataBuffer data )
		{
			rBytesConverter converter = new rBytesConverter( data );
			converter.Seek( 4 );
			int cutNum = converter.ToInt32();
			CutSpriteDesignData[] list = new CutSpriteDesignData[ cutNum ];
			for( int n = 0 ; n < cutNum ; n++ ) {
				list[ n ] = new CutSpriteDesignData();
			}
			for( int n = 0 ; n < cutNum ; n++ ) {
				list[ n ].Left = converter.ToInt16();
				list[ n ].Top = converter.ToInt16();
				list[ n ].Width = converter.ToInt16();
				list[ n ].Height = converter.ToInt16();
				list[ n ].Position.x = converter.ToInt16();
				list[ n ].Position.y = converter.ToInt16();
			}
			return list;
		}
	}
}
