using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// Builds a T for rResourceManager from a resource name (its path under the resource
	/// folder) and the group asking; Destroy is called when no group holds it any more.
	/// </summary>
	public interface rIResourceFactory<T>
	{
		T Create(string name, string group);
		void Destroy(object data, string name, string group);
	}
}
