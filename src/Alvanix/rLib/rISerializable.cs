using System;
using System.IO;

namespace Alvanix.rLib
{
	/// <summary>Saved data: Serialize writes the header through rSerializer, then its fields.</summary>
	public interface rISerializable
	{
		short Version { get; set; }
		void Serialize(Stream dest);
		void Deserialize(Stream src);
	}
}
