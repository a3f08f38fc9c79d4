/*
 * Draws the dungeon minimap from two vertex-coloured triangle buffers: one quad per land or water
 * tile, and one quad per shown character or object. Create must run first to allocate both buffers
 * and write their fixed positions and indices. UpdateMap then recolours the tiles and recentres
 * the view, and UpdateObject rewrites the object quads and their count. Render shifts the shader
 * by that centre and draws both buffers.
 */
using Alvanix.rLib;
using JaldaVel.Data;
using System;

namespace JaldaVel {
	public class DungeonMapRenderer : IDungeonRenderer {
		DungeonPlayerCharacter _player = null;
		DungeonMapData _map = null;
		DungeonCharacterManager _charaManager = null;
		MapObjectManager _objectManager = null;
		/// <summary>
		/// Quads written by the last UpdateObject; Render draws this many times six indices.
		/// </summary>
		int _objectNum = 0;

		rVerticesBuffer<rVerticesP3C> _vbMap = null;
		rVerticesBuffer<rVerticesP3C> _vbObject = null;

		rVerticesP3C _vertexMap = null;
		rVerticesP3C _vertexObject = null;

		/// <summary>
		/// Centre of the shown tiles in map units (tile index times 6), set by UpdateMap and read
		/// by Render.
		/// </summary>
		rVector2 _center;

		public DungeonMapRenderer(DungeonPlayerCharacter player, DungeonMapData map, DungeonCharacterManager cm, MapObjectManager om) {
			_player = player;
			_map = map;
			_charaManager = cm;
			_objectManager = om;
		}

		~DungeonMapRenderer() {
		}

		public void Create() {
			if (_map == null) {
				return;
			}

			var num = 0;
			// This tile count sizes the arrays, but the quads are emitted from LandSet and
			// WaterSet, which must together hold no more tiles than this.
			foreach (var tile in _map.Tiles) {
				if (tile.HasFlag(TileType.Land) ||
					tile.HasFlag(TileType.Water)) {
					num++;
				}
			}
			// Four vertices and six indices per tile; e.g. 100 tiles give 400 vertices and 600
			// indices.
			var vNum = num * 4;
			var iSize = num * 6;

			// マップ
			_vertexMap = new rVerticesP3C();
			_vertexMap.Create(vNum);
			_vbMap = new rVerticesBuffer<rVerticesP3C>();
			ushort[] indices = new ushort[iSize];
			var tiles = _map.Tiles;

			num = 0;

			var w = 6;
			var h = 6;
			var vert = _vertexMap.Pos;
			var color = _vertexMap.Color;
			var waterColor = rVector4.FromIntColor(0xFF000088);
		
			var vidx = 0;
			var iidx = 0;

			// Corners go (x,y), (x,y+1), (x+1,y), (x+1,y+1), and the indices (1,0,2) and (1,2,3)
			// make two triangles from them. With 6-unit tiles, tile (2,3) spans x 12–18 and y
			// 18–24. Colour starts at zero until UpdateMap sets it.
			Action<TilePos> proc = (pos) => {	
				indices[iidx++] = (ushort)(vidx + 1);
				indices[iidx++] = (ushort)vidx;
				indices[iidx++] = (ushort)(vidx + 2);
				indices[iidx++] = (ushort)(vidx + 1);
				indices[iidx++] = (ushort)(vidx + 2);
				indices[iidx++] = (ushort)(vidx + 3);
				var x = pos.x;
				var y = pos.y;
				color[vidx] = color[vidx + 1] = color[vidx + 2] = color[vidx + 3] = rVector4.Zero;
				vert[vidx  ] = new rVector3( w * x      , h * y      , -151.0f); vidx++;
				vert[vidx  ] = new rVector3( w * x      , h * (y + 1), -151.0f); vidx++;
				vert[vidx  ] = new rVector3( w * (x + 1), h * y      , -151.0f); vidx++;
				vert[vidx++] = new rVector3( w * (x + 1), h * (y + 1), -151.0f);
			};

			// Land first, then water; UpdateMap walks the two sets in this same order to find each
			// tile's vertices.
			foreach (var land in _map.LandSet) {
				proc(land);
			}
			foreach (var water in _map.WaterSet) {
				proc(water);
			}

			_vbMap.Bind(_vertexMap, indices);

			// オブジェクト
			{
				// Indices are prebuilt for a fixed number of quads, the object count plus 118, so
				// UpdateObject only rewrites vertices and must stay within that number.
				var objNum = 118 + _objectManager.Count;
				_vertexObject = new rVerticesP3C();
				_vertexObject.Create(objNum * 4);
				_vbObject = new rVerticesBuffer<rVerticesP3C>();
				indices = new ushort[objNum * 6];
				iidx = 0;
				for (int i = 0; i < objNum; ++i) {
					indices[iidx++] = (ushort)(i * 4 + 1);
					indices[iidx++] = (ushort)(i * 4 + 0);
					indices[iidx++] = (ushort)(i * 4 + 2);
					indices[iidx++] = (ushort)(i * 4 + 1);
					indices[iidx++] = (ushort)(i * 4 + 2);
					indices[iidx++] = (ushort)(i * 4 + 3);
				}
				_vbObject.Create(_vertexObject, indices.Length);
				_vbObject.BindIndex(indices);
			}
		}

