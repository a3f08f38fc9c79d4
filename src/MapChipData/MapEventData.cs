using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel.MapChipData
{
    /// <summary>
    /// マップイベントの基本構造
    /// </summary>
    public class EventBaseData
    {
        /// <summary>
        /// イベントのタイプ
        /// </summary>
        public MapEventType Type { get; protected set; }

        /// <summary>
        /// イベントの座標
        /// </summary>
        public TilePos Pos { get; protected set; }

        /// <summary>
        /// マップイベントの基本構造の初期化
        /// </summary>
        /// <param name="type">イベントのタイプ</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public EventBaseData(MapEventType type, int x, int y)
        {
            this.Type = type;
            this.Pos = new TilePos(x,y);
        }
    }

    public class NpcSetData : EventBaseData
    {
        public NPCharacterID Id { get; protected set; }
        public NpcSetData(int x, int y, int id) : base(MapEventType.NPC , x,y)
        {
            this.Id = (NPCharacterID)id;
        }
    }

    /// <summary>
    /// マップ上に出現するオブジェクトのイベント処理
    /// </summary>
    public class ObjectSetData : EventBaseData
    {
        /// <summary>
        /// マップ上に出現するオブジェクトのオブジェクト番号
        /// </summary>
        public MapObjectID ObjectNo { get; protected set; }
        
        /// <summary>
        /// マップ上に出現するオブジェクトのイベント処理の初期化
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="objectNo">オブジェクト番号</param>
        public ObjectSetData(int x, int y, int objectNo) : base(MapEventType.Object,x,y)
        {
            this.ObjectNo = (MapObjectID)objectNo;
        }
    }

    /// <summary>
    /// マップの出口のイベント処理
    /// </summary>
    public class ExitData : EventBaseData
    {
        /// <summary>
        /// extreamMapなのか
        /// </summary>
        public bool IsGoOut { get; protected set; }

        /// <summary>
        /// 登場するフィールド番号
        /// </summary>
        public int MapNo { get; protected set; }

        /// <summary>
        /// 登場する出入り口番号
        /// </summary>
        public int EntranceNo { get; protected set; }

        /// <summary>
        /// マップの出口のイベント処理の初期化
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="mapno">登場するフィールド番号</param>
        /// <param name="entranceno">登場する出入り口番号</param>
        public ExitData(int x, int y, int mapno, int entranceno) : base(MapEventType.Exit, x, y)
        {
            // Map number 0 means leaving the map, not going to another field.
            IsGoOut = (mapno == 0);
            MapNo = mapno;
            EntranceNo = entranceno;
        }
    }

    /// <summary>
    /// 入口のイベント処理
    /// </summary>
    public class EntranceData : EventBaseData
    {
        /// <summary>
        /// 入口のイベント処理の番号
        /// </summary>
        public int No { get; protected set; }

        /// <summary>
        /// 入口のイベント処理の初期化
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="no">番号</param>
        public EntranceData(int x, int y, int no) : base(MapEventType.Entrance, x, y)
        {
            this.No = no;
        }
    }

    /// <summary>
    /// 足元で動くイベント
    /// </summary>
    public class OnEventData : EventBaseData
    {
        /// <summary>
        /// イベント番号
        /// </summary>
        public MapEventID EventNo { get; protected set; }
        /// <summary>
        /// パラメータ
        /// </summary>
        public int Parameter { get; protected set; }

        /// <summary>
        /// 足元で動くイベントの初期化
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="eventNo">イベント番号</param>
        /// <param name="parameter">パラメータ</param>
        public OnEventData(int x, int y, int eventNo, int parameter) : base(MapEventType.FootEvent, x, y)
        {
            this.EventNo = (MapEventID)eventNo;
            this.Parameter = parameter;
        }
    }

    /// <summary>
    /// 触って反応するイベント
    /// </summary>
    public class CheckEventData : EventBaseData
    {
        /// <summary>
        /// イベント番号
        /// </summary>
        public MapEventID EventNo { get; protected set; }

        /// <summary>
        /// パラメータ
        /// </summary>
        public int Parameter { get; protected set; }

        /// <summary>
        /// 触って反応するイベントの初期化
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="eventNo">イベント番号</param>
        /// <param name="parameter">パラメータ</param>
        public CheckEventData(int x, int y, int eventNo, int parameter) : base(MapEventType.FrontEvent, x, y)
        {
            this.EventNo = (MapEventID)eventNo;
            this.Parameter = parameter;
        }
    }

    /// <summary>
    /// エフェクト
    /// </summary>
    public class EffectEventData : EventBaseData
    {
        /// <summary>
        /// エフェクト番号
        /// </summary>
        public EffectID Id { get; protected set; }

        /// <summary>
        /// 座席の中心調整
        /// </summary>
        public TilePos Adjust { get; protected set; }

        /// <summary>
        /// エフェクトの初期化
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="id">エフェクト番号</param>
        /// <param name="adjustX">X座標の場合値が64余りがちなのでその余り値[0-31]</param>
        /// <param name="adjustY">Y座標の場合値が32余りがちなのでその余り値[0-31]</param>
        public EffectEventData(int x, int y, int id, int adjustX, int adjustY) : base(MapEventType.Effect, x, y )
        {
            // The stored id is one lower than the given one, so 1 becomes the first EffectID value
            // and 0 becomes -1.
            this.Id = (EffectID)(id - 1);
            // Adjust holds offsets within a tile, not tile numbers, though it uses TilePos.
            this.Adjust = new TilePos(adjustX,adjustY);
        }
    }
}
