using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// Builds textures for rResourceManager from image files.
	/// </summary>
	public class TextureFactory : rIResourceFactory<rTexture>
	{
		protected TextureFactory()
		{
		}

		static TextureFactory _sInstance;
		public static TextureFactory I {
			get {
				if (_sInstance == null) _sInstance = new TextureFactory();
				return _sInstance;
			}
		}

		/// <summary>
		/// Reads the image file synchronously and makes a texture of it; null if the file is
		/// missing or unreadable.
		/// </summary>
		public rTexture Create(string name, string group)
		{
			rResourceFile file = rResourceManager.I.Get<rResourceFile>(name, group);
			if (file == null) return null;
			rTexture tex = file.ReadAllWait() ? new rTexture(file.bytes, false) : null;
			rResourceManager.I.Free<rResourceFile>(name, group);
			return tex;
		}

		public void Destroy(object data, string name, string group)
		{
			rTexture tex = data as rTexture;
			if (tex != null) tex.Dispose();
		}
	}
}