		/// <summary>
		/// Afterwards Render returns early because _map is null.
		/// </summary>
		public void Dispose() {
			_map = null;
			_charaManager = null;
			_objectManager = null;

			_vertexMap?.Dispose();
			_vbMap?.Dispose();

			_vertexObject?.Dispose();
			_vbObject?.Dispose();

			_vertexMap = null;
			_vbMap = null;

			_vertexObject = null;
			_vbObject = null;
		}

		/// <summary>
		/// Steps four vertices per tile whether or not the tile is coloured, to stay aligned with
		/// Create. Explored tiles get their land or water colour; with IsGraspMap the rest get the
		/// not-cleared colour; otherwise a tile keeps its colour. Each coloured tile marks its
		/// column and row.
		/// </summary>
		public void UpdateMap() {
			var isGraspMap = _map.IsGraspMap;

			var tiles = _map.Tiles;
			
			var color = _vertexMap.Color;
			var landColor = rVector4.Zero;
			
			var vidx = 0;

			var wWide = new bool[_map.Width];
			var hWide = new bool[_map.Height];

			foreach (var land in _map.LandSet) {
				if (_map.FootMap.Contains(land)) {
					color[vidx] = color[vidx + 1] = color[vidx + 2] = color[vidx + 3] = Data.DungeonData.MapLandColor;
					wWide[land.x] = true;
					hWide[land.y] = true;
				} else if (isGraspMap) {
					color[vidx] = color[vidx + 1] = color[vidx + 2] = color[vidx + 3] = Data.DungeonData.MapNotClearLandColor;
					wWide[land.x] = true;
					hWide[land.y] = true;
				}
				vidx += 4;
			}

			foreach (var water in _map.WaterSet) {
				if (_map.FootMap.Contains(water)) {
					color[vidx] = color[vidx + 1] = color[vidx + 2] = color[vidx + 3] = Data.DungeonData.MapWaterColor;
					wWide[water.x] = true;
					hWide[water.y] = true;
				} else if (isGraspMap) {
					color[vidx] = color[vidx + 1] = color[vidx + 2] = color[vidx + 3] = Data.DungeonData.MapNotClearLandColor;
					wWide[water.x] = true;
					hWide[water.y] = true;
				}
				vidx += 4;
			}

			// With nothing marked, left stays at Width and right stays at 0.
			var left = (float)_map.Width;
			var right = 0.0f;
			for (int i = 0; i < wWide.Length; ++i) {
				if (wWide[i]) {
					left = i;
					break;
				}
			}
			for (int i = wWide.Length - 1; 0 <= i; --i) {
				if (wWide[i]) {
					right = i;
					break;
				}
			}

			var top = (float)_map.Height;
			var bottom = 0.0f;
			for (int i = 0; i < hWide.Length; ++i) {
				if (hWide[i]) {
					top = i;
					break;
				}
			}
			for (int i = hWide.Length - 1; 0 <= i; --i) {
				if (hWide[i]) {
					bottom = i;
					break;
				}
			}

			_vbMap.BindColor(_vertexMap);
			// The middle of the marked span, scaled by 6; e.g. columns 3 to 8 give (3 + 6/2) * 6 =
			// 36.
			_center.x = (left + ((right - left + 1f) / 2f)) * 6f;
			_center.y = (top + ((bottom - top + 1f) / 2f)) * 6f;
		}

