using System;
using System.IO;
using Alvanix;

using Alvanix.rLib ;

using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// シナリオごとに変動する値を持つデータ制御
	/// </summary>
	public class SenerioData : rISerializable
	{
		/// <summary>
		/// Indexed by casting a ScenarioFlagID; slot 0 holds the overall scenario progress read by
		/// ScenarioFlag.
		/// </summary>
		public int[] Flags ;
		
		/// <summary>
		/// シナリオ進行度統括値
		/// </summary>
		public int ScenarioFlag{
			get{return Flags[ 0 ];}
		}
			
		
		
		public SenerioData ()
		{			
			// Sized 406; every ScenarioFlagID cast used with GetFlag must stay below this or the
			// read throws.
			Flags = new int[ 406 ] ;
		}

		public int GetFlag( ScenarioFlagID id )
		{
			return Flags[ (int)id ] ;
		}
		
		#region rISerializable 実装
		
		public short Version {
			get;
			set;
		}

		
		public void Serialize (Stream dest)
		{
			Version = 0 ;
			rSerializer.Serialize( dest, this ) ;
			// Every flag is written; the count goes with them, so Deserialize reads older, shorter
			// saves too.
			rSerializer.Serialize( dest, Flags, Flags.Length ) ;
		}
		
		public void Deserialize (Stream src)
		{
			rSerializer.Deserialize( src, this ) ;
			rSerializer.Deserialize( src, Flags ) ;
		}
		

		#endregion
	}
}
