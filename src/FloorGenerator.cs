/*
 * Builds a random tile floor by cutting the map into a grid of areas separated by five-tile gaps.
 * Each area holds either a room or a single branch point, and exits with corner joints link
 * neighbouring areas. Generate(FloorData) picks sizes and grid counts, then retries
 * Generate(width, height, divx, divy) until it returns true. That method chooses room areas,
 * optional merges, room rectangles and exits, regenerating exits until the best-connected group of
 * areas holds at least two rooms. BrushupExit then pairs exits, and only that group is painted
 * into TileMap and RoomList before CombineRoom, CreateWater and CreatePole run.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    public class FloorGenerator
    {
        /// <summary>
        /// Number of tiles left between neighbouring areas, both horizontally and vertically;
        /// SetDiv subtracts it per gap and the layout loop steps past it.
        /// </summary>
        private const int ROOM_MIN_SPAN = 5;
        /// <summary>
        /// Smallest side a room may have; the size checks in both Generate overloads require every
        /// area to be at least this long.
        /// </summary>
        private const int ROOM_MIN_LENGTH = 4;
        private const int AREA_MIN_LENGTH = 14;
        private const int AREA_SPAN_LENGTH = 1;
        /// <summary>
        /// Rows reserved above the first area row; the area grid starts at this y and the height
        /// budget subtracts it.
        /// </summary>
        private const int AREA_SPAN_UP_LENGTH = 3;
        private const int UPDOWN_PATH_CORNER_MIN = 4; //通路の最小長さ(角から角)
        private const int UPDOWN_TURN_ROAD_MIN = 9; //最初の通路と次の通路の最小距離

        public List<RoomData> RoomList { get { return _roomList; } }
        public TileType[,] TileMap { get { return _tileMap; } }

        /// <summary>
        /// Filled only with rooms of the largest connected group; CombineRoom replaces merged parts
        /// with one combined room.
        /// </summary>
        private List<RoomData> _roomList = new List<RoomData>();
        private TileType[,] _tileMap;
        private FloorData _data;
        /// <summary>
        /// Area-grid coordinates of the left area of a horizontal two-room merge; a negative
        /// coordinate means no merge.
        /// </summary>
        private TilePos _middleRoomW;
        /// <summary>
        /// Area-grid coordinates of the upper area of a vertical two-room merge; a negative
        /// coordinate means no merge.
        /// </summary>
        private TilePos _middleRoomH;
        /// <summary>
        /// Area-grid coordinates of the top-left area of a 2x2 room merge; a negative coordinate
        /// means no merge.
        /// </summary>
        private TilePos _largeRoom;
        /// <summary>
        /// Island id of the group with the most rooms; CombineRoom skips merges outside it.
        /// </summary>
        private int _maxIsland;
        private enum Dir { Up, Right, Down, Left }
        /// <summary>
        /// Count of Dir values, used to size the per-side flag arrays in JudgeCreateExit.
        /// </summary>
        private static readonly int DIR_NUM = System.Enum.GetValues(typeof(Dir)).Length;

        public FloorGenerator()
        {
        }

        /// <summary>
        /// Draws size and grid counts from the data ranges and shrinks them until each area can
        /// hold a minimum room, then loops until the inner Generate succeeds, so it only ever
        /// returns true.
        /// </summary>
        public bool Generate(FloorData data)
        {
            _data = data;

            int w, h, dw, dh;
            do
            {
                w = GetRand(data.WidthMin, data.WidthMax);
                h = GetRand(data.HeightMin, data.HeightMax);
                dw = GetRand(data.DivRowMin, data.DivRowMax);
                dh = GetRand(data.DivColumnMin, data.DivColumnMax);

                // Per-area width is the width minus a one-tile border on each side and the gaps,
                // divided by dw. Example: w = 20, dw = 3 gives (20 - 2 - 10) / 3 = 2, below 4, so
                // w is rebuilt.
                if (((w - 2 - (dw - 1) * ROOM_MIN_SPAN) / dw) < ROOM_MIN_LENGTH)
                {
                    while (true)
                    {
                        // Smallest width that fits dw areas: dw = 3 gives 2 + 10 + 12 = 24. If
                        // that exceeds WidthMax, dw drops and the loop tries again, e.g. dw = 2
                        // gives 15.
                        w = 2 + ((dw - 1) * ROOM_MIN_SPAN) + (ROOM_MIN_LENGTH * dw);
                        if (w <= data.WidthMax) break;
                        dw--;
                    }
                }
                // The height budget removes one bottom row and the AREA_SPAN_UP_LENGTH rows on top
                // before splitting into dh areas.
                if (((h - 1 - (AREA_SPAN_UP_LENGTH + (dh - 1) * ROOM_MIN_SPAN)) / dh) < ROOM_MIN_LENGTH)
                {
                    while (true)
                    {
                        // The leading ROOM_MIN_LENGTH equals the 1 + AREA_SPAN_UP_LENGTH reserved
                        // rows. Example: dh = 2 gives 4 + 5 + 8 = 17, and (17 - 1 - 8) / 2 = 4
                        // passes.
                        h = ROOM_MIN_LENGTH + ((dh - 1) * ROOM_MIN_SPAN) + (ROOM_MIN_LENGTH * dh);
                        if (h <= data.HeightMax) break;
                        dh--;
                    }
                }
            } while (!Generate(w, h, dw, dh));
            return true;
        }

        /// <summary>
        /// Returns false when the sizes cannot give every area a minimum room, or when BrushupExit
        /// rejects a room whose corridor cannot turn. All state built here lives in _tileMap,
        /// _areas and _roomList.
        /// </summary>
        public bool Generate(int width, int height, int divx, int divy)
        {
            if (((width - 2 - (divx - 1) * ROOM_MIN_SPAN) / divx) < ROOM_MIN_LENGTH ||
                ((height - 1 - (AREA_SPAN_UP_LENGTH + (divy - 1) * ROOM_MIN_SPAN)) / divy) < ROOM_MIN_LENGTH)
                return false;

            _tileMap = new TileType[width, height];
            _areas = new Area[divx, divy];
            int[] iAreaW;
            // Width minus the two border columns is shared among divx areas plus gaps.
            SetDiv(width - 2, divx, out iAreaW);
            int[] iAreaH;
            SetDiv(height - 1 - AREA_SPAN_UP_LENGTH, divy, out iAreaH);

            // 部屋を作る区画を最低2箇所は確定させる
            bool[,] isCreateRoom = new bool[divx, divy];

            int creatRoomCount = 0;

            int x, y;
            bool isCreate;
            for (y = 0; y < divy; y++)
            {
                for (x = 0; x < divx; x++)
                {
                    // Each area independently has a chance of rate 70 out of 100 to hold a room.
                    isCreate = JudgeRand(100, 70);
                    if (isCreate)
                    {
                        isCreateRoom[x, y] = isCreate;
                        creatRoomCount++;
                    }
                }
            }

            // Forces room areas until at least two exist, picking only areas not already chosen.
            if (creatRoomCount < 2)
            {
                int dif = 2 - creatRoomCount;
                while (0 < dif)
                {
                    x = GetRand(0, divx - 1);
                    y = GetRand(0, divy - 1);
                    if (isCreateRoom[x, y]) continue;
                    isCreateRoom[x, y] = true;
                    dif--;
                }
            }

            // 部屋を区画をまとめて作るなら作る
            CreateCombineRoom(isCreateRoom, divx, divy);


            // Areas are laid out row by row from x = 1 and y = AREA_SPAN_UP_LENGTH. This order
            // matters: SetRoomSize reads the area above and to the left, which must already exist.
            int readPosX, readPosY = AREA_SPAN_UP_LENGTH;
            for (y = 0; y < divy; y++)
            {
                readPosX = 1;
                for (x = 0; x < divx; x++)
                {
                    var m = _areas[x, y] = new Area();
                    m.rect.x = readPosX;
                    m.rect.y = readPosY;
                    m.rect.width = iAreaW[x];
                    m.rect.height = iAreaH[y];
                    m.isRoom = isCreateRoom[x, y];

                    // 部屋のリサイズ
                    if (m.isRoom)
                        SetRoomSize(x, y);

                    // Example: an area at x = 1 with width 5 puts the next area at x = 11, leaving
                    // a five-column gap.
                    readPosX += iAreaW[x] + ROOM_MIN_SPAN;
                }
                readPosY += iAreaH[y] + ROOM_MIN_SPAN;
            }

            // 出入り口情報をセットする
            for (y = 0; y < divy; y++)
            {
                for (x = 0; x < divx; x++)
                {
                    var m = _areas[x, y];
                    if (m.isRoom)
                    {
                        m.room = new RoomData();
                        // Exits are built row by row, left to right, so CreateExit can align an up
                        // exit with the down exit of the area above, which is already set.
                        var dir = JudgeCreateExit(m, x, y, 70);
                        CreateExit(x, y, dir);
                    }
                    else
                    {
                        // The branch point sits at least one tile inside the area's edge, so its
                        // four neighbouring exit tiles stay inside the area.
                        m.branch = new rVector2i(m.rect.x + GetRand(1, m.rect.width - 2), m.rect.y + GetRand(1, m.rect.height - 2));
                        CreateBranch(x, y);
                    }
                }
            }

            // One room count per island; islands never exceed the number of areas.
            int[] wCnt = new int[divx * divy];

            int maxIIdx;
            while (true)
            {
                // 孤島の数を調べる
                int isLandCnt = 0;
                for (y = 0; y < divy; y++)
                {
                    for (x = 0; x < divx; x++)
                    {
                        // Each area still unlabelled starts a new island. The starting call passes
                        // no direction, so SetIslandID does not require a matching exit there.
                        if (_areas[x, y].islandID < 0)
                        {
                            wCnt[isLandCnt] = SetIslandID(x, y, (Dir)(-1), isLandCnt);
                            isLandCnt++;
                        }
                    }
                }

                // 最大の孤島のものを選ぶ
                maxIIdx = 0;
                for (int i = 1; i < isLandCnt; i++)
                {
                    if (wCnt[maxIIdx] < wCnt[i])
                        maxIIdx = i;
                }

                // Stops once the largest island joins two or more rooms. Otherwise every exit is
                // regenerated below with a higher exit rate of 80.
                if (wCnt[maxIIdx] >= 2) // 部屋が2つ以上なら終了
                {
                    break;
                }

                // 孤島だらけだったら再度道作成を行ってヤンス
                for (readPosY = 0; readPosY < divy; readPosY++)
                {
                    for (readPosX = 0; readPosX < divx; readPosX++)
                    {
                        var m = _areas[readPosX, readPosY];
                        if (m.isRoom)
                        {
                            // Room exits are zeroed because CreateExit only writes the sides it
                            // chooses. Branch areas need no reset, since CreateBranch rewrites all
                            // eight points from the kept branch point.
                            m.jointUp = m.jointRight = m.jointLeft = m.jointDown = rVector2i.Zero;
                            m.exitUp = m.exitRight = m.exitLeft = m.exitDown = rVector2i.Zero;
                        }
                        // Labels must be cleared so the next pass counts islands from scratch.
                        m.islandID = -1;
                    }
                }

                for (y = 0; y < divy; y++)
                {
                    for (x = 0; x < divx; x++)
                    {
                        if (_areas[x, y].isRoom)
                        {
                            var dir = JudgeCreateExit(_areas[x, y], x, y, 80);
                            CreateExit(x, y, dir);
                        }
                        else
                        {
                            CreateBranch(x, y);
                        }
                    }
                }

                Array.Clear(wCnt, 0, wCnt.Length);
            }

            // 繋がっていない道を除去する&孤島に入っているものを除去
            _maxIsland = maxIIdx;
            // May fail when a room's up exit cannot be aligned with a short vertical corridor; the
            // caller then retries with new sizes.
            if(!BrushupExit())
            {
                return false;
            }

            // できあがった区画から値をtileMapにコピー
            for (y = 0; y < divy; y++)
            {
                for (x = 0; x < divx; x++)
                {
                    var a = _areas[x, y];
                    // Only areas in the largest island reach the map; rooms cut off from it are
                    // dropped.
                    if(a != null && a.islandID == maxIIdx)
                    {
                        // Branch areas keep an all-zero roomRect, so these loops do not run for
                        // them and their null room is never touched.
                        for (var iy = a.roomRect.y; iy < a.roomRect.y + a.roomRect.height; iy++)
                        {
                            for (var ix = a.roomRect.x; ix < a.roomRect.x + a.roomRect.width; ix++)
                            {
                                a.room.roomPosSet.Add(new TilePos(ix, iy));
                                _tileMap[ix, iy] = TileType.Land | TileType.Room;
                            }
                        }
                        // Only room areas carry RoomData, so only rooms are added to the list.
                        if (a.room != null)
                        {
                            a.room.roomRect = a.roomRect;
                            _roomList.Add(a.room);
                        }

                        // Neighbours are null at the grid edge; the exit checks below also need
                        // them.
                        var ua = 0 < y ? _areas[x, y - 1] : null;
                        var da = y + 1 < divy ? _areas[x, y + 1] : null;
                        var la = 0 < x ? _areas[x - 1, y] : null;
                        var ra = x + 1 < divx ? _areas[x + 1, y] : null;

                        // SW:右出入り口
                        if (ra != null && a.exitRight != rVector2i.Zero)
                        {
                            // The left and right joints share one column in the gap: jointRight.x
                            // = rect.x + width + 2 equals the right area's rect.x - 3. Only their
                            // rows may differ, so a vertical stretch between the two rows links
                            // them.
                            var wRightJoint = Math.Min(a.jointRight.y, ra.jointLeft.y);
                            var wRightJoint2 = Math.Max(a.jointRight.y, ra.jointLeft.y);
                            var iy = a.exitRight.y;
                            var ix = a.exitRight.x;
                            for (; ix <= a.jointRight.x; ix++)
                                _tileMap[ix, iy] |= TileType.Land;

                            if (ra.exitLeft != rVector2i.Zero)
                            {
                                // The loop left ix one past the joint column. Example: exitRight.x
                                // = 12 and jointRight.x = 14 paint 12..14, ix ends at 15 and steps
                                // back to 14 for the vertical stretch.
                                ix--;
                                for (iy = wRightJoint; iy <= wRightJoint2; iy++)
                                    _tileMap[ix, iy] |= TileType.Land;
                                iy = ra.exitLeft.y;
                                for (; ix <= ra.exitLeft.x; ix++)
                                    _tileMap[ix, iy] |= TileType.Land;
                            }
                        }
                        // SW:下出入り口
                        if (da != null && a.exitDown != rVector2i.Zero)
                        {
                            // Same scheme as the right side: the down and up joints share the
                            // middle row of the vertical gap, differing only in column.
                            var wDownJoint = Math.Min(a.jointDown.x, da.jointUp.x);
                            var wDownJoint2 = Math.Max(a.jointDown.x, da.jointUp.x);
                            var ix = a.exitDown.x;
                            var iy = a.exitDown.y;
                            for (; iy <= a.jointDown.y; iy++)
                                _tileMap[ix, iy] |= TileType.Land;

                            if (da.exitUp != rVector2i.Zero)
                            {
                                // Steps back onto the shared joint row after the loop overran it
                                // by one.
                                iy--;
                                for (ix = wDownJoint; ix <= wDownJoint2; ix++)
                                    _tileMap[ix, iy] |= TileType.Land;
                                ix = da.exitUp.x;
                                for (; iy <= da.exitUp.y; iy++)
                                    _tileMap[ix, iy] |= TileType.Land;
                            }
                        }
                        // SW:上出入り口
                        if (ua != null && a.exitUp != rVector2i.Zero)
                        {
                            // Paints only this area's stub up to its joint. The area above draws
                            // the rest from its down exit; tiles are OR-ed, so drawing a tile
                            // twice does no harm.
                            var ix = a.exitUp.x;
                            for (var iy = a.exitUp.y; a.jointUp.y <= iy; iy--)
                                _tileMap[ix, iy] |= TileType.Land;
                        }
                        // SW:左出入り口
                        if (la != null && a.exitLeft != rVector2i.Zero)
                        {
                            var iy = a.exitLeft.y;
                            for (var ix = a.exitLeft.x; a.jointLeft.x <= ix; ix--)
                                _tileMap[ix, iy] |= TileType.Land;
                        }

                        // The branch point itself is not covered by any exit stub, so it is
                        // painted here to join the four corridors.
                        if (!a.isRoom)
                            _tileMap[a.branch.x, a.branch.y] |= TileType.Land;
                    }
                }
            }

            // 部屋の出入り口をセットする
            for (y = 0; y < divy; y++)
            {
                for (x = 0; x < divx; x++)
                {
                    var a = _areas[x, y];
                    // Runs for every area with a room, whether or not it is in the largest island;
                    // an exit with a zero coordinate is treated as absent.
                    if (a.room != null)
                    {
                        if (a.exitUp.x != 0 && a.exitUp.y != 0)
                            a.room.gateList.Add(new TilePos(a.exitUp.x, a.exitUp.y));
                        if (a.exitLeft.x != 0 && a.exitLeft.y != 0)
                            a.room.gateList.Add(new TilePos(a.exitLeft.x, a.exitLeft.y));
                        if (a.exitRight.x != 0 && a.exitRight.y != 0)
                            a.room.gateList.Add(new TilePos(a.exitRight.x, a.exitRight.y));
                        if (a.exitDown.x != 0 && a.exitDown.y != 0)
                            a.room.gateList.Add(new TilePos(a.exitDown.x, a.exitDown.y));
                    }
                }
            }

            // Must follow the gate pass, because CombineRoom copies gate lists, and precede water
            // and poles, which read the final room list.
            CombineRoom();

            CreateWater();

            CreatePole();

            return true;
        }


        private int GetRand(int min, int max)
        {
            // All randomness goes through the shared game generator, so a floor depends on its
            // state when Generate is called.
            return GameMain.I.Random.Next(min, max);
        }

        private bool JudgeRand(int max, int rate)
        {
            // True when a draw from 0 to max - 1 falls below rate, so rate acts as a chance out of
            // max.
            return GetRand(0, max - 1) < rate;
        }

        // 区画を分割
        private void SetDiv(int len, int div, out int[] o)
        {
            // Splits len tiles into div areas with ROOM_MIN_SPAN gaps between them. Example: len =
            // 27 and div = 3 leave 17 after gaps, so each area gets 5 and one random area gets the
            // remaining 2, making 7.
            o = new int[div];

            len -= (div - 1) * ROOM_MIN_SPAN;

            int pw1min = len / div;

            for (int i = 0; i < o.Length; i++)
                o[i] = pw1min; // それぞれの区画に最低幅をセットする

            o[GetRand(0, div - 1)] += len - pw1min * div; // ランダムな区画にあまりを足す
        }

        // 部屋をリサイズする
        private void SetRoomSize(int x, int y)
        {
            // Picks a random room rectangle of at least ROOM_MIN_LENGTH inside the area. For
            // merged areas it then aligns the room with the neighbour above or to the left, which
            // must already be sized.
            var m = _areas[x, y];

            m.roomRect.width = GetRand(ROOM_MIN_LENGTH, m.rect.width);
            m.roomRect.height = GetRand(ROOM_MIN_LENGTH, m.rect.height);
            m.roomRect.x = m.rect.x + GetRand(0, m.rect.width - m.roomRect.width);
            m.roomRect.y = m.rect.y + GetRand(0, m.rect.height - m.roomRect.height);

            // 大部屋として作るフラグが立っていれば
            if ((_middleRoomH.x == x && _middleRoomH.y == (y - 1)) || (_largeRoom.x == x && _largeRoom.y == (y - 1)) || (_largeRoom.x == (x - 1) && _largeRoom.y == (y - 1)))
            {
                var t = _areas[x, y - 1];
                var rx = Alvanix.rLib.rMath.Min(m.roomRect.x, t.roomRect.x);
                var w2 = Alvanix.rLib.rMath.Max(m.roomRect.right, t.roomRect.right);
                m.roomRect.x = t.roomRect.x = rx;
                m.roomRect.width = t.roomRect.width = w2 - rx;
            }

            // The right area of a horizontal pair, or either right cell of a 2x2 merge, shares the
            // union of rows with its left neighbour.
            if ((_middleRoomW.x == (x - 1) && _middleRoomW.y == y) || (_largeRoom.x == (x - 1) && _largeRoom.y == y) || (_largeRoom.x == (x - 1) && _largeRoom.y == (y - 1)))
            {
                var t = _areas[x - 1, y];
                var ry = Alvanix.rLib.rMath.Min(m.roomRect.y, t.roomRect.y);
                var h2 = Alvanix.rLib.rMath.Max(m.roomRect.bottom, t.roomRect.bottom);
                m.roomRect.y = t.roomRect.y = ry;
                m.roomRect.height = t.roomRect.height = h2 - ry;
            }
        }

        // 部屋にあるゲートを作るかどうかの判定する
        private bool[] JudgeCreateExit(Area src, int x, int y, int rate)
        {
            // Rolls each side that has a neighbouring area at the given rate. Then, at most one
            // merge rule forces the sides facing the partner rooms open, so merged rooms are
            // always linked.
            var room = src.room;

            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            bool[] isCreate = new bool[DIR_NUM];

            if (0 < y) isCreate[(int)Dir.Up] = JudgeRand(100, rate);
            if (y < h - 1) isCreate[(int)Dir.Down] = JudgeRand(100, rate);
            if (0 < x) isCreate[(int)Dir.Left] = JudgeRand(100, rate);
            if (x < w - 1) isCreate[(int)Dir.Right] = JudgeRand(100, rate);

            // 大部屋を2個くっつけて作るフラグが立っていた場合は
            if (0 <= _middleRoomH.x && 0 <= _middleRoomH.y && (_middleRoomH.x == x && _middleRoomH.y == y))
                isCreate[(int)Dir.Down] = true;  // 下に出すように接続する
            else if (0 <= _middleRoomH.x && 0 <= _middleRoomH.y && (_middleRoomH.x == x && _middleRoomH.y == (y - 1)))
                isCreate[(int)Dir.Up] = true;  // 上に出すように接続する
            else if (0 <= _middleRoomW.x && 0 <= _middleRoomW.y && (_middleRoomW.x == x && _middleRoomW.y == y))
                isCreate[(int)Dir.Right] = true;  // 画面右を下手に出すように接続する
            else if (0 <= _middleRoomW.x && 0 <= _middleRoomW.y && (_middleRoomW.x == (x - 1) && _middleRoomW.y == y))
                isCreate[(int)Dir.Left] = true;  // 画面左を下手に出すように接続する
            else if (0 <= _largeRoom.x && 0 <= _largeRoom.y && (_largeRoom.x == x && _largeRoom.y == y))
                isCreate[(int)Dir.Right] = isCreate[(int)Dir.Down] = true; // 左上部分なので、右と下を出すようにフラグを立てる
            else if (0 <= _largeRoom.x && 0 <= _largeRoom.y && (_largeRoom.x == (x - 1) && _largeRoom.y == y))
                isCreate[(int)Dir.Left] = true; // 右上部分なので、左を出すようにフラグを立てる
            else if (0 <= _largeRoom.x && 0 <= _largeRoom.y && (_largeRoom.x == x && _largeRoom.y == (y - 1)))
                isCreate[(int)Dir.Up] = true; // 左下部分なので、上を出すようにフラグを立てる
            else if (0 <= _largeRoom.x && 0 <= _largeRoom.y && (_largeRoom.x == (x - 1) && _largeRoom.y == (y - 1)))
                isCreate[(int)Dir.Up] = isCreate[(int)Dir.Left] = true; // 右下部分なので、上と左を出すようにフラグを立てる

            return isCreate;
        }

        // 枝道を作る
        private void CreateBranch(int x, int y)
        {
            // Makes a crossroads from the branch point: each exit is the tile beside it, and each
            // joint keeps the exit's line but moves to the middle of the gap.
            var m = _areas[x, y];

            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            m.exitUp =
              m.exitDown =
              m.exitLeft =
              m.exitRight =
              m.jointUp =
              m.jointDown =
              m.jointLeft =
              m.jointRight = m.branch;

            m.exitUp.y--;
            m.exitDown.y++;
            m.exitLeft.x--;
            m.exitRight.x++;

            // Gap rows run from rect.y - 5 to rect.y - 1, so rect.y - 3 is the middle row. The
            // area above computes the same row as its own down joint.
            m.jointUp.y = m.rect.y - 2 - 1;
            m.jointDown.y = m.rect.y + m.rect.height + 2;
            m.jointRight.x = m.rect.x + m.rect.width + 2;
            m.jointLeft.x = m.rect.x - 2 - 1;

            // Sides on the grid edge have no neighbour and are zeroed, which marks them as absent.
            if (y == 0) m.jointUp = m.exitUp = rVector2i.Zero;
            if (y == h - 1) m.jointDown = m.exitDown = rVector2i.Zero;
            if (x == 0) m.jointLeft = m.exitLeft = rVector2i.Zero;
            if (x == w - 1) m.jointRight = m.exitRight = rVector2i.Zero;
        }

        // 出入り口を作る
        private int CreateExit(int x, int y, bool[] isCreate)
        {
            // Places an exit on the rim of the room for every requested side and returns how many
            // sides were requested.
            var m = _areas[x, y];
            int res = 0;
            var room = m.room;

            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            if (isCreate[(int)Dir.Up])
            {
                var ua = _areas[x, y - 1];
                // 上の部屋との距離が十分あれば出入り口の位置を自由に決める
                if (UPDOWN_TURN_ROAD_MIN <= m.roomRect.y - ua.roomRect.bottom - 1)
                {
                    m.exitUp = new rVector2i(m.roomRect.x + GetRand(0, m.roomRect.width - 1), m.roomRect.y - 1);
                    m.jointUp = new rVector2i(m.exitUp.x, m.rect.y - 2 - 1);
                }
                else
                {
                    // With a short gap, the column is taken from the upper area's down exit so the
                    // corridor runs straight. A zero column means that exit is absent, and this
                    // side stays closed though it is still counted.
                    var joint = ua.exitDown.x;
                    if(joint != 0)
                    {
                        // 通路が部屋の外にあったら部屋を広げる
                        if (joint < m.roomRect.x)
                            m.roomRect.x = joint;
                        // Moves the room's left edge to that column, or stretches its width to
                        // reach it, so the exit lies on the room's rim.
                        if (m.roomRect.right <= joint)
                            m.roomRect.width = joint - m.roomRect.x + 1;

                        m.exitUp = new rVector2i(joint, m.roomRect.y - 1);
                        m.jointUp = new rVector2i(m.exitUp.x, m.rect.y - 2 - 1);
                    }
                }
                res++;
            }
            if (isCreate[(int)Dir.Down])
            {
                // Row roomRect.y + height is the first row below the room.
                m.exitDown = new rVector2i(m.roomRect.x + GetRand(0, m.roomRect.width - 1), m.roomRect.y + m.roomRect.height);
                m.jointDown = new rVector2i(m.exitDown.x, m.rect.y + m.rect.height + 2);

                res++;
            }
            if (isCreate[(int)Dir.Left])
            {
                m.exitLeft = new rVector2i(m.roomRect.x - 1, m.roomRect.y + GetRand(0, m.roomRect.height - 1));
                m.jointLeft = new rVector2i(m.rect.x - 2 - 1, m.exitLeft.y);

                res++;
            }
            if (isCreate[(int)Dir.Right])
            {
                m.exitRight = new rVector2i(m.roomRect.x + m.roomRect.width, m.roomRect.y + GetRand(0, m.roomRect.height - 1));
                m.jointRight = new rVector2i(m.rect.x + m.rect.width + 2, m.exitRight.y);

                res++;
            }
            return res;
        }

        //出入り口の整理整頓を行う
        private bool BrushupExit()
        {
            // Makes exits agree pairwise across neighbours, then enforces corridor length limits.
            // Returns false only when a room's up exit cannot be aligned.
            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            //横整理
            for (int y = 0; y < h; y++)
            {
                // First pass clears left exits whose left neighbour has no right exit. The second
                // pass clears right exits facing a cleared left exit, so after both passes every
                // horizontal pair is both set or both zero.
                for (int x = 1; x < w; x++)
                {
                    var a = _areas[x, y];
                    var la = _areas[x - 1, y];

                    if (la.exitRight == rVector2i.Zero)
                        a.exitLeft = rVector2i.Zero;
                }
            }
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w - 1; x++)
                {
                    var a = _areas[x, y];
                    var ra = _areas[x + 1, y];

                    if (ra.exitLeft == rVector2i.Zero)
                        a.exitRight = rVector2i.Zero;
                }
            }

            //縦整理
            for (int y = 1; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    var a = _areas[x, y];
                    var ua = _areas[x, y - 1];

                    if (a.exitUp != rVector2i.Zero && ua.exitDown != rVector2i.Zero)
                    {
                        // Counts the rows the vertical corridor spans. Example: exitDown.y = 12
                        // and exitUp.y = 18 give 7, too short to turn, so the columns must match.
                        if (a.exitUp.y - ua.exitDown.y + 1 < UPDOWN_TURN_ROAD_MIN && a.exitUp.x != ua.exitDown.x)
                        {
                            // A branch area can move its crossroads onto the upper exit's column
                            // and rebuild; a room cannot, so generation fails.
                            if (!a.isRoom)
                            {
                                a.branch.x = ua.exitDown.x;
                                CreateBranch(x, y);
                            }
                            else
                            {
                                return false;
                            }
                        }

                        // The corner row is shared with the area above, so both joints move
                        // together to keep at least UPDOWN_PATH_CORNER_MIN rows from the up exit.
                        if (a.exitUp.y - a.jointUp.y < UPDOWN_PATH_CORNER_MIN) // 角までの通路の長さを確保する
                            a.jointUp.y = ua.jointDown.y = a.exitUp.y - UPDOWN_PATH_CORNER_MIN;
                    }

                    // 閉じていたら上下の出入り口を消す
                    if (ua.exitDown == rVector2i.Zero) a.exitUp = rVector2i.Zero;
                }
            }

            for (int y = 0; y < h - 1; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    var a = _areas[x, y];
                    var da = _areas[x, y + 1];

                    // Same rule from the upper side: the shared corner row is pushed down to keep
                    // the down stub long enough.
                    if (a.exitDown != rVector2i.Zero && da.exitUp != rVector2i.Zero)
                        if (a.jointDown.y - a.exitDown.y < UPDOWN_PATH_CORNER_MIN) a.jointDown.y = da.jointUp.y = a.exitDown.y + UPDOWN_PATH_CORNER_MIN;

                    // 閉じていたら上下の出入り口を消す
                    if (da.exitUp == rVector2i.Zero) a.exitDown = rVector2i.Zero;
                }
            }
            return true;
        }

        /// <summary>
        /// Working state for one grid cell, holding either a room or a branch crossroads.
        /// </summary>
        private class Area
        {
            public RoomData room = null;
            /// <summary>
            /// The whole cell in tile coordinates; the room is placed within it.
            /// </summary>
            public rRecti rect = new rRecti(0, 0, 0, 0);
            /// <summary>
            /// Room rectangle; it stays all zero for branch areas.
            /// </summary>
            public rRecti roomRect = new rRecti(0, 0, 0, 0);
            public bool isRoom = false;

            /// <summary>
            /// Tile just outside the room, or beside the branch point, on each side; a zero vector
            /// means the side has no exit.
            /// </summary>
            public rVector2i exitUp = rVector2i.Zero;
            public rVector2i exitRight = rVector2i.Zero;
            public rVector2i exitDown = rVector2i.Zero;
            public rVector2i exitLeft = rVector2i.Zero;

            /// <summary>
            /// Corner point in the middle of the gap where this side's corridor meets the
            /// neighbour's.
            /// </summary>
            public rVector2i jointUp = rVector2i.Zero;
            public rVector2i jointRight = rVector2i.Zero;
            public rVector2i jointDown = rVector2i.Zero;
            public rVector2i jointLeft = rVector2i.Zero;

            /// <summary>
            /// Crossroads tile for areas without a room.
            /// </summary>
            public rVector2i branch = rVector2i.Zero;

            /// <summary>
            /// Connected-group label; -1 means not yet reached.
            /// </summary>
            public int islandID = -1;
        }
        private Area[,] _areas = null;
        /// <summary>
        /// Flood-fills one island label from (x, y) and returns how many rooms it reached. dir is
        /// the step taken to get here, and it decides which exit must exist on this side.
        /// </summary>
        private int SetIslandID(int x, int y, Dir dir, int id)
        {
            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            if (x < 0 || w <= x || y < 0 || h <= y) return 0;

            Area src = _areas[x, y];
            // Already labelled areas stop the walk, which also keeps cycles in the grid from
            // recursing forever.
            if (0 <= src.islandID) return 0;

            // The default of One lets the first call, made with no direction, pass the exit test
            // below.
            rVector2i exit = rVector2i.One;
            // Moving up enters this area from below, so it needs a down exit. A link counts only
            // when both sides have exits.
            if (dir == Dir.Up) exit = src.exitDown;
            else if (dir == Dir.Down) exit = src.exitUp;
            else if (dir == Dir.Right) exit = src.exitLeft;
            else if (dir == Dir.Left) exit = src.exitRight;
            if (exit == rVector2i.Zero) return 0;

            // Branch areas join islands but add no rooms to the count.
            var ret = src.isRoom ? 1 : 0;
            src.islandID = id;

            if (src.exitLeft != rVector2i.Zero)
                ret += SetIslandID(x - 1, y, Dir.Left, id);
            if (src.exitRight != rVector2i.Zero)
                ret += SetIslandID(x + 1, y, Dir.Right, id);
            if (src.exitUp != rVector2i.Zero)
                ret += SetIslandID(x, y - 1, Dir.Up, id);
            if (src.exitDown != rVector2i.Zero)
                ret += SetIslandID(x, y + 1, Dir.Down, id);

            return ret;
        }

        // 水溜まりを作る
        private void CreateWater()
        {
            // Adds at most two pools and two sets of single water tiles, visiting rooms in list
            // order. Each room gets at most one of the two kinds.
            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            int maxFieldWaterCount = 2;
            int maxTileWaterCount = 2;
            int fwc = 0, twc = 0;
            foreach (var room in _roomList)
            {
                if (maxFieldWaterCount <= fwc && maxTileWaterCount <= twc) break;

                //場水溜まりを作成するか・置数の最大値をオーバーしないか
                if (fwc < maxFieldWaterCount && 5 <= room.roomRect.width && 5 <= room.roomRect.height
                    && JudgeRand(100, _data.WaterBlockRate))
                {
                    // Pool sides start at 2, and the offsets start at 1, so a pool begins at least
                    // one tile in from the room's left and top edges; rooms of 5x5 or more leave
                    // room for that.
                    var ww = GetRand(2, room.roomRect.width - 2);
                    var wh = GetRand(2, room.roomRect.Height - 2);
                    var wx = room.roomRect.x + GetRand(1, room.roomRect.width - ww - 1);
                    var wy = room.roomRect.y + GetRand(1, room.roomRect.Height - wh - 1);
                    for (var iy = 0; iy < wh; iy++)
                        for (var ix = 0; ix < ww; ix++)
                            _tileMap[wx + ix, wy + iy] = TileType.Water;
                    fwc++;
                }
                else if (twc < maxTileWaterCount && 4 <= room.roomRect.width && 4 <= room.roomRect.height && JudgeRand(99, _data.WaterTileRate))
                {
                    var wcnt = GetRand(1, 4);
                    for (var i = 0; i < wcnt; i++)
                    {
                        var wx = room.roomRect.x + GetRand(1, room.roomRect.width - 2);
                        var wy = room.roomRect.y + GetRand(1, room.roomRect.Height - 2);
                        // A single water tile is placed only where all eight neighbours still
                        // carry Land, so it never touches a pool or another placed tile. Failed
                        // picks are simply skipped.
                        if (_tileMap[wx - 1, wy - 1].HasFlag(TileType.Land)
                            && _tileMap[wx - 1, wy - 0].HasFlag(TileType.Land)
                            && _tileMap[wx - 1, wy + 1].HasFlag(TileType.Land)
                            && _tileMap[wx - 0, wy - 1].HasFlag(TileType.Land)
                            && _tileMap[wx - 0, wy + 1].HasFlag(TileType.Land)
                            && _tileMap[wx + 1, wy - 1].HasFlag(TileType.Land)
                            && _tileMap[wx + 1, wy - 0].HasFlag(TileType.Land)
                            && _tileMap[wx + 1, wy + 1].HasFlag(TileType.Land))
                        {
                            _tileMap[wx - 0, wy - 0] = TileType.Water | TileType.Room;
                        }
                    }
                    // Counts one set per room, however many of its tiles were placed.
                    twc++;
                }

                // 生成条件が満たされたら処理を終了
                if (maxFieldWaterCount <= fwc && maxTileWaterCount <= twc) break;
            }
        }

        // 柱を作る
        private void CreatePole()
        {
            // Puts a few single wall tiles in at most two rooms, after water, so the neighbour
            // test also avoids water tiles that lack Land.
            int w = _areas.GetLength(0), h = _areas.GetLength(1);

            int max = 2;
            int pwc = 0;
            foreach (var room in _roomList)
            {
                if (max <= pwc) break;

                //柱を作成するか・置数の最大値をオーバーしないか
                if (pwc < max && 4 <= room.roomRect.width && 4 <= room.roomRect.height
                    && JudgeRand(99, _data.PoleRate))
                {
                    var wcnt = GetRand(1, 4);
                    for (var i = 0; i < wcnt; i++)
                    {
                        var wx = room.roomRect.x + GetRand(1, room.roomRect.width - 2);
                        var wy = room.roomRect.y + GetRand(1, room.roomRect.Height - 2);
                        // Same eight-neighbour Land test as the water tiles; the picked tile lies
                        // at least one tile inside the room, so every neighbour is within it.
                        if (_tileMap[wx - 1, wy - 1].HasFlag(TileType.Land)
                            && _tileMap[wx - 1, wy - 0].HasFlag(TileType.Land)
                            && _tileMap[wx - 1, wy + 1].HasFlag(TileType.Land)
                            && _tileMap[wx - 0, wy - 1].HasFlag(TileType.Land)
                            && _tileMap[wx - 0, wy + 1].HasFlag(TileType.Land)
                            && _tileMap[wx + 1, wy - 1].HasFlag(TileType.Land)
                            && _tileMap[wx + 1, wy - 0].HasFlag(TileType.Land)
                            && _tileMap[wx + 1, wy + 1].HasFlag(TileType.Land))
                        {
                            _tileMap[wx - 0, wy - 0] = TileType.Wall;
                        }
                    }
                    pwc++;
                }

                if (max <= pwc) break;
            }
        }

        // 部屋をブチ抜くのだ
        private void CreateCombineRoom(bool[,] isCreateRoom, int divx, int divy)
        {
            // Resets all three anchors on each run. JudgeCreateExit and CombineRoom treat a
            // negative coordinate as no merge, while SetRoomSize compares against x - 1 and y - 1
            // without that check, so the reset value must stay below -1.
            _middleRoomH = _middleRoomW = _largeRoom = TilePos.OneMinus * 5;

            if (JudgeRand(100, _data.MiddleRoom))
            {
                // At most one kind of merge happens per floor. A horizontal pair draws x up to
                // divx-2 so that the partner column exists; a grid one area wide or high takes the
                // direction that has one.
                if (1 < divx && (divy == 1 || GetRand(0, 1) == 0)) // 横につなげる
                {
                    // The left area is drawn up to divx - 2 so that its right partner exists.
                    _middleRoomW.x = (short)GetRand(0, divx - 2);
                    _middleRoomW.y = (short)GetRand(0, divy - 1);

                    // Both merged areas are forced to hold rooms, whatever the earlier roll gave.
                    isCreateRoom[_middleRoomW.x, _middleRoomW.y] = true;
                    isCreateRoom[_middleRoomW.x + 1, _middleRoomW.y] = true;
                }
                else  // 縦につなげる
                {
                    _middleRoomH.x = (short)GetRand(0, divx - 1);
                    // The upper area is drawn up to divy - 2 so that the lower partner exists.
                    _middleRoomH.y = (short)GetRand(0, divy - 2);

                    isCreateRoom[_middleRoomH.x, _middleRoomH.y] = true;
                    isCreateRoom[_middleRoomH.x, _middleRoomH.y + 1] = true;
                }
            }
            else if (1 < divx && 1 < divy && JudgeRand(100, _data.LargeRoom))
            {
                // A 2x2 merge is tried only when no pair merge was chosen, and only on grids at
                // least two areas wide and high.
                _largeRoom.x = (short)GetRand(0, divx - 2);
                _largeRoom.y = (short)GetRand(0, divy - 2);

                isCreateRoom[_largeRoom.x, _largeRoom.y] = true;
                isCreateRoom[_largeRoom.x + 1, _largeRoom.y] = true;
                isCreateRoom[_largeRoom.x, _largeRoom.y + 1] = true;
                isCreateRoom[_largeRoom.x + 1, _largeRoom.y + 1] = true;
            }
        }

        // 部屋作って
        private void CombineRoom()
        {
            // Replaces the rooms chosen by CreateCombineRoom with one room covering their bounding
            // rectangle, including the gap tiles between them. Nothing is done when there is no
            // merge or when the anchor area is outside the largest island, since its rooms were
            // never listed.
            int x, y, dx, dy;
            int ax, ay;

            // 結合する部屋情報
            List<RoomData> combinesRooms = new List<RoomData>();

            int w = _areas.GetLength(0), h = _areas.GetLength(1);
            // どこの部屋とどこの部屋を結合するか特定する
            if (0 <= _middleRoomW.x && 0 <= _middleRoomW.y)
            {
                ax = _middleRoomW.x;
                ay = _middleRoomW.y;
                if (_areas[ax, ay].islandID != _maxIsland) return;
                x = _areas[ax, ay].roomRect.x;
                dx = _areas[ax + 1, ay].roomRect.right;
                // SetRoomSize already gave the pair the same rows, so the rectangle spans from the
                // left room's left edge to the right room's right edge.
                y = Alvanix.rLib.rMath.Min(_areas[ax, ay].roomRect.y, _areas[ax + 1, ay].roomRect.y);
                dy = Alvanix.rLib.rMath.Max(_areas[ax, ay].roomRect.bottom, _areas[ax + 1, ay].roomRect.bottom);

                _areas[ax, ay].room.roomRect = _areas[ax, ay].roomRect;
                _areas[ax + 1, ay].room.roomRect = _areas[ax + 1, ay].roomRect;

                combinesRooms.Add(_areas[ax, ay].room);
                combinesRooms.Add(_areas[ax + 1, ay].room);
            }
            else if (0 <= _middleRoomH.x && 0 <= _middleRoomH.y)
            {
                ax = _middleRoomH.x;
                ay = _middleRoomH.y;
                if (_areas[ax, ay].islandID != _maxIsland) return;
                y = _areas[ax, ay].roomRect.y;
                dy = _areas[ax, ay + 1].roomRect.bottom;
                x = Alvanix.rLib.rMath.Min(_areas[ax, ay].roomRect.x, _areas[ax, ay + 1].roomRect.x);
                dx = Alvanix.rLib.rMath.Max(_areas[ax, ay].roomRect.right, _areas[ax, ay + 1].roomRect.right);

                _areas[ax, ay].room.roomRect = _areas[ax, ay].roomRect;
                _areas[ax, ay + 1].room.roomRect = _areas[ax, ay + 1].roomRect;

                combinesRooms.Add(_areas[ax, ay].room);
                combinesRooms.Add(_areas[ax, ay + 1].room);
            }
            else if (0 <= _largeRoom.x && 0 <= _largeRoom.y)
            {
                ax = _largeRoom.x;
                ay = _largeRoom.y;
                if (_areas[ax, ay].islandID != _maxIsland) return;

                // Bounds come from the outer cells: the left column for x, the right column for
                // the right end, the top row for y and the bottom row for the bottom.
                x = Alvanix.rLib.rMath.Min(_areas[ax, ay].roomRect.x, _areas[ax, ay + 1].roomRect.x);
                dx = Alvanix.rLib.rMath.Max(_areas[ax + 1, ay].roomRect.right, _areas[ax + 1, ay + 1].roomRect.right);
                y = Alvanix.rLib.rMath.Min(_areas[ax, ay].roomRect.y, _areas[ax + 1, ay].roomRect.y);
                dy = Alvanix.rLib.rMath.Max(_areas[ax, ay + 1].roomRect.bottom, _areas[ax + 1, ay + 1].roomRect.bottom);

                _areas[ax, ay].room.roomRect = _areas[ax, ay].roomRect;
                _areas[ax + 1, ay].room.roomRect = _areas[ax + 1, ay].roomRect;
                _areas[ax, ay + 1].room.roomRect = _areas[ax, ay + 1].roomRect;
                _areas[ax + 1, ay + 1].room.roomRect = _areas[ax + 1, ay + 1].roomRect;

                combinesRooms.Add(_areas[ax, ay].room);
                combinesRooms.Add(_areas[ax + 1, ay].room);
                combinesRooms.Add(_areas[ax, ay + 1].room);
                combinesRooms.Add(_areas[ax + 1, ay + 1].room);
            }
            else
                return;

            // 結合を行う
            RoomData room = new RoomData();
            // dx and dy are exclusive ends, so the loops cover dx - x by dy - y tiles, the same
            // size the merged roomRect gets.
            for (int iy = y; iy < dy; iy++)
            {
                for (int ix = x; ix < dx; ix++)
                {
                    _tileMap[ix, iy] = TileType.Land | TileType.Room;
                    room.roomPosSet.Add(new TilePos(ix, iy));
                }
            }

            foreach(var cr in combinesRooms)
            {
                // Gates that now fall inside the merged tiles, such as the exits facing across the
                // gap, are dropped; the outer gates are kept.
                var bonds = from p in cr.gateList where !room.roomPosSet.Contains(p) select p;
                foreach(var it in bonds)
                {
                    room.gateList.Add(it);
                }
                // The parts are removed and the merged room is appended, so it is listed last.
                _roomList.Remove(cr);
            }

            // 要素化
            room.roomRect = new rRecti(x, y, dx - x, dy - y);
            _roomList.Add(room);
        }

        /// <summary>
        /// The attribute means calls to this method are compiled only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void PrintRoom()
        {
            int w = _areas.GetLength(0), h = _areas.GetLength(1);
            // デバッグ出力
            for (int iy = 0; iy < h; iy++)
            {
                for (int ix = 0; ix < w; ix++)
                {
                    var m = _areas[ix, iy];
                    var mb = new StringBuilder();
                    // Formats one line per area: branches show all four exits and joints, rooms
                    // show the room rectangle and each exit with both coordinates nonzero.
                    mb.Append(string.Format("\tArea({0},{1})\t", ix, iy));
                    if (!m.isRoom)
                    {
                        mb.Append(string.Format("Branch:{0}, {1}, {2}, {3}\n", m.exitUp, m.exitRight, m.exitDown, m.exitLeft));
                        mb.Append(string.Format("\t\t{0}, {1}, {2}, {3}", m.jointUp, m.jointRight, m.jointDown, m.jointLeft));
                    }
                    else
                    {
                        mb.Append(string.Format("Room:{0}", m.roomRect));
                        if (m.exitUp.x != 0 && m.exitUp.y != 0)
                            mb.Append(string.Format("Up:{0}, {1} ", m.exitUp, m.jointUp));
                        if (m.exitDown.x != 0 && m.exitDown.y != 0)
                            mb.Append(string.Format("Dn:{0}, {1} ", m.exitDown, m.jointDown));
                        if (m.exitLeft.x != 0 && m.exitLeft.y != 0)
                            mb.Append(string.Format("Lt:{0}, {1} ", m.exitLeft, m.jointLeft));
                        if (m.exitRight.x != 0 && m.exitRight.y != 0)
                            mb.Append(string.Format("Rt:{0}, {1} ", m.exitRight, m.jointRight));
                    }
                }
            }
        }
    }
}