		/// <summary>
		/// Rewrites the quads from index 0 on each call; while the player is blind none are written
		/// and the count becomes zero.
		/// </summary>
		public void UpdateObject() {
			var isGraspMap = _map.IsGraspMap;
			var isGraspItem = _map.IsGraspItem;
			var isGraspEnemy = _map.IsGraspEnemy;

			var tiles = _map.Tiles;
			
			var color = _vertexMap.Color;

			var vertIdx = 0;
			int wd = 6;
			int ht = 6;
			var vert = _vertexObject.Pos;
			var vc = _vertexObject.Color;

			vertIdx = 0;
			Action<TilePos, rVector4> proc = (pos, c) => {
				vc[vertIdx] = vc[vertIdx + 1] = vc[vertIdx + 2] = vc[vertIdx + 3] = c;
				vert[vertIdx  ] = new rVector3(  wd * pos.x     , ht * pos.y     , -150.0f); vertIdx++;
				vert[vertIdx  ] = new rVector3(  wd * pos.x     , ht * (pos.y + 1), -150.0f); vertIdx++;
				vert[vertIdx  ] = new rVector3(  wd *(pos.x + 1), ht * pos.y     , -150.0f); vertIdx++;
				vert[vertIdx++] = new rVector3(  wd *(pos.x + 1), ht *(pos.y + 1), -150.0f);
			};

			if (false == _player.Status.IsBlind) {
				var roomNo = _player.BelongRoomNo;
				foreach (var c in _charaManager.GetEnumerable()) {
					if (false == c.IsMimic) {
						if (c.Status.IsVisible) {
							if (false == isGraspEnemy) {
								// Without enemy knowledge, a visible character shows only inside
								// the player's sight, or when the player is in a room (roomNo 0 or
								// more) that matches the character's room sight number.
								if (false == _player.Sight.IsInside((int)c.Pos.x, (int)c.Pos.y) &&
									(0 > roomNo || roomNo != _map.GetRoomSightNo(c.Pos))) {
									continue;
								}
							}
							proc(c.Pos, c.Team == Team.Player ?
								Data.DungeonData.MapPlayerColor : 
								c.Team == Team.Neutral ?
								Data.DungeonData.MapNPCColor :
								Data.DungeonData.MapEnemyColor);
						}
					} else {
						// Mimics skip the visibility and sight checks; an enemy-team mimic is
						// drawn in the item colour.
						if (isGraspEnemy || _map.FootMap.Contains(c.Pos)) {
							proc(c.Pos, c.Team == Team.Player ?
								Data.DungeonData.MapPlayerColor :
								c.Team == Team.Neutral ?
								Data.DungeonData.MapNPCColor :
								Data.DungeonData.MapItemColor);
						}
					}
				}
				// アイテム 
				foreach (var o in _objectManager.GetEnumerable(ObjectType.Item)) {
					if (isGraspItem || _map.FootMap.Contains(o.Pos)) {
						proc(o.Pos, o.MapColor);
					}
				}
				// 階段
				foreach (var o in _objectManager.GetEnumerable(ObjectType.Event)) {
					if (isGraspMap || _map.FootMap.Contains(o.Pos)) {
						proc(o.Pos, o.MapColor);
					}
				}
				// トラップ
				foreach (TrapObject o in _objectManager.GetEnumerable(ObjectType.Trap)) {
					// Traps need both an explored tile and IsFound; no knowledge flag reveals
					// them.
					if (_map.FootMap.Contains(o.Pos) &&
						o.IsFound) {
						proc(o.Pos, o.MapColor);
					}
				}
			}

			// E.g. 12 vertices written give 3 quads, so Render draws 18 indices.
			_objectNum = vertIdx / 4;
			_vbObject.Bind(_vertexObject, 0, 0, vertIdx);
		}

		public void Render() {
			if (_map == null) {
				return;
			}

			rGraphics.I.VertexColorShader.SetParameter(0, 550 - _center.x, 174 - _center.y, 0, 1, 1);
			rGraphics.I.VertexColorShader.Set();

			// Blending is forced on for drawing, and the previous setting is restored afterwards.
			var alphaBlend = rGraphics.I.AlphaBlend;
			rGraphics.I.AlphaBlend = true;

			// オブジェクト
			_vbObject.Draw(rDrawMode.Triangles, _objectNum * 6);

			// マップ
			_vbMap.Draw(rDrawMode.Triangles);

			rGraphics.I.AlphaBlend = alphaBlend;
		}
	}
}
