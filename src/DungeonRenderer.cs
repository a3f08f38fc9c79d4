/*
 * Builds one static mesh for a tile dungeon map and draws it with the sprite colour shader. Create
 * classifies every tile into a sprite-sheet chip and a depth rank from its four neighbours. Wall
 * faces are written back into the rows above, and tiles boxed in on all four sides are recorded as
 * poles that get three extra stacked quads. It then fills positions, texture coordinates, indices
 * and colours for one quad per tile plus the pole quads, and binds them to a vertex buffer.
 * MapchipTexture must be assigned before Create; Render draws only after Create has bound a
 * buffer, and Dispose releases that buffer.
 */
using Alvanix.rLib;
using System;

namespace JaldaVel
{
	public class DungeonRenderer : IDungeonRenderer
	{
		public const int DEPTH_FIELD = -5000;			// 奥行き最奥(マップ)
		public const int DEPTH_ENEMY = DEPTH_FIELD;		// 奥行き一つ外側(敵キャラ)
		public const float DEPTH_ITEM = DEPTH_FIELD - 5;		// 奥行き一つ外側(アイテム)
		public const float DEPTH_SHADOW = DEPTH_ITEM - 0.5f;	// 影はアイテムの直下に表示
		public const int DEPTH_PLAYER = -1000;			// 奥行き二つ外側(プレイヤー)
		public const int DEPTH_BATTLEPANEL = -110;		// プレイヤーよりも手前側(UI要素)
		public const int DEPTH_MINIMAP = -150;			// プレイヤーよりも手前側(UI要素)
		public const int DEPTH_UI = -100;				// プレイヤーよりも手前側(UI要素)

		/// <summary>
		/// The order is the sheet layout: Create takes index % 8 as the column and index / 8 as the
		/// row of 48-pixel cells. For example Land (26) reads column 2, row 3. Inserting or moving
		/// a member shifts every later chip's cell.
		/// </summary>
		private enum ChipType
		{
			// 外壁のチップ
			OuterWall_UpperLeft,
			OuterWall_Upper,
			OuterWall_UpperRight,

			InnerWall_LeftEnd1,
			InnerWall_RightEnd1,

			Water_UpperLeft,
			Water_Upper,
			Water_UpperRight,

			OuterWall_Left,
			OuterWall_Center,
			OuterWall_Right,

			InnerWall_LeftEnd2,
			InnerWall_RightEnd2,

			Water_Left,
			Water_Center,
			Water_Right,

			OuterWall_LowerLeft,
			OuterWall_Lower,
			OuterWall_LowerRight,

			InnerWall_BothSidesEnd1,
			InnerWall_Center1,

			Water_LowerLeft,
			Water_Lower,
			Water_LowerRight,

			OuterWall_LowerRightCorner,
			OuterWall_LowerLeftCorner,

			Land,
			InnerWall_BothSidesEnd2,
			InnerWall_Center2,

			Water_OneGrid,

			NoneImage01,
			NoneImage02,

			OuterWall_UpperRightCorner,
			OuterWall_UpperLeftCorner,

			Pole_1,
			Pole_2,
			Pole_3,

			Max
		}

		/// <summary>
		/// A rank per tile that Create turns into a Z offset: OuterWallDepth +4, InnerWallDepth1
		/// +2, InnerWallDepth2 +1, LandDepth -9999.
		/// </summary>
		private enum ChipDepth : int
		{
			LandDepth = 0,
			InnerWallDepth1	= 1,
			InnerWallDepth2	= 2,
			OuterWallDepth = 3,

			Max = 4,
		}

		/// <summary>
		/// Indices into the per-tile neighbour flags in Create.
		/// </summary>
		private enum CheckDirect : int {
			Left = 0,
			Up	= 1,
			Right = 2,
			Down = 3,

			Max = 4,
		}

		public const int MAPCHIP_X_NUM			= 8;		// マップチップ画像の横方向の数
		public const float MAPCHIP_SIZE		= 24;

		private DungeonMapData _map;
		private DungeonCharacterManager _charaManager;
		/// <summary>
		/// The chip chosen for each tile, indexed [x, y]; filled by Create and cleared by Dispose.
		/// </summary>
		private ChipType[,] TileChips{ get; set; }
		private ChipDepth[,] TileDepth{ get; set; }
		public rTexture MapchipTexture{ get; set; }

