/*
 * Loads up to seven bust-up portrait textures and slides one portrait onto the screen while the
 * previous one slides off. Load only requests a resource file. Update later turns each ready file
 * into a texture and frees the file, so MoveIn fails until that has happened. MoveIn hands the
 * current sprite to MoveOut, and both easings then drive the sprites' X translation from Update
 * until IsBusy turns false.
 */
using System;
using Alvanix.rLib;

namespace JaldaVel {
	public class BustupManager : rIActor, rIRenderer, IDisposable {
		/// <summary>
		/// Indexed by the integer value of Data.BustupID; a slot stays null until Update has built
		/// its texture from the loaded bytes.
		/// </summary>
		private rTexture[] _textures = new rTexture[7];
		/// <summary>
		/// Pending loads, one per ID; a non-null file marks a load still waiting for Update to turn
		/// it into a texture.
		/// </summary>
		private LoadData[] _files = new LoadData[7];
		private rSprite _inBustup;
		private rSprite _outBustup;
		private rEasing _inEase = new rEasing(EasingType.Linear);
		private rEasing _outEase = new rEasing(EasingType.Linear);

		public bool IsBusy { get { return _inEase.IsExecuting || _outEase.IsExecuting; } }

		public BustupManager() {}

		public void Dispose() {
			_inEase.Stop();
			_outEase.Stop();
			if (_inBustup != null) {
				_inBustup.Dispose();
				_inBustup = null;
			}
			if (_outBustup != null) {
				_outBustup.Dispose();
				_outBustup = null;
			}
			for (int i = 0; i < _files.Length; i++)
				_files[i].file = null;
			for (int i = 0; i < _textures.Length; i++) {
				if (_textures[i] != null) {
					_textures[i].Dispose();
					_textures[i] = null;
				}
			}
			// Releases the "Bustup" resource group that Load requests files from.
			rResourceManager.I.FreeGroup("Bustup");
		}

		public void ClearResource() { Dispose(); }

		public bool Load(Data.BustupID id) {
			if (id < 0 || _textures.Length <= (int)id)
				return false;

			// A texture that is already built is not requested again.
			if (_textures[(int)id] == null) {
				LoadData data;
				data.resource = GameMain.I.CostumeManager.GetBustupResourceID(id);
				data.file = rResourceManager.I.Get<rResourceFile>((int)data.resource, "Common", "Bustup");

				// Starts reading the whole file; Update polls isReady before using its bytes.
				data.file.ReadAll();
				_files[(int)id] = data;
			}

			return true;
		}

		public void Reset() {
			Dispose();
		}

		public bool MoveIn(Data.BustupID id) {
			if (id < 0 || _textures.Length <= (int)id)
				return true;

			// Returns false while the texture is still loading, so the caller can retry on a later
			// frame.
			if (_textures[(int)id] == null)
				return false;

			rSprite sprite = new rSprite(true);
			sprite.Shader = rGraphics.I.SpriteColorShader;
			sprite.SetRectVertex(rAnchor.At.BottomRight, false);
			sprite.SetTexture(_textures[(int)id], true);
			sprite.SetZ(-71);
			sprite.Matrix.M42 = Data.Def.TargetScreenHeight;			//B

			float start = Data.Def.BustupOutX;
			float end = Data.Def.BustupInX;
			float dur = Data.Def.BustupInTime;

			// The portrait currently shown is handed to MoveOut first, so the new sprite only
			// replaces _inBustup after the old one has started leaving.
			MoveOut();
			_inBustup = sprite;
			_inEase.Set(dur, start, end);
			_inEase.Start();
			_inBustup.Matrix.M41 = _inEase.Current;

			return true;
		}

		public bool MoveOut() {
			if (_inBustup == null)
				return true;

			float end = Data.Def.BustupOutX;
			float start = Data.Def.BustupInX;
			float dur = Data.Def.BustupOutTime;

			if (_outBustup != null)
				_outBustup.Dispose();
			_outBustup = _inBustup;
			_inBustup = null;
			
			_inEase.Stop();
			_outEase.Set(dur, start, end);

			// Drawn at Z -72, behind the incoming portrait at -71.
			_outBustup.SetZ(-72);

			_outEase.Start();
			_outBustup.Matrix.M41 = _outEase.Current;

			return true;
		}

		public void Update(float delta) {
			for (int i = 0; i < _files.Length; i++) {
				LoadData data = _files[i];
				// Each ready file becomes a texture once, and its file is freed; clearing the slot
				// stops the next frame from rebuilding it.
				if (data.file != null && data.file.isReady) {
					_textures[i] = new rTexture(_files[i].file.bytes, false);
					rResourceManager.I.Free<rResourceFile>((int)_files[i].resource, "Common", "Bustup");
					_files[i].file = null;
				}
			}

			if (_inEase.IsExecuting) {
				_inEase.Add(delta);
				_inBustup.Matrix.M41 = _inEase.Current;
			}

			if (_outEase.IsExecuting) {
				_outEase.Add(delta);
				_outBustup.Matrix.M41 = _outEase.Current;
			}
		}

		public void Render() {
			bool alphaBlend = rGraphics.I.AlphaBlend;
			rGraphics.I.AlphaBlend = true;

			// Alpha blending is restored afterwards, but the camera is set to DefaultCamera, not
			// to the value it had before.
			rGraphics.I.Camera = GameMain.I.UICamera;
			if (_inBustup != null)
				_inBustup.Render();
			if (_outBustup != null)
				_outBustup.Render();

			rGraphics.I.AlphaBlend = alphaBlend;
			rGraphics.I.Camera = GameMain.I.DefaultCamera;
		}

		private struct LoadData {
			public rIFile file;
			public Data.ResourceID resource;
		}
	}
}
