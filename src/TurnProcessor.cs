/*
 * Steps through an IEnumerator<T> one item at a time. The enumerator comes either from an
 * ITurnUnit's Turn method, which also routes StartTurn and FinishTurn to that unit, or is set
 * directly. Turn and GetEnumerable advance the same enumerator, so steps taken by one are gone for
 * the other.
 */
using System.Collections.Generic;

namespace JaldaVel
{
	public class TurnProcessor<T>
	{
		// Core
		private ITurnUnit<T> _unit = null;
		private IEnumerator<T> _turn = null;

		public TurnProcessor( IEnumerator<T> enumerator )
		{
			Set( enumerator );
		}
		public TurnProcessor()
		{
		}

		public void Set( ITurnUnit<T> unit )
		{
			_unit = unit;
			_turn = unit.Turn();
		}
		/// <summary>
		/// Replaces only the enumerator; any unit set earlier still receives StartTurn and
		/// FinishTurn.
		/// </summary>
		public void Set( IEnumerator<T> enumerator )
		{
			_turn = enumerator;
		}
		public void Reset()
		{
			_turn.Reset();
		}

		/// <summary>
		/// Lazily drains the remaining steps from the current position of the shared enumerator.
		/// </summary>
		public IEnumerable<T> GetEnumerable()
		{
			if( _turn == null )
			{
				yield break;
			}
			while ( _turn.MoveNext() )
			{
				yield return _turn.Current;
			}
		}
		public bool Turn()
		{
			// Returns false when no enumerator is set or it has no more steps.
			if( _turn != null && _turn.MoveNext() )
			{
				return true;
			}
			return false;
		}
		public void StartTurn()
		{
			if (_unit != null)
			{
				_unit.StartTurn();
			}
		}
		public void FinishTurn()
		{
			if (_unit != null)
			{
				_unit.FinishTurn();
			}
		}
	}
}