		/// <summary>
		/// The whole map mesh. It stays null until Create binds it and becomes null again after
		/// Dispose, and Render skips drawing while it is null.
		/// </summary>
		private rVerticesBuffer<rVerticesP3TC> _fieldVB;
		
		private rShader _shader;

		public DungeonRenderer(DungeonMapData map, DungeonCharacterManager cm)
		{
			_shader		= rGraphics.I.SpriteColorShader; 
			_map		= map;
			_charaManager = cm;
		}

		~DungeonRenderer()
		{
		}

		public void Create()
		{
			// With no map nothing is built and _fieldVB stays null, so Render draws nothing.
			if( _map == null ){
				return;
			}

			MapchipTexture.SetFilter( rTextureFilterMode.Point, rTextureFilterMode.Point, rTextureFilterMode.Point );

			TileChips = new ChipType[_map.Width, _map.Height];
			TileDepth = new ChipDepth[_map.Width, _map.Height];
			
			// Reused for every tile; each branch writes all four entries before reading any, so no
			// value carries over from the previous tile.
			bool[] checkFlags = new bool[(int)CheckDirect.Max];

			// Capacity is PoleNum. Any pole found beyond that still becomes a land tile but gets
			// no extra quads.
			int[] poleX = new int[_map.PoleNum];
			int[] poleY = new int[_map.PoleNum];

			int poleIndex = 0;

			for (int y = 0; y < _map.Height; y++)
			{
				for (int x = 0; x < _map.Width; x++)
				{
					TileType currentTile = _map.Tiles[x, y];

					// Land is tested first, so a tile flagged both Land and Water is treated as
					// land.
					if (currentTile.HasFlag(TileType.Land))
					{
						TileChips[x, y] = ChipType.Land;
						TileDepth[x, y] = ChipDepth.LandDepth;
					}
					else if (currentTile.HasFlag(TileType.Water))
					{
						// For water, a flag is set where the neighbour exists and is not water. A
						// neighbour past the map edge counts as water, so no shore is drawn along
						// the border.
						bool waterExists = false;

						if (0 < x && (_map.Tiles[x - 1, y].HasFlag(TileType.Water) == false))
						{
							waterExists = true;
							checkFlags[(int)CheckDirect.Left] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Left] = false;
						}

						if (0 < y && (_map.Tiles[x, y - 1].HasFlag(TileType.Water) == false))
						{
							waterExists = true;
							checkFlags[(int)CheckDirect.Up] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Up] = false;
						}

						if (x < (_map.Width - 1) && (_map.Tiles[x + 1, y].HasFlag(TileType.Water) == false))
						{
							waterExists = true;
							checkFlags[(int)CheckDirect.Right] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Right] = false;
						}

						if ((y < _map.Height - 1) && (_map.Tiles[x, y + 1].HasFlag(TileType.Water) == false))
						{
							waterExists = true;
							checkFlags[(int)CheckDirect.Down] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Down] = false;
						}

						// Examples: left and up set but not all four gives Water_UpperLeft; all
						// four gives Water_OneGrid; left and down only gives Water_LowerLeft.
						if (waterExists == false)
						{
							TileChips[x, y] = ChipType.Water_Center;
						}
						else
						{
							if (checkFlags[(int)CheckDirect.Left])
							{
								if (checkFlags[(int)CheckDirect.Up])
								{
									if (checkFlags[(int)CheckDirect.Down] && checkFlags[(int)CheckDirect.Right])
									{
										TileChips[x, y] = ChipType.Water_OneGrid;
									}
									else
									{
										TileChips[x, y] = ChipType.Water_UpperLeft;
									}
								}
								else if (checkFlags[(int)CheckDirect.Down])
								{
									TileChips[x, y] = ChipType.Water_LowerLeft;
								}
								else
								{
									TileChips[x, y] = ChipType.Water_Left;
								}
							}
							else if (checkFlags[(int)CheckDirect.Right])
							{
								if (checkFlags[(int)CheckDirect.Up])
								{
									TileChips[x, y] = ChipType.Water_UpperRight;
								}
								else if (checkFlags[(int)CheckDirect.Down])
								{
									TileChips[x, y] = ChipType.Water_LowerRight;
								}
								else
								{
									TileChips[x, y] = ChipType.Water_Right;
								}
							}
							else if (checkFlags[(int)CheckDirect.Up])
							{
								TileChips[x, y] = ChipType.Water_Upper;
							}
							else if (checkFlags[(int)CheckDirect.Down])
							{
								TileChips[x, y] = ChipType.Water_Lower;
							}
							else
							{
								TileChips[x, y] = ChipType.OuterWall_Center;
							}
						}
						// Water stays at land depth whichever chip it gets.
						TileDepth[x, y] = ChipDepth.LandDepth;
					}
					else
					{
						// Here the tile is neither land nor water. A flag means the neighbour
						// exists and is not TileType.None; past the edge counts as None.
						bool wallExists = false;

						if ((0 < x) && (_map.Tiles[x - 1, y] != TileType.None))
						{
							wallExists = true;
							checkFlags[(int)CheckDirect.Left] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Left] = false;
						}

