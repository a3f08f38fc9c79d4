using System;

namespace Alvanix.rLib
{
	/// <summary>Hands Effect2DSystem the data of an effect by its id, and takes it back.</summary>
	public interface IEffectResourceLoader : IDisposable
	{
		rDataBuffer Load(int id);
		void Unload(int id);
	}
}
