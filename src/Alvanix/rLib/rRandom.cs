using System;

namespace Alvanix.rLib
{
	/// <summary>Seeded random numbers: the same seed gives the same sequence (replay of a floor).</summary>
	public class rRandom
	{
		/// <summary>Shared generator for what needs no replay (looks only).</summary>
		public static readonly rRandom sCommon = new rRandom();

		Random _random;

		public rRandom() { Reset(); }

		public int Seed { get; private set; }

		/// <summary>Restarts with a new seed.</summary>
		public void Reset() { Reset(Guid.NewGuid().GetHashCode()); }
		public void Reset(int seed) { Seed = seed; _random = new Random(seed); }

		/// <summary>A number from min to max, both included.</summary>
		public int Next(int min, int max) { return _random.Next(min, max + 1); }

		/// <summary>An index drawn with the given odds as weights.</summary>
		public int Choice(params int[] odds)
		{
			int sum = 0;
			foreach (int o in odds) sum += o;
			int v = Next(0, sum - 1);
			for (int i = 0; i < odds.Length; i++) {
				v -= odds[i];
				if (v < 0) return i;
			}
			return odds.Length - 1;
		}
	}
}
