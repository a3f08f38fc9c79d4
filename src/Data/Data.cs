/*
 * Parses packed binary tables into arrays of small record structs, and also holds a few fixed
 * lookup tables built in code. Each CreateDB works the same way: it wraps the rDataBuffer in an
 * rBytesConverter, skips the first four bytes and reads an Int32 record count. For most types it
 * then reads one Int16 element count that all records share, and reads each record's fields
 * strictly in sequence. No offsets or tags mark where a field starts, so the order of the
 * converter calls in each method is the file layout. Any read that is reordered, added or dropped
 * shifts every later value. The static tables are not read from data and are fixed when their type
 * is initialized.
 */
using System;
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>
	/// Record whose Spread holds Odds and Curse byte pairs. It differs from SpreadData only in the
	/// extra Curse byte read for each element.
	/// </summary>
	public struct SpreadDataCurse : ISpreadData
	{
		/// <summary>
		/// One Detail is filled by two consecutive ToUInt8 reads, Odds first and Curse second.
		/// </summary>
		public struct Detail
		{
			public byte Odds
			{
				get;
				set;
			}
			
			public byte Curse
			{
				get;
				set;
			}
		}
		
		public byte Item
		{
			get;
			set;
		}
		
		public Detail[] Spread
		{
			get;
			set;
		}
		/// <summary>
		/// Reads count records, each as one Item byte followed by num Detail pairs. With count 2
		/// and num 3, that is 2 × (1 + 3 × 2) = 14 converter reads after the two header values. A
		/// count of zero returns an empty array. A negative count or num makes the array creation
		/// throw OverflowException.
		/// </summary>
		public static SpreadDataCurse[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			// The first four bytes are skipped unread, so they have no effect on the result. The
			// count read next must sit directly after them.
			converter.Seek(4);
			int count = converter.ToInt32();
			SpreadDataCurse[] array = new SpreadDataCurse[count];
			// This single Int16 sets the length for every record, so all Spread arrays come out
			// the same length. It is read once, before the loop, and widened to int.
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				// Setting a property through array[i] changes the stored element in place, because
				// an array element of struct type is a variable. The same call on a copied local
				// would leave the array unchanged.
				array[i].Item = converter.ToUInt8();
				array[i].Spread = new Detail[num];
				// One local is reused for every element. Assigning a struct copies it, so each
				// Spread slot gets its own values. Both fields are overwritten on each pass, so
				// nothing carries over from the previous element.
				Detail detail = default(Detail);
				for(int j=0;j<num;j++)
				{
					detail.Odds = converter.ToUInt8();
					detail.Curse = converter.ToUInt8();
					// Spread returns an array reference, so indexing it writes into the array the
					// record holds, even though the record itself is a struct.
					array[i].Spread[j] = detail;
				}				
			}
			return array;
		}
	}
	
	/// <summary>
	/// Same layout as SpreadDataCurse without the Curse byte: each record is an Item byte followed
	/// by num Odds bytes.
	/// </summary>
	public struct SpreadData : ISpreadData
	{
		public struct Detail
		{
			public byte Odds
			{
				get;
				set;
			}
		}
		
		public byte Item
		{
			get;
			set;
		}
		
		public Detail[] Spread
		{
			get;
			set;
		}
		/// <summary>
		/// With count 2 and num 3, this makes 2 × (1 + 3) = 8 reads after the headers. A zero num
		/// gives every record an empty Spread and reads only the Item bytes.
		/// </summary>
		public static SpreadData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			SpreadData[] array = new SpreadData[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Item = converter.ToUInt8();
				array[i].Spread = new Detail[num];
				// Only Odds exists on this Detail, so overwriting it on each pass leaves no stale
				// data in the reused local.
				Detail detail = default(Detail);
				for(int j=0;j<num;j++)
				{
					detail.Odds = converter.ToUInt8();
					array[i].Spread[j] = detail;
				}
			}
			return array;
		}
	}
	
	/// <summary>
	/// Each record pairs an enemy identifier with a byte array of Odds. The array's length comes
	/// from the shared Int16 header value.
	/// </summary>
	public struct EncounterData
	{
		public EnemyID Enemy
		{
			get;
			set;
		}
		
		public byte[] Odds
		{
			get;
			set;
		}
		/// <summary>
		/// Each record takes 1 + num reads: one Int32 for Enemy, then num single bytes.
		/// </summary>
		public static EncounterData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			EncounterData[] array = new EncounterData[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				// Casting an int to an enum does no range check, so any Int32 in the data is
				// stored as it is, even a value with no named member. This holds for every enum
				// cast in this file.
				array[i].Enemy = (EnemyID)converter.ToInt32();
				array[i].Odds = new byte[num];
				for(int j=0;j<num;j++)
				{
					array[i].Odds[j] = converter.ToUInt8();
				}
			}
			return array;
		}
	}

	/// <summary>
	/// Record with no nested array, so its reader has no Int16 element count.
	/// </summary>
	public struct DungeonEventData
	{		
		public sbyte Floor
		{
			get;
			set;
		}
		
		public EventTiming Timing
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		/// <summary>
		/// No Int16 follows the count here, so the first record starts right after it. Each record
		/// takes three reads: a signed byte for Floor, then two Int32 values cast to enums.
		/// </summary>
		public static DungeonEventData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			DungeonEventData[] array = new DungeonEventData[count];
			for (int i = 0;i <count ; i++)
			{
				array[i].Floor = converter.ToInt8();
				array[i].Timing = (EventTiming)converter.ToInt32();
				array[i].Script = (ResourceID)converter.ToInt32();
			}
			return array;
		}
	}

	/// <summary>
	/// Record read as five consecutive Int32 values.
	/// </summary>
	public struct Trophy
	{		
		public TextC Name
		{
			get;
			set;
		}
		
		public RecordType Type
		{
			get;
			set;
		}
		
		public int Param1
		{
			get;
			set;
		}
		
		public int Param2
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		public static Trophy[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Trophy[] array = new Trophy[count];
			for (int i = 0;i <count ; i++)
			{
				// Name and Explain are cast to TextC, while Param1 and Param2 are kept as plain
				// ints with no conversion.
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Type = (RecordType)converter.ToInt32();
				array[i].Param1 = converter.ToInt32();
				array[i].Param2 = converter.ToInt32();
				array[i].Explain = (TextC)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// The largest record in this file: a fixed set of scalars, one SkillData, and a DropData
	/// holding a header byte plus num DropItem entries.
	/// </summary>
	public struct Enemy
	{
		/// <summary>
		/// Enemy.SkillData is a different type from the top-level SkillData struct below, even
		/// though the names match.
		/// </summary>
		public struct SkillData
		{
			public SkillType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
			
			public sbyte Range
			{
				get;
				set;
			}
			
			public sbyte Odds
			{
				get;
				set;
			}
		}
		
		/// <summary>
		/// DropData nests DropItem. The Item array length comes from the shared header num.
		/// </summary>
		public struct DropData
		{
			public struct DropItem
			{
				public ItemType Type
				{
					get;
					set;
				}
				
				public short ID
				{
					get;
					set;
				}
				
				public sbyte Odds
				{
					get;
					set;
				}
			}
			
			public sbyte Odds
			{
				get;
				set;
			}
			
			public DropItem[] Item
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextD Name
		{
			get;
			set;
		}
		
		public ushort Hp
		{
			get;
			set;
		}
		
		public byte Attack
		{
			get;
			set;
		}
		
		public byte Defence
		{
			get;
			set;
		}
		
		public ushort Exp
		{
			get;
			set;
		}
		
		public sbyte MoveSpeed
		{
			get;
			set;
		}
		
		public sbyte AttackRange
		{
			get;
			set;
		}
		
		public FamilyType Family
		{
			get;
			set;
		}
		
		public Behavior Behavior
		{
			get;
			set;
		}
		
		public SkillData Skill
		{
			get;
			set;
		}
		
		public Ability Ability
		{
			get;
			set;
		}
		
		public BattleAnimeID Animation
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		
		public DropData Drop
		{
			get;
			set;
		}
		/// <summary>
		/// Each record takes 18 fixed reads (ten scalars, four for Skill, three ids and the Drop
		/// Odds) plus three per drop entry. With num 2, one enemy takes 18 + 2 × 3 = 24 reads.
		/// </summary>
		public static Enemy[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Enemy[] array = new Enemy[count];
			// Here num is the number of drop entries in every enemy. The data must give every
			// enemy exactly that many entries.
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextD)converter.ToInt32();
				array[i].Hp =converter.ToUInt16();
				array[i].Attack = converter.ToUInt8();
				array[i].Defence = converter.ToUInt8();
				array[i].Exp = converter.ToUInt16();
				array[i].MoveSpeed = converter.ToInt8();
				array[i].AttackRange = converter.ToInt8();
				array[i].Family = (FamilyType)converter.ToInt32();
				array[i].Behavior = (Behavior)converter.ToInt32();
				// Object initializer assignments run in textual order, so Type, Param, Range and
				// Odds are read in that sequence. Reordering the lines inside the braces changes
				// which bytes each field gets.
				array[i].Skill = new SkillData()
				{
					Type = (SkillType)converter.ToInt32(),
					Param = converter.ToInt16(),
					Range = converter.ToInt8(),
					Odds = converter.ToInt8()
				};
				array[i].Ability = (Ability)converter.ToInt32();
				array[i].Animation = (BattleAnimeID)converter.ToInt32();
				array[i].Script = (ResourceID)converter.ToInt32();
				// Odds is read before Item is allocated. Allocating the array reads nothing, so
				// this initializer consumes only one value.
				array[i].Drop = new DropData()
				{
					Odds = converter.ToInt8(),
					Item = new DropData.DropItem[num],
				};
				// Reused like the other locals. Each struct assignment into the array stores a
				// separate copy.
				DropData.DropItem di = default(DropData.DropItem);
				for(int j=0;j<num;j++)
				{
					di.Type = (ItemType)converter.ToInt32();
					di.ID = converter.ToInt16();
					di.Odds = converter.ToInt8();
					// Drop is a property that returns a copy of DropData, but the copy shares the
					// Item array reference. Writing Drop.Item[j] therefore updates the array
					// stored in array[i].
					array[i].Drop.Item[j]=di;
				}
			}
			return array;
		}
	}

	/// <summary>
	/// Record whose Func array has the shared num entries, each made of a FunctionType and a short
	/// Param.
	/// </summary>
	public struct SkillData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public TextD Name
		{
			get;
			set;
		}
		
		public Combination Combination
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public TextD Message
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		/// <summary>
		/// Each record takes 2 + 2 × num + 2 reads. With num 3, that is 10 reads.
		/// </summary>
		public static SkillData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			SkillData[] array = new SkillData[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Name = (TextD)converter.ToInt32();
				array[i].Combination = (Combination)converter.ToInt32();
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				// Message and Script are read after the Func block. If num does not match the
				// data, these two fields and every later record are misaligned.
				array[i].Message = (TextD)converter.ToInt32();
				array[i].Script = (ResourceID)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Holds only a Message per record. The two constants are not used by CreateDB.
	/// </summary>
	public struct FunctionData
	{
		/// <summary>
		/// A const value is copied into the code that uses it at compile time, so changing it takes
		/// effect only after that code is rebuilt.
		/// </summary>
		public const int PhoenixRandomRate = 50;
		public const int PhoenixRandomHPPercent = 50;
		
		public TextD Message
		{
			get;
			set;
		}
		/// <summary>
		/// Each record is a single Int32 cast to TextD, and there is no Int16 header.
		/// </summary>
		public static FunctionData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			FunctionData[] array = new FunctionData[count];
			for (int i = 0;i <count ; i++)
			{
				array[i].Message = (TextD)converter.ToInt32();
			}
			return array;
		}
	}

	/// <summary>
	/// Weapon layout per record: Id, Name, Kind, Power, Limit, the two prices, num functions, then
	/// Script, Image and Explain.
	/// </summary>
	public struct Weapon : IItemData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		public byte Power
		{
			get;
			set;
		}
		
		public byte Limit
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		
		public ResourceID Image
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		/// <summary>
		/// With num 4, one weapon takes 7 + 4 × 2 + 3 = 18 reads.
		/// </summary>
		public static Weapon[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Weapon[] array = new Weapon[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].Power = converter.ToUInt8();
				array[i].Limit = converter.ToUInt8();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				// Each Function is an Int32 type followed by an Int16 Param, so the Func block
				// always takes 2 × num reads.
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				// These three reads follow the Func block. Moving them before it would break
				// alignment for every later record.
				array[i].Script = (ResourceID)converter.ToInt32();
				array[i].Image = (ResourceID)converter.ToInt32();
				array[i].Explain = (TextC)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Same field order as Weapon but with no Script, so Image directly follows the Func block.
	/// Reading a shield table with the Weapon reader, or the other way round, would misalign after
	/// the first record.
	/// </summary>
	public struct Shield : IItemData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		public byte Power
		{
			get;
			set;
		}
		
		public byte Limit
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public ResourceID Image
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		/// <summary>
		/// With num 4, one shield takes 7 + 8 + 2 = 17 reads.
		/// </summary>
		public static Shield[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Shield[] array = new Shield[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].Power = converter.ToUInt8();
				array[i].Limit = converter.ToUInt8();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				array[i].Image = (ResourceID)converter.ToInt32();
				array[i].Explain = (TextC)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Has no Power, Limit, Image or Script. Explain is the only read after the Func block.
	/// </summary>
	public struct Ring : IItemData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		/// <summary>
		/// With num 4, one ring takes 5 + 8 + 1 = 14 reads.
		/// </summary>
		public static Ring[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Ring[] array = new Ring[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				array[i].Explain = (TextC)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Wand reads Explain and Message before the Func block and Script after it. This order differs
	/// from Scroll and Drug.
	/// </summary>
	public struct Wand : IItemData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		/// <summary>
		/// Use is a signed byte read with ToInt8, so stored values range from -128 to 127.
		/// </summary>
		public sbyte Use
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		
		public TextD Message
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		/// <summary>
		/// With num 4, one wand takes 8 + 8 + 1 = 17 reads.
		/// </summary>
		public static Wand[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Wand[] array = new Wand[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].Use = converter.ToInt8();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				array[i].Explain = (TextC)converter.ToInt32();
				array[i].Message = (TextD)converter.ToInt32();
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				array[i].Script = (ResourceID)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Scroll reads Target between the prices and the Func block, then Explain, Message and Script
	/// after it.
	/// </summary>
	public struct Scroll : IItemData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		public sbyte Use
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public UseTargetType Target
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		
		public TextD Message
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		/// <summary>
		/// With num 4, one scroll takes 7 + 8 + 3 = 18 reads.
		/// </summary>
		public static Scroll[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Scroll[] array = new Scroll[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].Use = converter.ToInt8();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				array[i].Target = (UseTargetType)converter.ToInt32();
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				array[i].Explain = (TextC)converter.ToInt32();
				array[i].Message = (TextD)converter.ToInt32();
				array[i].Script = (ResourceID)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Same field order as Scroll minus Target, so the Func block starts right after PurchasePrice.
	/// </summary>
	public struct Drug : IItemData
	{
		public struct Function : IFunction
		{
			public FunctionType Type
			{
				get;
				set;
			}
			
			public short Param
			{
				get;
				set;
			}
		}
		
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		public sbyte Use
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public Function[] Func
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		
		public TextD Message
		{
			get;
			set;
		}
		
		public ResourceID Script
		{
			get;
			set;
		}
		/// <summary>
		/// With num 4, one drug takes 6 + 8 + 3 = 17 reads.
		/// </summary>
		public static Drug[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			Drug[] array = new Drug[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].Use = converter.ToInt8();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				array[i].Func = new Function[num];
				Function function = default(Function);
				for(int j=0;j<num;j++)
				{
					function.Type = (FunctionType)converter.ToInt32();
					function.Param = converter.ToInt16();
					array[i].Func[j] = function;
				}
				array[i].Explain = (TextC)converter.ToInt32();
				array[i].Message = (TextD)converter.ToInt32();
				array[i].Script = (ResourceID)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Has no Func array, so its reader takes no Int16 header and makes seven reads per record.
	/// </summary>
	public struct FoodStuff : IItemData
	{
		public short Id
		{
			get;
			set;
		}
		
		public TextC Name
		{
			get;
			set;
		}
		
		public ItemType Kind
		{
			get;
			set;
		}
		
		public FoodStuffType Type
		{
			get;
			set;
		}
		
		public int SalePrice
		{
			get;
			set;
		}
		
		public int PurchasePrice
		{
			get;
			set;
		}
		
		public TextC Explain
		{
			get;
			set;
		}
		public static FoodStuff[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			FoodStuff[] array = new FoodStuff[count];
			for (int i = 0;i <count ; i++)
			{
				array[i].Id = converter.ToInt16();
				array[i].Name = (TextC)converter.ToInt32();
				array[i].Kind = (ItemType)converter.ToInt32();
				array[i].Type = (FoodStuffType)converter.ToInt32();
				array[i].SalePrice = converter.ToInt32();
				array[i].PurchasePrice = converter.ToInt32();
				array[i].Explain = (TextC)converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Fixed lookup table built in code; nothing here is read from data.
	/// </summary>
	public struct ItemTypeData
	{
		public IconSymbolCut Symbol
		{
			get;
			set;
		}
		public IconType Icon
		{
			get;
			set;
		}
		/// <summary>
		/// Every entry in sItemTypeData gives this array exactly two elements.
		/// </summary>
		public TextD[] UnknownName
		{
			get;
			set;
		}
		/// <summary>
		/// Ten entries. Position is the only key, so inserting or removing an entry shifts the
		/// index of every entry after it. The Ring, Wand, Scroll and Drug entries hold two named
		/// TextD values; the other six hold (TextD)(-1) in both slots. readonly fixes only the
		/// field reference, so elements can still be replaced.
		/// </summary>
		public static readonly ItemTypeData[] sItemTypeData = {
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Sword,
		        Icon = IconType.Sword,
		        UnknownName = new[] { (TextD)(-1), (TextD)(-1) }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Shield,
		        Icon = IconType.Shield,
		        UnknownName = new[] { (TextD)(-1), (TextD)(-1) }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.ArrowSlant,
		        Icon = IconType.Arrow,
		        UnknownName = new[] { (TextD)(-1), (TextD)(-1) }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Ring,
		        Icon = IconType.Ring,
		        UnknownName = new[] { TextD.UnknownRing_001, TextD.UnknownRing_020 }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Wand,
		        Icon = IconType.Wand,
		        UnknownName = new[] { TextD.UnknownWand_001, TextD.UnknownWand_020 }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Scroll,
		        Icon = IconType.Scroll,
		        UnknownName = new[] { TextD.UnknownBook_001, TextD.UnknownBook_025 }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Drug,
		        Icon = IconType.Drug,
		        UnknownName = new[] { TextD.UnknownDrug_001, TextD.UnknownDrug_025 }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Food,
		        Icon = IconType.Food,
		        UnknownName = new[] { (TextD)(-1), (TextD)(-1) }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Cereal,
		        Icon = IconType.Cereal,
		        UnknownName = new[] { (TextD)(-1), (TextD)(-1) }
		    },
		    new ItemTypeData() {
		        Symbol = IconSymbolCut.Gold,
		        Icon = IconType.Money,
		        UnknownName = new[] { (TextD)(-1), (TextD)(-1) }
		    }
		};
	}
	
	/// <summary>
	/// Fixed table of symbol and icon pairs for food stuff kinds, built in code.
	/// </summary>
	public struct FoodStuffTypeData
	{
		public IconSymbolCut Symbol
		{
			get;
			set;
		}
		public IconType Icon
		{
			get;
			set;
		}
		/// <summary>
		/// Nine entries with position as the only key. As with sItemTypeData, readonly does not
		/// stop elements from being reassigned.
		/// </summary>
		public static readonly FoodStuffTypeData[] sData = {
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Flavor,
		        Icon = IconType.Flavor
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Vegetable,
		        Icon = IconType.Vegetable
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Fruit,
		        Icon = IconType.Fruit
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Mushrooms,
		        Icon = IconType.Mushrooms
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Cereal,
		        Icon = IconType.Cereal
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Dairy,
		        Icon = IconType.Dairy
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Meet,
		        Icon = IconType.Meet
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Seafood,
		        Icon = IconType.Seafood
		    },
		    new FoodStuffTypeData() {
		        Symbol = IconSymbolCut.Dairy,
		        Icon = IconType.Dairy
		    }
		};
	}

	/// <summary>
	/// Holds map constants plus a per-map record read from data.
	/// </summary>
	public struct MapData
	{
		/// <summary>
		/// Each of these is a compile-time constant that is copied into the code using it, so a
		/// change needs that code rebuilt.
		/// </summary>
		public const int RowMax = 32;
		public const int ColumnMax = 32;
		public const int LayerMax = 8;
		public const int BackLayerMax = 4;
		public const int LocationDataMax = 3;
		public const int CollisionLayerMax = 2;
		public const int EventMax = 48;
		public const int MAP_COOKING_POS_MAX = 10;
		public const int EffectMax = 16;
		public const int SubEffectMax = 10;
		public const int ShopCharaMax = 10;
		public const int NpcMax = 16;
		public const int ObjectMax = 10;
		public const int TreasureMax = 10;
		public const int MAP_FOOD_DROP_POS_MAX = 256;
		public const int ChipSize = 24;
		public const int LayerNotUsed = 0xFF;
		public const int FIELD_FOOD_LAYER = 5;
		public const int FIELD_FOOD_SET_CHIP = 0x1F;
		public const int TEXTURE_MAX = 8;
		public const int TileWidth = 48;
		public const int TileHeight = 48;
		public const int CullingCharacterRange = 7;
		public byte ShadowAlpha
		{
			get;
			set;
		}
		public byte[] MapFiles
		{
			get;
			set;
		}
		/// <summary>
		/// Each record is one ShadowAlpha byte followed by num MapFiles bytes. With num 0, MapFiles
		/// is empty and each record takes one read.
		/// </summary>
		public static MapData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			MapData[] array = new MapData[count];
			int num = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].ShadowAlpha = converter.ToUInt8();
				array[i].MapFiles = new byte[num];
				for(int j=0;j<num;j++)
				{
					array[i].MapFiles[j] = converter.ToUInt8();
				}
			}
			return array;
		}
	}

	/// <summary>
	/// Fixed table pairing place and sub-place text with an opening script and background music.
	/// </summary>
	public struct PlaceData
	{
		public TextC PlaceName
		{
			get;
			set;
		}
		public TextC SubPlaceName
		{
			get;
			set;
		}
		public ResourceID OpeningScript
		{
			get;
			set;
		}
		public Sound.BgmID Bgm
		{
			get;
			set;
		}
		/// <summary>
		/// Ten entries keyed only by position. LoadSubPlace_007 and LoadSubPlace_008 each appear
		/// under both LoadPlace_003 and LoadPlace_004, so sub-place text alone does not identify an
		/// entry.
		/// </summary>
		public static readonly PlaceData[] sData = {
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_001,
		        SubPlaceName     = TextC.LoadSubPlace_001,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_town,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_001,
		        SubPlaceName     = TextC.LoadSubPlace_002,
		        OpeningScript    = ResourceID.event_Twon01_dat,
		        Bgm              = Sound.BgmID.bgm_town,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_001,
		        SubPlaceName     = TextC.LoadSubPlace_003,
		        OpeningScript    = ResourceID.event_Twon02_dat,
		        Bgm              = Sound.BgmID.bgm_Peddler,
		    },
			new PlaceData() {
		        PlaceName        = TextC.LoadPlace_001,
		        SubPlaceName     = TextC.LoadSubPlace_004,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_town,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_001,
		        SubPlaceName     = TextC.LoadSubPlace_005,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_town,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_002,
		        SubPlaceName     = TextC.LoadSubPlace_006,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_dun1,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_003,
		        SubPlaceName     = TextC.LoadSubPlace_007,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_main,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_003,
		        SubPlaceName     = TextC.LoadSubPlace_008,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_main,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_004,
		        SubPlaceName     = TextC.LoadSubPlace_007,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_event,
		    },
		    new PlaceData() {
		        PlaceName        = TextC.LoadPlace_004,
		        SubPlaceName     = TextC.LoadSubPlace_008,
		        OpeningScript    = ResourceID.Player_dat,
		        Bgm              = Sound.BgmID.bgm_roll,
		    }
		};
	}

	/// <summary>
	/// Each record is one Int32 cast to ResourceID. There is no Int16 header.
	/// </summary>
	public struct MapEventData
	{
		public ResourceID Script
		{
			get;
			set;
		}
		public static MapEventData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			MapEventData[] array = new MapEventData[count];
			for (int i = 0;i <count ; i++)
			{
				array[i].Script = (ResourceID)converter.ToInt32();
			}
			return array;
		}
	}

	/// <summary>
	/// One record per table row. The reader takes four reads per record and no element count.
	/// </summary>
	public struct HeroLevel
	{		
		public short Hp
		{
			get;
			set;
		}
		
		public short Power
		{
			get;
			set;
		}
		
		public sbyte Stamina
		{
			get;
			set;
		}
		
		public int Exp
		{
			get;
			set;
		}
		/// <summary>
		/// Stamina comes from ToInt8, while Hp and Power come from Int16 reads, so the three stats
		/// have different ranges.
		/// </summary>
		public static HeroLevel[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			HeroLevel[] array = new HeroLevel[count];
			for (int i = 0;i <count ; i++)
			{
				array[i].Hp = converter.ToInt16();
				array[i].Power = converter.ToInt16();
				array[i].Stamina = converter.ToInt8();
				array[i].Exp = converter.ToInt32();
			}
			return array;
		}
	}
	
	/// <summary>
	/// Holds two nested arrays of independent lengths, so its reader takes two Int16 headers.
	/// </summary>
	public struct ConditionData
	{
		public TextD Name
		{
			get;
			set;
		}
		
		public sbyte[] Recovery
		{
			get;
			set;
		}
		
		public byte[] Param
		{
			get;
			set;
		}
		
		public byte Group
		{
			get;
			set;
		}
		
		public CommonUICut Icon
		{
			get;
			set;
		}
		/// <summary>
		/// With num 3 and num2 2, each record takes 1 + 3 + 2 + 1 + 1 = 8 reads.
		/// </summary>
		public static ConditionData[] CreateDB(rDataBuffer data)
		{
			rBytesConverter converter = new rBytesConverter(data);
			converter.Seek(4);
			int count = converter.ToInt32();
			ConditionData[] array = new ConditionData[count];
			int num = converter.ToInt16();
			// The two Int16 values are read back to back. The first sets the Recovery length and
			// the second sets the Param length, so swapping these reads swaps the lengths.
			int num2 = converter.ToInt16();
			for (int i = 0;i <count ; i++)
			{
				array[i].Name = (TextD)converter.ToInt32();
				// Recovery is filled with signed bytes and Param with unsigned bytes, matching the
				// array element types.
				array[i].Recovery = new sbyte[num];
				for(int j=0;j<num;j++)
				{
					array[i].Recovery[j] = converter.ToInt8();
				}
				array[i].Param = new byte[num2];
				for(int j=0;j<num2;j++)
				{
					array[i].Param[j] = converter.ToUInt8();
				}
				array[i].Group = converter.ToUInt8();
				array[i].Icon = (CommonUICut)converter.ToInt32();
			}
			return array;
		}
	}

	/// <summary>
	/// Fixed table of Capacity and Money pairs built in code.
	/// </summary>
	public struct StorageExtendMoneyData
	{
		public short Capacity
		{
			get;
			set;
		}
		public int Money
		{
			get;
			set;
		}
		/// <summary>
		/// Seven entries. Every Capacity is 7, so they sum to 49. Money rises strictly from 1000 to
		/// 15000 and sums to 53500. As with the other static tables, readonly does not stop
		/// elements from being reassigned.
		/// </summary>
		public static readonly StorageExtendMoneyData[] sData = {
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 1000
		    },
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 2500
		    },
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 5000
		    },
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 8000
		    },
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 10000
		    },
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 12000
		    },
		    new StorageExtendMoneyData()
		    {
		        Capacity = 7, Money = 15000
		    }
		};
     }
 }
