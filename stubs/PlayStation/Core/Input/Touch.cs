// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
	/// <summary>The touch screen: touched by the input file (see InputScript).</summary>
	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex)
		{
			return new List<TouchData>(InputScript.Touches);
		}
	}
}
