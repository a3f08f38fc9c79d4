/*
 * Builds and draws a tile map stage from packed map data. LoadResource opens a shared header file
 * and an image bundle, and a deferred task parses the per-header chip tables and then sets
 * IsReady. Init turns the bundle into eight textures and eight RenderInfo objects: four for back
 * layers and four for front layers. LoadMap finds a map's package through MapchipDataInfo, and
 * CreateMap run-length decodes it into the chip, Deist and collision grids and the event list,
 * then fills vertex buffers. RenderThis draws back layers, the base stage and front layers, and
 * DestroyMap resets renderers and events before the next map.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;
using Alvanix.rlLib;
using JaldaVel.Data;
using JaldaVel.MapChipData;

namespace JaldaVel
{
	public class MapChip : rRenderStage
	{
		//********************************************************************
		// フィールドマップ・ヘッダー用データ
		//********************************************************************
		private rResourceTag _resTag;
		/// <summary>
		/// Shared header file that is parsed into _mapHeadData; Init and UnloadResource close it.
		/// </summary>
		private rResourceFile _headFile;
		/// <summary>
		/// Bundle of chip images whose entries 0 to 7 become ChipTexture in Init, after which the
		/// bundle is closed.
		/// </summary>
		private rBindFile _imgFile;
	
		/// <summary>
		/// One entry per header ID, indexed by MapchipDataInfo.HeaderID; null until the
		/// LoadResource task runs, and again after UnloadResource.
		/// </summary>
		private MAP_HEAD[] _mapHeadData;

		/// <summary>
		/// Set by CreateMap at 24 source pixels per tile and zeroed by DestroyMap.
		/// </summary>
		private rVector2i _mapSizePix;		//!< ピクセル数
		
		/// <summary>
		/// Indexes into the current header's ImgTable whose image and slot match the pairs listed
		/// in CreateMap.
		/// </summary>
		private List<int> _climbChipList = new List<int>();
		
		private rVector2i _mapSize;
		
		private byte[] MapLayerKind = new byte[13];

		private List<MAP_EVENT> EventData = new List<MAP_EVENT>();

		private char[] EffectData = new char[16];

		/// <summary>
		/// Grids are indexed layer, row, column and sized for at most 32 by 32 tiles; chip layers
		/// hold ImgTable indexes, or -1 for an empty cell.
		/// </summary>
		private int[,,] ChipMap = new int[8, 32, 32];
		/// <summary>
		/// Three Deist layers and two collision layers hold decoded values, with 65535 for an empty
		/// cell.
		/// </summary>
		private int[,,] DeistMap = new int[3, 32, 32];
		private int[,,] CollisionMap = new int[2, 32, 32];

		private short[,] CookingPos = new short[10, 2];
		
		private rTexture[] ChipTexture;

		/// <summary>
		/// One RenderInfo per chip layer: back renderers draw layers 0 to 3 and front renderers
		/// draw layers 4 to 7.
		/// </summary>
		private RenderInfo[] _backRenderer;
		private RenderInfo[] _frontRenderer;
		

		//==========================================
		// インスタンス
		//==========================================
		public MapChip() : base("MapChip")
		{
			// -1 means no map's vertices are built yet, so the first CreateMap fills the buffers.
			MapID = -1;
		}
		~MapChip()
		{
		}


		//********************************************************************
		// オーバーライド
		//********************************************************************
		protected override void RenderThis ()
		{
			// Map drawing runs with the greater-or-equal depth test; the last line restores
			// less-or-equal for whatever renders next.
			rGraphics.I.SetDepthFunc(rDepthFuncMode.GREATER_EQUAL, true);//  RE_3D_DEPTH_FUNC_GREATER_EQUAL, RE_TRUE
			
			RenderBack();
			
			// The base stage renders between the two map groups, so in draw order it comes after
			// the back layers and before the front layers.
			base.RenderThis ();
			
			RenderFront();
			
			rGraphics.I.SetDepthFunc(rDepthFuncMode.LESS_EQUAL, true); //  RE_3D_DEPTH_FUNC_LESS_EQUAL, RE_TRUE
		}
		
		public void RenderBack()
		{
			// Null until Init runs, so rendering before Init draws no map.
			if (_backRenderer == null) return;
			for (int i = 0; i < _backRenderer.Length; i++) {
				_backRenderer[i].Render();
			}
		}
		
		public void RenderFront()
		{
			if (_frontRenderer == null) return;
			for (int i = 0; i < _frontRenderer.Length; i++) {
				_frontRenderer[i].Render();
			}
		}
		
		public void LoadResource()
		{
			// Once the header task has finished, further calls do nothing.
			if (IsReady) return;
			
			//-------------------------------------------
			// 通常リソース（コモン）
			//-------------------------------------------
			_resTag = new rResourceTag("Mapchip");
			_headFile = _resTag.Get<rResourceFile>("Map/mef/_map.head");
			_imgFile = _resTag.Get<rBindFile>("MapImg.res");
			// The header bytes are parsed inside the task registered below, not right after these
			// calls.
			_headFile.ReadAll();
			_imgFile.ReadAll();
			
			// Parsing runs in a task handed to rSimpleTask, so IsReady stays false until that task
			// has run; Init and CreateMap need it to have finished.
			rSimpleTask.I.Regist(100, () => {
			byte[] bp = _headFile.bytes;
			
			// Header layout is a version byte and a header count byte. Each header then has a
			// two-byte chip count, that many ImageID and Pos byte pairs, and one further byte that
			// is skipped.
			int p = 0;
			MAP_HEAD_HEADER data = new MAP_HEAD_HEADER();
			data.Version = bp[p]; p+=1;
			data.HeaderCount = bp[p]; p+=1;

			_mapHeadData = new MAP_HEAD[data.HeaderCount];
			for (int no = 0; no < data.HeaderCount; no++) {
				MAP_HEAD head = _mapHeadData[no] = new MAP_HEAD();

				//================================
				// チップ情報取得
				//================================
				head.TmpNum = (short)rlDataUtility.rlSys_CtoIU(2, bp, (uint)p);
				BitConverter.ToInt16(bp, p);	p+=2;

				// Each entry gives the texture (ImageID) and the chip slot inside that texture
				// (Pos) for one chip index used by the map layers.
				head.ImgTable = new MAP_HEAD_IMAGE_DATA[head.TmpNum];
				for (int i = 0; i < head.TmpNum; i++) {
					head.ImgTable[i].ImageID = bp[p]; p+=1;
					head.ImgTable[i].Pos = bp[p]; p+=1;
				}
				p+=1;
				

				//================================
				// 1ページの大きさを取得
				//================================
				head.ImgW = (short)(head.TmpNum << 4);
				if (head.ImgW >= 256)		head.ImgW = 256;
				// Page width is 16 per chip, capped at 256; height is the chip count rounded up to
				// a multiple of 16. For TmpNum 20, ImgW is 320 capped to 256, and ImgH starts at
				// 16 and becomes 32 because 16 is less than 20.
				head.ImgH = (short)((head.TmpNum >> 4) << 4);
				if (head.ImgH < head.TmpNum)	head.ImgH += 16;
			}
			
			// Set only here, after every header has been built.
			IsReady = true;
			});
		}
		
		// レジストスタックからデータ抜き取り
		public void UnloadResource()
		{
			// The renderer arrays exist only once Init has run, so each is checked before use.
			if (_mapHeadData == null)	return;
			
			//-------------------------------------------
			// アニメチップ
			//-------------------------------------------
			_mapHeadData = null;
			// Clearing IsReady lets a later LoadResource parse the header again.
			IsReady = false;
			
			//-------------------------------------------
			// RenderInfo
			//-------------------------------------------
			if (_backRenderer != null)
			for (int i = 0; i < 4; i++) {
				// Disposing frees buffers and zeroes counts but keeps the RenderInfo objects;
				// Dispose disposes them again later.
				_backRenderer[i].Dispose();
			}
			if (_frontRenderer != null)
			for (int i = 0; i < 4; i++) {
				_frontRenderer[i].Dispose();
			}
			
			//-------------------------------------------
			// 通常リソース（コモン）
			//-------------------------------------------
			if (_headFile != null) {
				_headFile.Close();
				_headFile = null;
			}
			if (_imgFile != null) {
				_imgFile.Close();
				_imgFile = null;
			}
			if (_resTag != null) {
				_resTag.Free();	// 通常リソースの個別解放
				_resTag = null;
			}
		}
		
		public void Init()
		{
			// Runs only once while textures exist. It reads _imgFile, so it needs LoadResource's
			// task to have finished and must run before UnloadResource closes the bundle.
			if (ChipTexture != null)	return;
			
			//-------------------------------------------
			// テクスチャの作成
			//-------------------------------------------
			ChipTexture = new rTexture[8];
			for (int i = 0; i < ChipTexture.Length; i++) {
				// Each bundle entry becomes a texture with point filtering on every stage, so
				// texels of neighbouring chips are not blended.
				ChipTexture[i] = new rTexture(_imgFile.GetFile(i).bytes, false);
				ChipTexture[i].SetFilter(rTextureFilterMode.POINT, rTextureFilterMode.POINT, rTextureFilterMode.POINT);
			}
			
			//-------------------------------------------
			// RenderInfo
			//-------------------------------------------
			_backRenderer = new RenderInfo[4];
			for (int i = 0; i < _backRenderer.Length; i++) {
				// All eight renderers share one texture array, and a renderer's texture slot i
				// draws with ChipTexture[i].
				_backRenderer[i] = new RenderInfo(ChipTexture);
			}
			_frontRenderer = new RenderInfo[4];
			for (int i = 0; i < _frontRenderer.Length; i++) {
				_frontRenderer[i] = new RenderInfo(ChipTexture);
			}
			
			//-------------------------------------------
			// 通常リソース（コモン）
			//-------------------------------------------
			if (_headFile != null) {
				_headFile.Close();
				_headFile = null;
			}
			if (_imgFile != null) {
				_imgFile.Close();
				_imgFile = null;
			}
			if (_resTag != null) {
				_resTag.Free();	// 通常リソースの個別解放
				_resTag = null;
			}
		}
		
		public override void Dispose()
		{
			// テクスチャ開放
			UnloadResource();
			
			if (ChipTexture != null) {
				foreach (rTexture t in ChipTexture) {
					t.Dispose();
				}
				ChipTexture = null;
			}

			// バッファ開放
			if (_backRenderer != null) {
				// RenderInfo.Dispose only releases buffers that are still set, so calling it again
				// after UnloadResource just zeroes the counts.
				foreach (RenderInfo r in _backRenderer) {
					r.Dispose();
				}
				_backRenderer = null;
			}
			if (_frontRenderer != null) {
				foreach (RenderInfo r in _frontRenderer) {
					r.Dispose();
				}
				_frontRenderer = null;
			}

			base.Dispose ();
		}

		//==========================================
		// 公開
		//==========================================

		//********************************************************************
		// マップデータの読み込みからビルドまで一括で行う
		//********************************************************************
		public MapchipDataInfo LoadMap(int fileID)
		{
			// Returns null when no MapDB row lists fileID; otherwise the package read has started
			// but may not be ready yet, which CreateMap checks.
			MapchipDataInfo info = GetMapchipDataInfo(fileID);
			if (info == null)	return null;
			
			info.Load();
			return info;
		}
		
		// srcファイルをデータ作成
		public bool CreateMap(MapchipDataInfo mapInfo, float zMap, float zChara)
		{
			// Returns false while the package is still loading, so callers retry until IsReady
			// holds.
			if (mapInfo == null || !mapInfo.IsReady)	return false;
			// The same info object, or one with the same map ID, counts as already built and
			// returns true without decoding.
			if (_mapchipDataInfo == mapInfo || (_mapchipDataInfo != null && mapInfo.MapID == _mapchipDataInfo.MapID))	return true;
			_mapchipDataInfo = mapInfo;
			
			PackageData pData = mapInfo.Data;
			// The header picked by the MapDB row index supplies the chip table used for decoding
			// and for UV lookup.
			MAP_HEAD head = _mapHeadData[_mapchipDataInfo.HeaderID];
			
			// Chip counts start from zero only after DestroyMap or UnloadResource has disposed the
			// renderers.
			MakeMapData(pData, head);

			//================================
			// サイズ
			//================================
			_mapSizePix.x = MapSize.x * 24;
			// Each tile is 24 source pixels, so a 20 by 15 map gives 480 by 360.
			_mapSizePix.y = MapSize.y * 24;
			
			// Vertex buffers are rebuilt only when the map ID differs from the one last built.
			if (MapID == _mapchipDataInfo.MapID)	return true;
			MapID = _mapchipDataInfo.MapID;

			//================================
			// 地図マッピング頂点情報セット
			//================================
			SetVertexData(head, GameMain.I.Database.MapDB.GetData(_mapchipDataInfo.HeaderID).ShadowAlpha, _backRenderer, 0, zMap - 50);
			// Back layers use ChipMap layers 0 to 3 at zMap - 50. Front layers start at layer 4,
			// the back array's length, and sit at zChara + 5.
			SetVertexData(head, GameMain.I.Database.MapDB.GetData(_mapchipDataInfo.HeaderID).ShadowAlpha, _frontRenderer, _backRenderer.Length, zChara + 5);
		
			
			// 梯子用データ作り
			_climbChipList.Clear();
			// Records every ImgTable index whose image and slot match one of these pairs; the list
			// is rebuilt whenever vertices are rebuilt.
			for (int i = 0; i < head.TmpNum; i++) {
				if ((head.ImgTable[i].ImageID == 1 && head.ImgTable[i].Pos == 6) ||
				    (head.ImgTable[i].ImageID == 1 && head.ImgTable[i].Pos == 22) ||
				    (head.ImgTable[i].ImageID == 2 && head.ImgTable[i].Pos == 97) ||
				    (head.ImgTable[i].ImageID == 2 && head.ImgTable[i].Pos == 113) ||
				    (head.ImgTable[i].ImageID == 2 && head.ImgTable[i].Pos == 129) ||
				    (head.ImgTable[i].ImageID == 2 && head.ImgTable[i].Pos == 200)) {
					_climbChipList.Add(i);
				}
			}
			
			return true;
		}
		
		// srcのデータを解体
		//（つねに横長なのでマップを解体してリセット）
		public bool DestroyMap()
		{
			// Resetting MapID to -1 makes the next CreateMap rebuild vertices, even for the same
			// map.
			_mapSizePix = rVector2i.Zero;
			_mapchipDataInfo = null;
			MapID = -1;
			
			//--------------------------------
			// 地図レンダラーの解体
			//--------------------------------
			foreach (RenderInfo r in _backRenderer) {
				// Disposal zeroes chip counts and frees buffers but keeps the renderers for reuse;
				// both arrays must exist, so Init has to have run.
				r.Dispose();
			}
			foreach (RenderInfo r in _frontRenderer) {
				r.Dispose();
			}
			
			//--------------------------------
			// 地図イベント解体
			//--------------------------------
			EventData.Clear();
			// Both the raw event list and the typed event list are cleared, so the event
			// properties return empty lists until another map is decoded.
			EventList.Clear();
			
			return true;
		}

		/// <summary>
		/// マップチップデータ読み込み
		/// <param name="pData">マップデータ</param>
		/// <param name="pHead">マップヘッドデータ</param>
		/// </summary>
		bool MakeMapData (PackageData pData, MAP_HEAD pHead)
		{
			//================================
			// マップ推測メモリ領域（2byte)はスキップ
			//================================
			pData.Pos = 2;
			
			//================================
			// MAPSIZE取得
			//================================
			_mapSize.x = (int)pData.GetUInt(2);
			// Width and height are two bytes each; a value above 32 would index past the fixed 32
			// by 32 grids.
			_mapSize.y = (int)pData.GetUInt(2);
			
			// A flag of 1 means run values are one byte; any other value means two bytes.
			uint uCompFlg = pData.GetUInt(1);
			
			byte[] bLayerCh = new byte[8];
			int i;
			// One flag byte per chip layer; 255 means the stream has no data for that layer, and
			// the layer stays cleared.
			for (i = 0; i < 8; i++) {
				bLayerCh[i] = (byte)pData.GetUInt(1);
			}
			
			
			// Clearing first leaves absent layers at 0, not at the empty markers -1 or 65535.
			Array.Clear(ChipMap, 0, ChipMap.Length);
			Array.Clear(DeistMap, 0, DeistMap.Length);
			Array.Clear(CollisionMap, 0, CollisionMap.Length);
			
			int num = 0;
			int val = 0;
			for (int l = 0; l < 8; l++) {
				if (bLayerCh[l] != 255) {
					for (int y = 0; y < MapSize.y; y++) {
						for (int x = 0; x < MapSize.x; x++) {

							// デコード処理
							if (num == 0) {
								if (uCompFlg == 1) {
									// １バイト
									val = (int)pData.GetUInt(1) - 1;
								}else{
									// ２バイト
									val = (int)pData.GetUInt(2) - 1;
								}
								num = (int)pData.GetUInt(1);
							}
							num--;
							
							// 描画データを詰める
							//  ・たまに画像順序がずれるのでその対応
							if (l == 5 && 0 <= val && pHead.ImgTable[val].Pos == 31)	{ ChipMap[l, y, x] = -1; continue; }
							ChipMap[l, y, x] = val;
							
							// A non-empty cell adds to its renderer's total and to its per-texture
							// count; CreateBuffer later sizes each texture's vertex array as that
							// count times 6.
							if (val >= 0) {
								if (l < 4) {
									_backRenderer[l].TotalChipCnt++;
									_backRenderer[l].AddChipTextureCnt(pHead.ImgTable[val].ImageID);
								}else{
									_frontRenderer[l-4].TotalChipCnt++;
									_frontRenderer[l-4].AddChipTextureCnt(pHead.ImgTable[val].ImageID);
								}
							}
						}
					}
				}
			}

			//------------------------------------
			// 推測チップ
			//------------------------------------
			num = 0;
			val = 0;
			
			// The first three flag slots are reused for the Deist layers, and decoding starts a
			// fresh run.
			for (int l = 0; l < 3; l++) {
				bLayerCh[l] = (byte)pData.GetUInt(1);
			}
			for (int l = 0; l < 3; l++) {
				if (bLayerCh[l] == 255)	continue;
				
				for (int y = 0; y < MapSize.y; y++) {
					for (int x = 0; x < MapSize.x; x++) {
						if (num == 0) {
							if (uCompFlg == 1) {
								// １バイト
								val = (int)pData.GetUInt(1) - 1;
								// A zero value byte becomes 65535, the empty marker used by these
								// grids and by IsWall.
								if (val < 0)	val = 65535;
							} else {
								// ２バイト
								val = (int)pData.GetUInt(2) - 1;
								if (val < 0)	val = 65535;
							}
							num = (int)pData.GetUInt(1);
						}
						num--;
						DeistMap[l, y, x] = val;
					}
				}
			}
			
			//------------------------------------
			// 侵入可能チップ
			//------------------------------------
			for (int l = 0; l < 2; l++) {
				// The first two flag slots are reused again, this time for the collision layers.
				bLayerCh[l] = (byte)pData.GetUInt(1);
			}
			
			num = 0;
			for (int l = 0; l < 2; l++) {
				if (bLayerCh[l] == 255) continue;
				
				for (int y = 0; y < MapSize.y; y++) {
					for (int x = 0; x < MapSize.x; x++) {
						if (num == 0) {
							if (uCompFlg == 1) {
								// １バイト
								val = (int)pData.GetUInt(1) - 1;
								if (val < 0)	val = 65535;
							}else{
								// ２バイト
								val = (int)pData.GetUInt(2) - 1;
								if (val < 0)	val = 65535;
							}
							num = (int)pData.GetUInt(1);
						}
						num--;
						CollisionMap[l, y, x] = val;
					}
				}
			}
			
			//================================
			// イベントデータ
			//================================
			int cnt = (int)pData.GetUInt(1);
			// The count is one byte. Each record is 9 bytes: x and y as two bytes each, then type,
			// layer and three parameters of one byte each.
			for (int n = 0; n < cnt; n++) {
				MAP_EVENT ev = new MAP_EVENT();
				
				ev.mx = (int)pData.GetUInt(2);
				ev.my = (int)pData.GetUInt(2);
				ev.EventID = (MapEventType)pData.GetUInt(1);
				ev.LayerID = (byte)pData.GetUInt(1);
				ev.Param[0] = (short)pData.GetUInt(1);
				ev.Param[1] = (short)pData.GetUInt(1);
				ev.Param[2] = (short)pData.GetUInt(1);
				
				// Each recognized type becomes a typed entry in EventList; Food and any unlisted
				// type add none, but every record still goes into EventData.
				switch (ev.EventID) {
					case MapEventType.NPC:
					{
						NpcSetData data = new NpcSetData(ev.mx, ev.my, ev.Param[0]);
						EventList.Add(data);
					}
						break;
					case MapEventType.Object:
					{
						ObjectSetData data = new ObjectSetData(ev.mx, ev.my, ev.Param[0]);
						EventList.Add(data);
					}
						break;
					case MapEventType.Effect:
					{
						EffectEventData data = new EffectEventData(ev.mx, ev.my, ev.Param[0], ev.Param[1], ev.Param[2]);
						EventList.Add(data);
					}
						break;
					case MapEventType.FootEvent:
					{
						OnEventData data = new OnEventData(ev.mx, ev.my, ev.Param[0], ev.Param[1]);
						EventList.Add(data);
					}
						break;
					case MapEventType.Exit:
					{
						ExitData data = new ExitData(ev.mx, ev.my, ev.Param[0], ev.Param[1]);
						EventList.Add(data);
					}
						break;
					case MapEventType.Entrance:
					{
						EntranceData data = new EntranceData(ev.mx, ev.my, ev.Param[0]);
						EventList.Add(data);
					}
						break;
					// BBS and FrontEvent both become CheckEventData.
					case MapEventType.BBS:
					case MapEventType.FrontEvent:
					{
						CheckEventData data = new CheckEventData(ev.mx, ev.my, ev.Param[0], ev.Param[1]);
						EventList.Add(data);
					}
						break;
					case MapEventType.Food:
						break;
				}

				// for Debug
				EventData.Add(ev);
			}
			
			return true;
		}
		
		private MapchipDataInfo GetMapchipDataInfo(int mapID)
		{
			rDatabase<Data.MapData> db = GameMain.I.Database.MapDB;
			int column = -1;
			int row = -1;
			// Every MapDB row is scanned, and the break leaves only the inner loop, so if several
			// rows list mapID the last one wins. column is the row index, used as HeaderID and as
			// the file number; row is the position in MapFiles, used as the package entry.
			for (int i = 0; i < db.Length; i++) {
				Data.MapData data = db.GetData(i);
				for (int j = 0; j < data.MapFiles.Length; j++) {
					if (data.MapFiles[j] != mapID)	continue;
					column = i;
					row = j;
					break;
				}
			}
			// Returns null when no row lists the map.
			if (column < 0 || row < 0)	return null;
			MapchipDataInfo info = new MapchipDataInfo(mapID, column, row);
			return info;
		}
		
		//********************************************************************
		// チップのマッピングデータ作成
		//********************************************************************
		private void SetVertexData(MAP_HEAD pHead, uint shadow_alpha, RenderInfo[] renderInfo, int layerNo, float zbase)
		{
			//================================
			// 画像情報
			//================================
			int[] texWidth_t = new int[ChipTexture.Length];
			for (int i = 0; i < ChipTexture.Length; i++) {
				// Chips per texture row at 24 pixels each; a 384-pixel-wide texture holds 16.
				texWidth_t[i] = (int)ChipTexture[i].width / 24;
			}
			
			int[] tex_kind = new int[8];
			for (int no = 0; no < renderInfo.Length; no++) {
				RenderInfo info = renderInfo[no];
				// Layers with no chips get no buffer; Bind and Render skip them through their zero
				// per-texture counts.
				if (0 >= info.TotalChipCnt)	continue;
				
				// Allocates from the per-texture counts made in MakeMapData, at six vertices per
				// chip.
				info.CreateBuffer();
				
				//================================
				// 初期化
				//================================
				Array.Clear(tex_kind, 0, tex_kind.Length);

				// 透過関係
				uint alpha = 0xFF;
				// Odd indexes within each group, layers 1, 3, 5 and 7, use the MapDB shadow alpha
				// with blending; the other layers are opaque.
				if ((no & 0x1) != 0) {
					alpha = shadow_alpha;
					info.IsAlphablend = true;
				}

				rVector4 rgba = rColors.White;
				// Alpha 0xFF gives 1.0; a shadow alpha of 0x80 gives about 0.5.
				rgba.A = (float)alpha / 0xFF;

				for (int y = 0; y < MapSize.y; y++) {
					for (int x = 0; x < MapSize.x; x++) {
						// Values below 0 are empty cells and produce no quad.
						if (0 <= ChipMap[layerNo + no, y ,x]) {
							//================================
							// 階層リストから画像情報取出し
							//================================
							MAP_HEAD_IMAGE_DATA d = pHead.ImgTable[ChipMap[layerNo + no, y, x]];
							
							// 指定テクスチャの描画バッファ取得
							rVerticesP3TC tx = info.GetBuffer(d.ImageID);
							
							//================================
							// 頂点位置計算
							//================================
							int bufferPos = tex_kind[d.ImageID] * 6;

							// 左上隅
							tx.Pos[bufferPos + 0].x = tx.Pos[bufferPos + 1].x = tx.Pos[bufferPos + 4].x = x * 24 * 2;
							// Each chip is two triangles of six vertices: 0 top-left, 1
							// bottom-left, 2 and 3 top-right, 4 bottom-left, 5 bottom-right. The
							// quad starts at tex_kind[ImageID] * 6, so the third chip on a texture
							// starts at vertex 12. Tiles are 48 units wide, so column 3, row 2
							// spans x 144 to 192 and y 96 to 144.
							tx.Pos[bufferPos + 0].y = tx.Pos[bufferPos + 2].y = tx.Pos[bufferPos + 3].y = y * 24 * 2;
							
							// 右下隅
							tx.Pos[bufferPos + 2].x = tx.Pos[bufferPos + 3].x = tx.Pos[bufferPos + 5].x = tx.Pos[bufferPos + 0].x + 48;
							// All six vertices then take z = zbase plus the row, so lower rows get
							// larger depth values.
							tx.Pos[bufferPos + 1].y = tx.Pos[bufferPos + 4].y = tx.Pos[bufferPos + 5].y = tx.Pos[bufferPos + 0].y + 48;
							
							// 平面の奥行き
							tx.Pos[bufferPos + 0].z = tx.Pos[bufferPos + 1].z = tx.Pos[bufferPos + 2].z = tx.Pos[bufferPos + 3].z = tx.Pos[bufferPos + 4].z = tx.Pos[bufferPos + 5].z = zbase + y;
							
							//================================
							// UV情報取出し
							//================================
							float tw = d.Pos % texWidth_t[d.ImageID] * 24;
							// Pos splits into a column and a row of the texture: with 16 chips per
							// row, Pos 35 gives column 3 and row 2, so tw is 72 and th is 48.
							float th = d.Pos / texWidth_t[d.ImageID] * 24;
							
							// 左上隅
							tx.Tex[bufferPos + 0].x = tx.Tex[bufferPos + 1].x = tx.Tex[bufferPos + 4].x = (tw+0.1f) / ChipTexture[d.ImageID].width;
							// UVs are inset by 0.1 pixel on each edge, so sampling stays inside
							// the 24-pixel chip.
							tx.Tex[bufferPos + 0].y = tx.Tex[bufferPos + 2].y = tx.Tex[bufferPos + 3].y = (th+0.1f) / ChipTexture[d.ImageID].height;
							
							// 右下隅
							tx.Tex[bufferPos + 2].x = tx.Tex[bufferPos + 3].x = tx.Tex[bufferPos + 5].x = (tw + 24f - 0.1f) / ChipTexture[d.ImageID].width;
							tx.Tex[bufferPos + 1].y = tx.Tex[bufferPos + 4].y = tx.Tex[bufferPos + 5].y = (th + 24f - 0.1f) / ChipTexture[d.ImageID].height;

							//================================
							// 頂点情報セット
							//================================
							for (int i = 0; i < 6; ++i) {
								// Every vertex takes the layer colour: white, with the alpha set
								// above.
								tx.Color[bufferPos + i] = rgba;
							}
							
							//================================
							// 頂点数カウント
							//================================
							tex_kind[d.ImageID] ++;
						}
					}
				}
				
				//バッファ作成
				info.Bind();
			}
		}
		
		/// <summary>
		/// Calls to this empty method are compiled in only when DB_FLDMAP_COLLI_DISP is defined.
		/// </summary>
		[System.Diagnostics.Conditional("DB_FLDMAP_COLLI_DISP")]
		void SetColisionVertexData(MAP_HEAD pHead, uint shadow_alpha, float zbase)
		{
		}
		
		//********************************************************************
		// 侵入不可チップの判定
		//********************************************************************
		public bool IsWall (int x, int y)
		{
			// Only collision layer 0 is checked. Any value other than 65535 counts as a wall,
			// including 0 when that layer is absent. x and y are not range-checked and must lie
			// within 0 to 31.
			return (CollisionMap[0, y, x] != 65535);
		}

		//==========================================
		// 公開
		//==========================================
		MapchipDataInfo _mapchipDataInfo = null;
		
		/// <summary>
		/// ロードできたか
		/// </summary>
		public bool IsReady	{get; protected set;}
		
		/// <summary>
		/// -1 until CreateMap builds vertices; CreateMap compares it with the info's MapID to skip
		/// rebuilding.
		/// </summary>
		public int MapID { get;	protected set; }
		
		public rVector2i MapSize {
			get { return _mapSize; }
		}
		
		/// <summary>
		/// Filled by MakeMapData and cleared by DestroyMap; each property below builds a new
		/// filtered list on every call.
		/// </summary>
		public List<EventBaseData> EventList = new List<EventBaseData>();
		
		public List<EventBaseData> NpcList {
			get { return EventList.FindAll(e => e.Type == MapEventType.NPC); }
		}
		public List<EventBaseData> ObjectList {
			get { return EventList.FindAll(e => e.Type == MapEventType.Object); }
		}
		public List<EventBaseData> OnEventList {
			get { return EventList.FindAll(e => e.Type == MapEventType.FootEvent); }
		}
		public List<EventBaseData> CheckEventList {
			get { return EventList.FindAll(e => e.Type == MapEventType.FrontEvent); }
		}
		public List<EventBaseData> ExitList {
			get { return EventList.FindAll(e => e.Type == MapEventType.Exit); }
		}
		public List<EventBaseData> EntranceList {
			get { return EventList.FindAll(e => e.Type == MapEventType.Entrance); }
		}
		public List<EventBaseData> EffectList {
			get { return EventList.FindAll(e => e.Type == MapEventType.Effect); }
		}
		
	}
	
	/// <summary>
	/// Chip table for one header, parsed in the LoadResource task.
	/// </summary>
	internal class MAP_HEAD
	{
		/// <summary>
		/// 使用絵チップ枚数
		/// </summary>
		public short TmpNum;
		
		/// <summary>
		/// 絵チップ画像１ページ横サイズ
		/// </summary>
		public short ImgW;
		
		/// <summary>
		/// 絵チップ画像高さ
		/// </summary>
		public short ImgH;
		
		/// <summary>
		/// Indexed by the values stored in ChipMap.
		/// </summary>
		public MAP_HEAD_IMAGE_DATA[] ImgTable;
	}

	/// <summary>
	/// Raw event record as read from the map package and kept in EventData.
	/// </summary>
	internal class MAP_EVENT
	{
		public int	mx;
		public int	my;
		public MapEventType	EventID;
		public byte	LayerID;
		public short[] Param = new short[3];
	}

	/// <summary>
	/// One map layer's geometry split by texture: each of eight texture slots has a vertex array, a
	/// GPU buffer and a chip count.
	/// </summary>
	internal class RenderInfo : rIRenderer, IDisposable
	{
		public int TotalChipCnt {
			get;
			set;
		}

		public bool IsAlphablend {
			get;
			set;
		}

		class TexData
		{
			public rVerticesP3TC vertex;
			public rVerticesBuffer<rVerticesP3TC> vbuffer;
			public int chipCnt;
		}

		/// <summary>
		/// The index is the texture slot, matching ChipTexture and the ImageID values in the chip
		/// table.
		/// </summary>
		private TexData[] _dates = new TexData[8];
		
		private rTexture[] _textures;
		
		public RenderInfo(rTexture[] texes)
		{
			_textures = texes;
			for (int i = 0; i < _dates.Length; i++) {
				_dates[i] = new TexData();
			}
		}
		
		~RenderInfo()
		{
			// Dispose only releases buffers that are still set, so the finalizer after an explicit
			// Dispose finds nothing left to release.
			Dispose();
		}
		
		public void Dispose ()
		{
			// Zeroing the counts lets the next MakeMapData refill this object.
			TotalChipCnt = 0;
			for (int i = 0; i < _dates.Length; i++) {
				_dates[i].chipCnt = 0;
				if (_dates[i].vertex != null) {
					_dates[i].vertex.Dispose();
					_dates[i].vertex = null;
				}
				if (_dates[i].vbuffer != null) {
					_dates[i].vbuffer.Dispose();
					_dates[i].vbuffer = null;
				}
			}
		}
		
		public void Render ()
		{
			rGraphics.I.SpriteColorShader.SetParameterWithDefaultTransform(0);
			rGraphics.I.SpriteColorShader.Set();
			
			rDrawMode drawMode = rDrawMode.TRIANGLES;
			for (int i = 0; i < _dates.Length; i++) {
				TexData d = _dates[i];
				// Slots without chips have no buffer and are skipped.
				if (d.chipCnt == 0)	continue;
				
				_textures[i].SetTexture(0);
				// The blend mode is set on each draw from this renderer's flag.
				rGraphics.I.AlphaBlend = IsAlphablend;
				d.vbuffer.Draw(drawMode);
			}
		}
		
		public void Bind ()
		{
			for (int i = 0; i < _dates.Length; i++) {
				TexData d = _dates[i];
				if (d.chipCnt > 0) {
					// Uploads the filled vertex arrays, so it must follow CreateBuffer and the
					// vertex filling in SetVertexData.
					d.vbuffer.Bind(d.vertex);
				}
			}
		}
		
		public void CreateBuffer ()
		{
			rVerticesP3TC tx = new rVerticesP3TC();
			for (int i = 0; i < _dates.Length; i++) {
				TexData d = _dates[i];
				if (d.chipCnt > 0) {
					d.vertex = new rVerticesP3TC();
					// Six vertices per chip, two triangles each.
					d.vertex.Create(d.chipCnt * 6);
					d.vbuffer = new rVerticesBuffer<rVerticesP3TC>();	// vbo生成
				}
			}

			tx = null;
		}
		
		public rVerticesP3TC GetBuffer (int texno)
		{
			// Texture numbers of 8 or more get null here and 0 from GetChipTextureCnt, and
			// AddChipTextureCnt ignores them.
			if (texno < _dates.Length) {
				return _dates[texno].vertex;
			}
			return null;
		}

		public int GetChipTextureCnt (int texno)
		{
			if (texno < _dates.Length) {
				return _dates[texno].chipCnt;
			}
			return 0;
		}

		public void AddChipTextureCnt (int texno)
		{
			if (texno < _dates.Length) {
				_dates[texno].chipCnt ++;
			}
		}
	}
}
