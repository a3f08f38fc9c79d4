using System;
using System.Collections.Generic;

namespace JaldaVel
{
	/// <summary>
	/// Something that acts in turns (TurnProcessor): each MoveNext of Turn() steps it.
	/// </summary>
	public interface ITurnUnit<T>
	{
		IEnumerator<T> Turn();
		void StartTurn();
		void FinishTurn();
	}
}
