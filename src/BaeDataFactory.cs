/*
 * Singleton factory that builds BaeData from a file fetched through rResourceManager. It waits
 * until the whole file is read, parses the bytes into a new BaeData, then frees the file entry.
 */
using Alvanix.rLib;

namespace JaldaVel
{
	public class BaeDataFactory : rIResourceFactory<BaeData>
	{
		protected BaeDataFactory()
		{
		}
		
		static BaeDataFactory _sInstance;
		public static BaeDataFactory I {
			get {
				if (_sInstance == null) _sInstance = new BaeDataFactory();
				return _sInstance;
			}
		}

		#region rIResourceFactory の実装

		public BaeData Create (string name, string group)
		{
			rResourceFile fileData = rResourceManager.I.Get<rResourceFile>(name, group);
			if (fileData == null) return null;
			// Returns null when the file is not found or cannot be fully read.
			if (!fileData.ReadAllWait()) return null;
			
			BaeData bae = new BaeData();
			bae.Load(fileData.bytes);
			
			rResourceManager.I.Free<rResourceFile>(name, group);
			
			return bae;
		}
		
		public void Destroy (object data, string name, string group)
		{
		}
		
		#endregion
	}
}