						if ((0 < y) && (_map.Tiles[x, y - 1] != TileType.None))
						{
							wallExists = true;
							checkFlags[(int)CheckDirect.Up] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Up] = false;
						}

						if ((x < (_map.Width - 1)) && (_map.Tiles[x + 1, y] != TileType.None))
						{
							wallExists = true;
							checkFlags[(int)CheckDirect.Right] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Right] = false;
						}

						if ((y < (_map.Height - 1)) && (_map.Tiles[x, y + 1] != TileType.None))
						{
							wallExists = true;
							checkFlags[(int)CheckDirect.Down] = true;
						}
						else
						{
							checkFlags[(int)CheckDirect.Down] = false;
						}

						// With no direct neighbour flagged, the diagonals are tested in the order
						// up-left, up-right, down-right, down-left, and the first non-None one
						// picks a corner chip.
						if (wallExists == false)
						{
							if( (0 < x) && (0 < y) && (_map.Tiles[x-1, y-1] != TileType.None) ){
								TileChips[x, y] = ChipType.OuterWall_UpperLeftCorner;
							}
							else if( (x < _map.Width - 1) && (0 < y) && (_map.Tiles[x+1, y-1] != TileType.None) ){
								TileChips[x, y] = ChipType.OuterWall_UpperRightCorner;
							}
							else if( (x < _map.Width - 1) && (y < _map.Height - 1) && (_map.Tiles[x+1, y+1] != TileType.None) ){
								TileChips[x, y] = ChipType.OuterWall_LowerRightCorner;
							}
							else if( (0 < x) && (y < _map.Height - 1) && (_map.Tiles[x-1, y+1] != TileType.None) ){
								TileChips[x, y] = ChipType.OuterWall_LowerLeftCorner;
							}
							else{
								TileChips[x, y] = ChipType.OuterWall_Center;
							}
						}
						else
						{
							if (checkFlags[(int)CheckDirect.Left])
							{
								if (checkFlags[(int)CheckDirect.Up])
								{//タイル左に壁、タイル上に壁
									if (checkFlags[(int)CheckDirect.Down] && checkFlags[(int)CheckDirect.Right])
									{//タイル左に壁、タイル上に壁、タイル下に壁、タイル右に壁
									 //柱を立てる(ここ以降で上書きするチップはなし)

										//柱の配列が宣言されていれば
										if (_map.PoleNum > 0 && poleIndex < _map.PoleNum)
										{
											//仮ではあるが、柱を立てた場所を座標で記憶しておく
											poleX[poleIndex] = x;
											poleY[poleIndex] = y;
											poleIndex++;
										}

										// The pole tile itself is drawn as land. The continue
										// below skips the outer-wall depth at the end of this
										// branch, so it keeps LandDepth.
										TileChips[x, y] = ChipType.Land;
										TileDepth[x, y] = ChipDepth.LandDepth;
										continue;
									}
									else
									{//タイル左に壁、タイル上に壁
										TileChips[x, y] = ChipType.OuterWall_UpperLeft;
									}
								}
								else
								{
									if (checkFlags[(int)CheckDirect.Down])
									{//タイル左に壁、タイル下に壁
										// A wall face three tiles high: this tile, the tile above
										// and the tile two above. Rows above were already
										// classified because y is the outer loop, so these writes
										// overwrite their earlier chips and depths.
										TileChips[x, y] = ChipType.InnerWall_LeftEnd2;
										TileDepth[x, y] = ChipDepth.InnerWallDepth2;
										if (1 <= y)
										{//同時にタイル上に水
											TileChips[x, y - 1] = ChipType.InnerWall_LeftEnd1;
											TileDepth[x, y - 1] = ChipDepth.InnerWallDepth1;
										}
										if (2 <= y)
										{//同時にタイル上の二つ上に陸
											TileChips[x, y - 2] = ChipType.OuterWall_LowerLeft;
											TileDepth[x, y - 2] = ChipDepth.OuterWallDepth;
										}
										// If the tile diagonally below-right is None, the face is
										// copied into column x+1 as well. The x++ plus the loop
										// increment then skips x+1, so its own classification
										// cannot overwrite it; from x=4 the next tile read is x=6.
										if ((x < _map.Width - 1) && (_map.Tiles[x + 1, y + 1] == TileType.None))
										{//右に陸がある場合はそこにもはみ出す
											TileChips[x + 1, y] = ChipType.OuterWall_Left;
											TileDepth[x + 1, y] = ChipDepth.OuterWallDepth;
											if (1 <= y)
											{
												TileChips[x + 1, y - 1] = ChipType.OuterWall_Left;
												TileDepth[x + 1, y - 1] = ChipDepth.OuterWallDepth;
											}
											if (2 <= y)
											{
												TileChips[x + 1, y - 2] = ChipType.OuterWall_LowerLeftCorner;
												TileDepth[x + 1, y - 2] = ChipDepth.OuterWallDepth;
											}

											x++;
										}
										// The continue keeps the InnerWallDepth2 set above instead
										// of the outer-wall depth at the end of this branch.
										continue;
									}
									else
									{//タイル左に壁、右が陸
										TileChips[x, y] = ChipType.OuterWall_Left;
									}
								}
							}
							else
							{
								if (checkFlags[(int)CheckDirect.Right])
								{//タイル上に壁、タイル右に壁
									if (checkFlags[(int)CheckDirect.Up])
									{//タイル上に壁
										TileChips[x, y] = ChipType.OuterWall_UpperRight;
									}
									else
									{
										if (checkFlags[(int)CheckDirect.Down])
										{//下に壁
											TileChips[x, y] = ChipType.InnerWall_RightEnd2;
											TileDepth[x, y] = ChipDepth.InnerWallDepth2;
											if (1 <= y)
											{
												TileChips[x, y - 1] = ChipType.InnerWall_RightEnd1;
												TileDepth[x, y - 1] = ChipDepth.InnerWallDepth1;
											}
											if (2 <= y)
											{
												TileChips[x, y - 2] = ChipType.OuterWall_LowerRight;
												TileDepth[x, y - 2] = ChipDepth.OuterWallDepth;
											}

											// The mirrored spill goes into column x-1, which was
											// already classified, so no column needs skipping.
											if ((0 < x) && (_map.Tiles[x - 1, y + 1] == TileType.None))
											{//左に床がある場合はそこにも飛び出す
												TileChips[x - 1, y] = ChipType.OuterWall_Right;
												TileDepth[x - 1, y] = ChipDepth.OuterWallDepth;
												if (1 <= y)
												{
													TileChips[x - 1, y - 1] = ChipType.OuterWall_Right;
													TileDepth[x - 1, y - 1] = ChipDepth.OuterWallDepth;
												}
												if (2 <= y)
												{
													TileChips[x - 1, y - 2] = ChipType.OuterWall_LowerRightCorner;
													TileDepth[x - 1, y - 2] = ChipDepth.OuterWallDepth;
												}
											}
											continue;
										}
										else
										{
											TileChips[x, y] = ChipType.OuterWall_Right;
										}
									}
								}
								else
								{
									if (checkFlags[(int)CheckDirect.Up])
									{
										TileChips[x, y] = ChipType.OuterWall_Upper;
									}
									else
									{
										if (checkFlags[(int)CheckDirect.Down])
										{//下に壁
											// With only the lower neighbour flagged, a centre face
											// is built, and it may spill into both side columns.
											TileChips[x, y] = ChipType.InnerWall_Center2;
											TileDepth[x, y] = ChipDepth.InnerWallDepth2;
											if (1 <= y)
											{
												TileChips[x, y - 1] = ChipType.InnerWall_Center1;
												TileDepth[x, y - 1] = ChipDepth.InnerWallDepth1;
											}
											if (2 <= y)
											{
												TileChips[x, y - 2] = ChipType.OuterWall_Lower;
												TileDepth[x, y - 2] = ChipDepth.OuterWallDepth;
											}
											if ((0 < x) && (_map.Tiles[x - 1, y + 1] == TileType.None))
											{//左に床がある場合はそこにも飛び出す
												TileChips[x - 1, y] = ChipType.OuterWall_Right;
												TileDepth[x - 1, y] = ChipDepth.OuterWallDepth;
												if (1 <= y)
												{
													TileChips[x - 1, y - 1] = ChipType.OuterWall_Right;
													TileDepth[x - 1, y - 1] = ChipDepth.OuterWallDepth;
												}
												if (2 <= y)
												{
													TileChips[x - 1, y - 2] = ChipType.OuterWall_LowerRightCorner;
													TileDepth[x - 1, y - 2] = ChipDepth.OuterWallDepth;
												}
											}
											if ((x < _map.Width - 1) && (_map.Tiles[x + 1, y + 1] == TileType.None))
											{//右に陸がある場合はそこにもはみ出す
												TileChips[x + 1, y] = ChipType.OuterWall_Left;
												TileDepth[x + 1, y] = ChipDepth.OuterWallDepth;
												if (1 <= y)
												{
													TileChips[x + 1, y - 1] = ChipType.OuterWall_Left;
													TileDepth[x + 1, y - 1] = ChipDepth.OuterWallDepth;
												}
												if (2 <= y)
												{
													TileChips[x + 1, y - 2] = ChipType.OuterWall_LowerLeftCorner;
													TileDepth[x + 1, y - 2] = ChipDepth.OuterWallDepth;
												}
												x++;
											}
											continue;
										}
										else
										{//下に何もない場合は空いてしまうので外壁を描画しておくこと
											TileChips[x, y] = ChipType.OuterWall_Center;
										}
									}
								}
							}
						}
						// Every wall tile that did not leave early through continue gets the
						// outermost depth rank.
						TileDepth[x, y] = ChipDepth.OuterWallDepth;
					}
				}
			}
			
			//柱を立てた箇所の数に応じて四角ポリゴンの数を変える(1マスの3/4ずつ壁部分を出す)
			int poleQuadNum = 0;

			// Counts one quad for each of rows y-2, y-1 and y that lies on the map. A pole at y=1
			// adds 2 quads; one at y=0 adds 1.
			for( int i = 0; i < poleIndex; ++i ){
				for (int j = -2; j <= 0; ++j )
				{
					if (poleY[i] + j >= 0)
					{
						poleQuadNum++;
					}
				}
			}

			// Map用の矩形生成
			int _mapNumPolygon = ((_map.Width * _map.Height) + poleQuadNum) * 4 ;	// 頂点の数
			int _mapNumPoint = ((_map.Width * _map.Height) + poleQuadNum) * 6;	// インデックスの数

			rVerticesP3TC MapVtx = new rVerticesP3TC();
			MapVtx.Create(_mapNumPolygon);
			_fieldVB = new rVerticesBuffer<rVerticesP3TC>();

			// A tile is 48 units square, the same as its 48-pixel cell in the sheet.
			int cellSizeX = (int)(MAPCHIP_SIZE * 2);
			int cellSizeY = (int)(MAPCHIP_SIZE * 2);

			rVector3[] pos = MapVtx.Pos;
			int j2 = 0;
			// 頂点バッファ
			int addDepth = 0;
			for (int y = 0; y < _map.Height; y++)
			{
				for (int x = 0; x < _map.Width; x++)
				{
					// Z = DEPTH_FIELD + y + addDepth, so later rows sit at larger Z. At y=3 an
					// outer wall gets -4993, InnerWallDepth2 gets -4996 and land gets -14996.
					if (TileDepth[x, y] == ChipDepth.OuterWallDepth)
					{
						addDepth = 1 * 4;
					}
					else if (TileDepth[x, y] == ChipDepth.InnerWallDepth1)
					{
						addDepth = 1 * 2;
					}
					else if (TileDepth[x, y] == ChipDepth.InnerWallDepth2)
					{
						addDepth = 1;
					}
					else
					{
						addDepth = -9999;
					}

					// Per-quad vertex order is 0 (x,y), 1 (x,y+1), 2 (x+1,y), 3 (x+1,y+1). The
					// texture, index and colour loops rely on this same order and on tiles being
					// written row by row.
					pos[j2].X = (cellSizeX * x);
					pos[j2].Y = (cellSizeY * y);
					pos[j2++].Z = DEPTH_FIELD + y + addDepth;
					pos[j2].X = (cellSizeX * x);
					pos[j2].Y = (cellSizeY * (y + 1));
					pos[j2++].Z = DEPTH_FIELD + y + addDepth;
					pos[j2].X = (cellSizeX * (x + 1));
					pos[j2].Y = (cellSizeY * y);
					pos[j2++].Z = DEPTH_FIELD + y + addDepth;
					pos[j2].X = (cellSizeX * (x + 1));
					pos[j2].Y = (cellSizeY * (y + 1));
					pos[j2++].Z = DEPTH_FIELD + y + addDepth;
				}
			}
			// Pole quads are appended after all tile quads, in the same order as the counting
			// loop. Rows y-2, y-1 and y get the +4, +2 and +1 offsets of the wall ranks.
			for( int i = 0; i < poleIndex; ++i )
			{
				for (int j = -2; j <= 0; ++j )
				{
					if (poleY[i] + j >= 0)
					{
						if (j == -2)
						{
							addDepth = 1 * 4;
						}
						else if (j == -1)
						{
							addDepth = 1 * 2;
						}
						else
						{
							addDepth = 1;
						}

						pos[j2].X = (cellSizeX * poleX[i]);
						pos[j2].Y = (cellSizeY * (poleY[i] + j));
						pos[j2++].Z = DEPTH_FIELD + (poleY[i] + j) + addDepth;
						pos[j2].X = (cellSizeX * poleX[i]);
						pos[j2].Y = (cellSizeY * (poleY[i] + j + 1));
						pos[j2++].Z = DEPTH_FIELD + (poleY[i] + j) + addDepth;
						pos[j2].X = (cellSizeX * (poleX[i] + 1));
						pos[j2].Y = (cellSizeY * (poleY[i] + j));
						pos[j2++].Z = DEPTH_FIELD + (poleY[i] + j) + addDepth;
						pos[j2].X = (cellSizeX * (poleX[i] + 1));
						pos[j2].Y = (cellSizeY * (poleY[i] + j + 1));
						pos[j2++].Z = DEPTH_FIELD + (poleY[i] + j) + addDepth;
					}
				}
			}

			rVector2[] tex = MapVtx.Tex;

			// テクスチャ座標バッファ
			// 0.1pxずつ内側に引き締める
			j2 = 0;
			int mapChipXNum = MAPCHIP_X_NUM;
			int imgW = MapchipTexture.width;
			int imgH = MapchipTexture.height;

			for (int y = 0; y < _map.Height; y++)
			{
				for (int x = 0; x < _map.Width; x++)
				{
					ChipType chipNo = TileChips[x, y];
					// Example: Land (26) with 8 chips per row gives tx = 2*48 = 96 and ty = 3*48 =
					// 144.
					int tx = ((int)chipNo % mapChipXNum) * (int)MAPCHIP_SIZE * 2;
					int ty = ((int)chipNo / mapChipXNum) * (int)MAPCHIP_SIZE * 2;
					// The 0.1-pixel inset keeps point sampling at the quad edges inside this
					// chip's cell rather than the neighbouring one.
					tex[j2].x = (tx +			0.1f) / imgW;
					tex[j2++].y = (ty +			0.1f) / imgH;
					tex[j2].x = (tx +			0.1f) / imgW;
					tex[j2++].y = (ty + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgH;
					tex[j2].x = (tx + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgW;
					tex[j2++].y = (ty +			0.1f) / imgH;
					tex[j2].x = (tx + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgW;
					tex[j2++].y = (ty + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgH;
				}
			}
			for (int i = 0; i < poleIndex; ++i)
			{
				for (int j = -2; j <= 0; ++j )
				{
					if (poleY[i] + j >= 0)
					{
						if (j == -2)
						{
							// addDepth is reused here for a chip index, not a depth: Pole_1 on the
							// top row, Pole_2 in the middle and Pole_3 on the pole tile itself.
							addDepth = (int)ChipType.Pole_1;
						}
						else if (j == -1)
						{
							addDepth = (int)ChipType.Pole_2;
						}
						else
						{
							addDepth = (int)ChipType.Pole_3;
						}
						int tx = (addDepth % mapChipXNum) * (int)MAPCHIP_SIZE * 2;
						int ty = (addDepth / mapChipXNum) * (int)MAPCHIP_SIZE * 2;
						tex[j2].x = (tx + 0.1f) / imgW;
						tex[j2++].y = (ty + 0.1f) / imgH;
						tex[j2].x = (tx + 0.1f) / imgW;
						tex[j2++].y = (ty + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgH;
						tex[j2].x = (tx + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgW;
						tex[j2++].y = (ty + 0.1f) / imgH;
						tex[j2].x = (tx + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgW;
						tex[j2++].y = (ty + ((int)MAPCHIP_SIZE * 2) - 0.1f) / imgH;
					}
				}
			}

			// インデックスバッファ
			UInt16[] idx = new UInt16[_mapNumPoint];

			j2 = 0;
			for (ushort y = 0; y < _map.Height; y++)
			{
				for (ushort x = 0; x < _map.Width; x++)
				{
					// Two triangles per quad, (1,0,2) and (1,2,3). The base y*Width*4 + x*4 is the
					// quad's first vertex; with Width 10, tile (2,1) starts at vertex 48.
					idx[j2++] = (ushort)(y * (_map.Width * 4) + (x * 4) + 1);
					idx[j2++] = (ushort)(y * (_map.Width * 4) + (x * 4) + 0);
					idx[j2++] = (ushort)(y * (_map.Width * 4) + (x * 4) + 2);
					idx[j2++] = (ushort)(y * (_map.Width * 4) + (x * 4) + 1);
					idx[j2++] = (ushort)(y * (_map.Width * 4) + (x * 4) + 2);
					idx[j2++] = (ushort)(y * (_map.Width * 4) + (x * 4) + 3);
				}
			}
			// Pole indices start right after the tile vertices and advance 4 per emitted quad,
			// matching the order of the vertex loop.
			int mapDatas = _map.Width * _map.Height * 4;
			for (int i = 0; i < poleIndex; ++i )
			{
				for (int j = -2; j <= 0; ++j )
				{
					if (poleY[i] + j >= 0)
					{
						idx[j2++] = (ushort)(mapDatas + 1);
						idx[j2++] = (ushort)(mapDatas + 0);
						idx[j2++] = (ushort)(mapDatas + 2);
						idx[j2++] = (ushort)(mapDatas + 1);
						idx[j2++] = (ushort)(mapDatas + 2);
						idx[j2++] = (ushort)(mapDatas + 3);
						mapDatas += 4;
					}
				}
			}

			rVector4[] colors = MapVtx.Color;

			j2 = 0;
			rVector4 mapColor;
			for (int y = 0; y < _map.Height; y++)
			{
				for (int x = 0; x < _map.Width; x++ )
				{
					//初期値は白
					mapColor = rColors.White;
					// Every vertex gets white, so the shader shows the chip's texture colours.
					colors[j2++] = mapColor;
					colors[j2++] = mapColor;
					colors[j2++] = mapColor;
					colors[j2++] = mapColor;
				}
			}
			for (int i = 0; i < poleIndex; ++i)
			{
				for (int j = -2; j <= 0; ++j )
				{
					if (poleY[i] + j >= 0)
					{
						//初期値は白
						mapColor = rColors.White;
						colors[j2++] = mapColor;
						colors[j2++] = mapColor;
						colors[j2++] = mapColor;
						colors[j2++] = mapColor;
					}
				}
			}
			_fieldVB.Bind(MapVtx, idx);

			checkFlags = null;
			poleX = null;
			poleY = null;
			MapVtx.Dispose();
			MapVtx = null;
			idx = null;
			colors = null;
		}

		/// <summary>
		/// After this Render skips drawing; calling Create again rebuilds the chip arrays and the
		/// buffer.
		/// </summary>
		public void Dispose()
		{
			TileChips = null;
			TileDepth = null;
			if (_fieldVB != null)
			{
				_fieldVB.Dispose();
				_fieldVB = null;
			}
		}

		public void Render()
		{
			// Drawing needs both the chip texture and a bound buffer. It binds the texture to slot
			// 0 and draws the whole map in one triangle call.
			if( MapchipTexture != null && _fieldVB != null ){
				_shader.SetParameter(0, 0, 0, 0, 1.0f, 1.0f );
				_shader.Set();
				MapchipTexture.SetTexture(0);
				_fieldVB.Draw(rDrawMode.Triangles);
			}
		}

	}
}
