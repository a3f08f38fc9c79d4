using System;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// Plays a BaeData: steps its frames in Update and draws the current frame's parts from the
	/// chara, weapon and shield textures at Position.
	/// </summary>
	public class Bae : IDisposable
	{
		public enum PlayMode
		{
			Loop,
			/// <summary>Plays once and holds the last frame.</summary>
			EndStop,
		}

		/// <summary>Screen position; z is the depth.</summary>
		public rVector3 Position;
		public rTexture CharaImage { get; set; }
		public rTexture WeaponImage { get; set; }
		public rTexture ShieldImage { get; set; }
		/// <summary>Mirrors the drawing around Position.x.</summary>
		public bool FlipH { get; set; }
		public float Alpha { get; set; }
		/// <summary>False pauses the animation on its current frame.</summary>
		public bool IsPlaying { get; set; }

		BaeData _data;
		PlayMode _mode;
		int _frame;
		float _time;
		rSprite _sprite;

		public Bae()
		{
			Initialize();
		}

		/// <summary>
		/// Drops the animation and the textures and resets flip, alpha and play state.
		/// </summary>
		public void Initialize()
		{
			_data = null;
			_frame = 0;
			_time = 0;
			CharaImage = WeaponImage = ShieldImage = null;
			FlipH = false;
			Alpha = 1;
			IsPlaying = true;
		}

		/// <summary>
		/// Plays data from its first frame. Setting the animation already playing only changes the
		/// mode, unless restart is true.
		/// </summary>
		public void Set(BaeData data, PlayMode mode, bool restart = false)
		{
			_mode = mode;
			if (data == _data && !restart) return;
			_data = data;
			_frame = 0;
			_time = 0;
		}

		public void Update(float delta)
		{
			if (!IsPlaying || _data == null || _data.Length <= 0) return;
			_time += delta;
			while (_data.Frames[_frame].Time <= _time)
			{
				if (_frame + 1 < _data.Frames.Length)
				{
					_time -= _data.Frames[_frame].Time;
					_frame++;
				}
				else if (_mode == PlayMode.Loop)
				{
					_time -= _data.Frames[_frame].Time;
					_frame = 0;
				}
				else
				{
					_time = _data.Frames[_frame].Time;
					break;
				}
			}
		}

		public void Render()
		{
			if (_data == null || _data.Frames.Length == 0) return;
			if (_sprite == null)
			{
				_sprite = new rSprite(true);
				_sprite.SetRectVertex(rAnchor.At.LeftTop, true);
				_sprite.Shader = rGraphics.I.SpriteColorShader;
			}
			_sprite.SetColor(new rVector4(1, 1, 1, Alpha));
			foreach (BaeData.Part part in _data.Frames[_frame].Parts)
			{
				rTexture tex = part.Image == 0 ? CharaImage : part.Image == 1 ? WeaponImage : ShieldImage;
				if (tex == null) continue;
				rMatrix4 mat = rMatrix4.Identity;
				mat.M11 = FlipH ? -part.Width : part.Width;
				mat.M22 = part.Height;
				mat.M41 = Position.x + (FlipH ? -part.X : part.X);
				mat.M42 = Position.y + part.Y;
				mat.M43 = Position.z;
				_sprite.Matrix = mat;
				_sprite.SetTextureRect(tex, part.SrcX, part.Width, part.SrcY, part.Height);
				_sprite.Render();
			}
		}

		public void Dispose()
		{
			if (_sprite != null)
			{
				_sprite.Dispose();
				_sprite = null;
			}
			_data = null;
		}
	}
}
