/*
 * Holds the whole save state and splits it into a main image and a separate dungeon image. Store
 * writes the ID kept in _uniqueID, then the version header and the User, Player, Town, Option and
 * Scenario blocks; Dungeon is written only by StoreBreakData. Each loader first reads the leading
 * ID and compares it with rTerminal.UniqueID; on a mismatch it replaces _uniqueID with the
 * terminal's ID and stops without reading further. Deserialize must read the blocks in exactly the
 * order Serialize writes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Alvanix.rLib;

namespace JaldaVel
{
	public class GameData : Alvanix.rLib.rISerializable
	{
		public const int TwitterImplementVersion = 1;
		public const int CurrentVersion = 1;
		
		/// <summary>
		/// ID read from the front of the last loaded image; Format and failed loads set it to the
		/// terminal's ID, and Store writes it back out.
		/// </summary>
		private byte[] _uniqueID;

		#region プロパティ

		public UserData User { get; set; }
		public PlayerData Player { get; set; }
		public TownData Town { get; set; }
		public OptionData Option { get; set; }
		public DungeonData Dungeon { get; set; }
		public SenerioData Scenario { get; set; }

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GameData()
		{
			Version = 0;

			User = new UserData();
			Player = new PlayerData();
			Town = new TownData();
			Option = new OptionData();
			Dungeon = new DungeonData();
			Scenario = new SenerioData();
		}

		#region ファイルI/O
		/// <summary>
		/// 生成
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static GameData Create(byte[] data)
		{
			GameData gd = new GameData();
			// Load's result is ignored, so an image from another terminal yields a default
			// GameData whose ID is now the terminal's.
			gd.Load(data);
			return gd;
		}

		/// <summary>
		/// データ書き出し
		/// </summary>
		/// <returns></returns>
		public byte[] Store()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				stream.Serialize(this._uniqueID);
				this.Serialize(stream);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// データ読み込み
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool Load(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				this._uniqueID = stream.Deserialize((byte[])null);

				byte[] ut = rTerminal.UniqueID;

				// このデータ用の書き込み時IDじゃない！戻るッ
				if (!this._uniqueID.SequenceEqual(ut))
				{
					StringBuilder sb = new StringBuilder(this._uniqueID.Length * 2);
					foreach (var b in this._uniqueID)
					{
						sb.Append(b.ToString());
						sb.Append(" ");
					}
					this._uniqueID = ut;
					return false;
				}

				this.Deserialize(stream);

				// Any non-empty input gives true here, since Length is the size of the whole
				// buffer and not what remains unread.
				return (0 < stream.Length);
			}
		}

		public UserData LoadHeader(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				this._uniqueID = stream.Deserialize((byte[])null);
				if (!this._uniqueID.SequenceEqual(rTerminal.UniqueID))
				{
					StringBuilder sb = new StringBuilder(this._uniqueID.Length * 2);
					foreach (var b in this._uniqueID)
					{
						sb.Append(b.ToString());
						sb.Append(" ");
					}
					this._uniqueID = rTerminal.UniqueID;
					return null;
				}

				// Reads only the GameData header and then the User block, which works because
				// Serialize writes User first; the rest of the image is left unread.
				stream.Deserialize(this);
				UserData data2 = new UserData();
				data2.Deserialize(stream);
				return data2;
			}
		}

		/// <summary>
		/// ブレイクデータ書き出し
		/// </summary>
		/// <returns></returns>
		public byte[] StoreBreakData()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// Writes the terminal's ID directly rather than _uniqueID.
				stream.Serialize(rTerminal.UniqueID);
				this.Dungeon.Serialize(stream);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// ブレイクデータ読み込み
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool LoadBreakData(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				this._uniqueID = stream.Deserialize((byte[])null);

				byte[] ut = rTerminal.UniqueID;

				// このデータ用の書き込み時IDじゃない！戻るッ
				if (!this._uniqueID.SequenceEqual(ut))
				{
					this._uniqueID = ut;
					return false;
				}

				this.Dungeon.Deserialize(stream);

				return (0 < stream.Length);
			}
		}
		#endregion

		#region リセット
		/// <summary>
		/// ゲーム開始時の初期状態に戻す
		/// </summary>
		public void Format()
		{
			_uniqueID = rTerminal.UniqueID;

			Player.Format();
			Town.Format();
		}

		/// <summary>
		/// 死亡処理
		/// </summary>
		public void DeathReset(bool alive)
		{
			Dungeon.DeathReset(alive);
			Player.DeathReset(alive);
		}
		#endregion

		#region Version0実装メソッド
		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			// The version is set before the header call so that the header carries CurrentVersion.
			Version = CurrentVersion;

			Alvanix.rLib.rSerializer.Serialize(dest, this);

			User.Serialize(dest);
			Player.Serialize(dest);
			Town.Serialize(dest);
			Option.Serialize(dest);
			Scenario.Serialize(dest);
		}

		public void Deserialize(Stream src)
		{
			Alvanix.rLib.rSerializer.Deserialize(src, this);

			User.Deserialize(src);
			Player.Deserialize(src);
			Town.Deserialize(src);
			Option.Deserialize(src);
			Scenario.Deserialize(src);
		}
		#endregion
		#endregion
	}
}
