/*
 * Holds a cooking function type together with its short parameter.
 */
using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// お酒の性質
	/// </summary>
	public struct RecipeFunctionData
	{
		public CookFuncType Type { get; set; }
		public short Param { get; set; }
	}
}
