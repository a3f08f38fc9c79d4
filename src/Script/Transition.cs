/*
 * Enumerates transition states from None through Save, so Max equals seven.
 */
using Sce.PlayStation.Core;

namespace JaldaVel.Script
{
	public enum Transition
	{
		None,
		EventWait,
		End,
		Staffroll,
		Shop,
		Cook,
		Save,

		Max,
	}
}
