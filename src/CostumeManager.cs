using System;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// Gives the player's textures and bust-ups for the costume and illustration touch chosen in
	/// the options. database/Costume.dat has one row per CostumeType; a row's Bustup is the
	/// bust-up table of that costume: one row per BustupID, one texture per IllustTouch.
	/// </summary>
	public class CostumeManager : IDisposable
	{
		const string CostumeFile = "database/Costume.dat";

		rDatabase<CostumeData> _costumeDB = new rDatabase<CostumeData>(CostumeData.CreateDB);
		rDatabase<BustupData>[] _bustupDB;

		public void LoadResource()
		{
			_costumeDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>(CostumeFile, "Common"));
		}

		/// <summary>
		/// Reads every costume's bust-up table; needs LoadResource first.
		/// </summary>
		public void Initialize()
		{
			_bustupDB = new rDatabase<BustupData>[_costumeDB.Length];
			for (int i = 0; i < _bustupDB.Length; i++)
			{
				_bustupDB[i] = new rDatabase<BustupData>(BustupData.CreateDB);
				_bustupDB[i].LoadDataSync(rResourceManager.I.Get<rResourceFile>((int)_costumeDB.GetData(i).Bustup, "Common", "Common"));
			}
		}

		public void Dispose()
		{
			if (_bustupDB != null)
			{
				for (int i = 0; i < _bustupDB.Length; i++)
				{
					_bustupDB[i].Dispose();
					rResourceManager.I.Free<rResourceFile>((int)_costumeDB.GetData(i).Bustup, "Common", "Common");
				}
				_bustupDB = null;
			}
			_costumeDB.Dispose();
			rResourceManager.I.Free<rResourceFile>(CostumeFile, "Common");
		}

		static OptionData Option { get { return GameMain.I.GameData.Option; } }

		public ResourceID GetPlayerFieldTexture()
		{
			return _costumeDB.GetData((int)Option.Cosutume).FieldTexture;
		}

		public ResourceID GetPlayerBattleTexture()
		{
			return _costumeDB.GetData((int)Option.Cosutume).BattleTexture;
		}

		public ResourceID GetBustupResourceID(BustupID id)
		{
			IllustTouch touch = Option.IsCusual ? IllustTouch.Casual : IllustTouch.Classic;
			return _bustupDB[(int)Option.Cosutume].GetData((int)id).Texture[(int)touch];
		}
	}
}
