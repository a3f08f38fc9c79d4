/*
 * A file whose contents are exposed as bytes or an rDataBuffer.
 */
using System;

namespace Alvanix.rLib
{
	public interface rIFile
	{
		byte[] bytes { get; }
		rDataBuffer Buffer { get; }
		bool isReady { get; }
		bool ReadAll();
		bool ReadAllWait();
	}
}
