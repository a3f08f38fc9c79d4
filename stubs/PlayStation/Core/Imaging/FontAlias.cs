// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontAlias
	{
		System,
	}
}
