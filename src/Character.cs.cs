/*
 * Keeps the characters on a map, runs one round of turns over them, and draws each character with
 * its animation and shadow. CharacterManager holds the list it inherits plus a tile-to-character
 * map that GetObjectAtPos reads. StartTurn rebuilds that map, and each character drops its own
 * entry while it acts; RegistPos and RemovePos let other code keep the map in step. Turn is a
 * coroutine: players act first through one shared TurnProcessor, then the list is sorted and every
 * other valid character acts. CharacterRenderer switches a Bae between field and battle animation
 * data, and FieldCharacterRenderer loads the field data through a resource tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alvanix.rLib;

namespace JaldaVel
{
    /// <summary>
    /// キャラクター管理クラス
    /// </summary>
    public class CharacterManager<T> : MapObjectManagerBase<T>, ITurnUnit<bool> where T : CharacterBase
    {
        public const int PLAYER_MAX = 4;
        protected MapManager _mapManager;            // マップ管理
        protected CutSprite _iconCut;				// アイコンのスプライトカット
        /// <summary>
        /// A single processor serves every character, so only one character's actions are stepped
        /// at a time.
        /// </summary>
        private TurnProcessor<bool> _turnProcessor = new TurnProcessor<bool>();   // ターンの処理用
        /// <summary>
        /// Holds at most one character per tile, so GetObjectAtPos sees only the character
        /// registered last, even when several stand on the same tile.
        /// </summary>
        protected Dictionary<TilePos, T> _posCharaDic = new Dictionary<TilePos, T>();

        /// <summary>
        /// Every player is also in the main list, because AddPlayer passes it on to Add.
        /// </summary>
        public List<T> Players { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CharacterManager(MapManager mapManager, CutSprite cutsprite)
        {
            _mapManager = mapManager;
            _iconCut = cutsprite;
            Players = new List<T>();

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public virtual void Initialize()
        {

        }

        /// <summary>
        /// キャラクターの登録
        /// </summary>
        /// <param name="c">キャラクター</param>
        public override void Add(T c)
        {
            base.Add(c);
            // Init runs after the base registration, so every character added here gets the map
            // manager and icon cut, players included.
            c.Init(_mapManager, _iconCut);
        }

        /// <summary>
        /// プレーヤーの登録
        /// </summary>
        public void AddPlayer(T player)
        {
            // A player that is already listed is ignored, so it is neither added twice nor
            // initialized again.
            if (Players.Contains(player)) return;
            Players.Add(player);
            this.Add(player);
        }
         
        /// <summary>
        /// キャラクターの登録の削除
        /// </summary>
        /// <param name="c">キャラクター</param>
        public override bool Remove(T c)
        {
            if (c == null) return false;
            // The tile entry is dropped only when it points to this character, so another
            // character registered on the same tile keeps its entry.
            if (_posCharaDic.ContainsKey(c.Pos) && _posCharaDic[c.Pos] == c)
            {
                _posCharaDic.Remove(c.Pos);
            }
            return base.Remove(c);
        }

        public override void Clear ()
        {
            //プレイヤーキャラ以外削除
            foreach (T player in Players) _list.Remove (player);
            // Players are taken out of _list before base.Clear and added back afterwards through
            // Add, which runs Init on them again; all other characters are dropped.
            base.Clear ();
			_posCharaDic.Clear();

            foreach (T player in Players)
			{
				this.Add(player);
			    // Players must stand on distinct tiles here, since Dictionary.Add throws on a
			    // duplicate key.
			    _posCharaDic.Add(player.Pos, player);
			}
        }        
		
	    /// <summary>
	    /// キャラクターの登録
	    /// </summary>
	    public void RegistPos(T c)
	    {
	        // Invalid characters never get a tile entry from here.
	        if (!c.IsValid) return;
			if (_posCharaDic.ContainsKey(c.Pos))
            {
                // An existing entry on the tile is overwritten, so the last character registered
                // there wins.
                _posCharaDic[c.Pos] = c;
            }
            else
            {
                _posCharaDic.Add(c.Pos, c);
            }

	    }
	    /// <summary>
	    /// キャラクターの登録の削除
	    /// </summary>
	    public void RemovePos(T c)
	    {
	        // Same ownership check as Remove: a tile entry held by another character is left
	        // alone.
	        if (_posCharaDic.ContainsKey(c.Pos) && _posCharaDic[c.Pos] == c)
	        {
	            _posCharaDic.Remove(c.Pos);
	        }
	    }

        /// <summary>
        /// ターン処理管理
        /// </summary>
        public IEnumerator<bool> Turn()
        {
            // StartTurn rebuilds the tile map before anyone acts, so the removals below start from
            // fresh positions.
            this.StartTurn();   

            //プレイヤー
            for (int i = 0; i<Players.Count ; i++)
            {
                // This reads _list by the player index, so it relies on the players holding the
                // first Players.Count places of _list.
                T player = _list[i];
                // Whatever is registered on the player's tile is dropped before the validity
                // check, so even an invalid player clears that entry.
                _posCharaDic.Remove(player.Pos);

                if (!player.IsValid) continue;
								if (!player.IsTurnEnd)
								{
									// 行動できる
									while (player.CanActionOnTheTurn)
									{
										
											// The processor is set up before waiting on the
											// player's own movement; that wait yields true.
											_turnProcessor.Set(player);
											while (player.IsMove) yield return true;
										
										// Each processor step yields false. When Turn returns
										// false the outer loop checks CanActionOnTheTurn again, so
										// a character with several actions gets several passes.
										while (_turnProcessor.Turn())
										{
											yield return false;
										}
									}
	                _turnProcessor.FinishTurn();
								}
				        // Only valid players reach this check. While the script manager is busy
				        // the coroutine yields true, at least once, and waits until it is free.
				        if (GameMain.I.ScriptManager.IsBusy)
				        {
					        while (true)
					        {
						        yield return true;
						        if (!GameMain.I.ScriptManager.IsBusy) break;
					        }
				        }

        
            }

            // Non-player characters act in the order set by Sort: lower Priority first, then
            // nearer to the first player.
            Sort();

            //Enemy、NPCの動作
            for (int i = 0; i < _list.Count; i++)
            {
                T c = _list[i];
                if (c.Team == Team.Player)	continue;
                if (c.IsTurnEnd)					continue;
                // 前回位置から削除
                if (_posCharaDic.ContainsKey(c.Pos) && _posCharaDic[c.Pos] == c) _posCharaDic.Remove(c.Pos);
                if (c.IsValid)
                {
                    // Set is called once before the loop and again at the start of each pass.
                    _turnProcessor.Set(c);
                    
                    while (c.CanActionOnTheTurn)
                    {
                        _turnProcessor.Set(c);

                        while (_turnProcessor.Turn())
                        {
                            yield return false;
                        }
                    }
                    _turnProcessor.FinishTurn();
                    // After each character acts, the coroutine yields true once if any player has
                    // Hp of 0 or less, then goes on with the next character.
                    if (Players.Exists(p => p.Status.Hp <= 0))
                    {
                        yield return true;
                    }
                }

            }   // end for

            // The round ends only when no character is still moving; each frame of waiting yields
            // false.
            while (_list.Exists(c => c.IsMove))
            {
                yield return false;
            }

        }

        /// <summary>
        /// ターン開始
        /// </summary>
        public virtual void StartTurn()
        {
            // StartTurn is called on every character, valid or not. When two characters share a
            // tile, the first one in list order keeps the entry.
            _posCharaDic.Clear ();
            _list.ForEach (c => {
                c.StartTurn ();
                if (!_posCharaDic.ContainsKey (c.Pos)) {
                    _posCharaDic.Add (c.Pos, c);
                }
            });
        }

        /// <summary>
        /// ターンをリセット
        /// </summary>
        public virtual void ResetTurn()
        {
            _list.ForEach(c => c.ResetTurn());
        }

        /// <summary>
        /// ソートして列に並ぶ
        /// </summary>
        public void Sort()
        {
            // The priority difference is shifted left by 8 and added to the step-count difference
            // from Players[0], so Players must not be empty. Example: equal priorities with 3 and
            // 5 steps give -2, so the nearer character sorts first. Priorities 1000 and 0 give
            // 256000, which outweighs any step difference smaller than 256.
            _list.Sort((x, y) => 
            (x.Priority - y.Priority << 8) + ((Players[0].Pos - x.Pos).GetStepNum() - (Players[0].Pos - y.Pos).GetStepNum()));
        }
        /// <summary>
        /// True while any character in the list is moving.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                foreach(T c in _list)
                {
                    if(c.IsMove) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Looks only at the tile map, and gives null for a tile with no entry.
        /// </summary>
        public override T GetObjectAtPos(TilePos pos)
        {
            T t;
            if (_posCharaDic.TryGetValue(pos, out t))
                return t;

            return null;
        }
    }
    /// <summary>
    /// キャラクターの描画クラス
    /// </summary>
    public abstract class CharacterRenderer : ICharacterRenderer, rIRenderer, IDisposable
    {
        protected CharacterBase _chara;

        protected rTexture _fieldTexture;	    // フィールドで使用するテクスチャ
        protected rTexture _battleTexture;	    // バトルで使用するテクスチャ
        protected rTexture _swordTexture;
        protected rTexture _arrowTexture;
        protected rTexture _shieldTexture;

        // 動作用 
        protected BaeData[] _walkData = new BaeData[typeof(Direction).GetEnumValues().Length];    // 歩行アニメーション 上下左右4方向分
        /// <summary>
        /// Both direction arrays have one slot per Direction value, so Move and Wait index them by
        /// the cast direction.
        /// </summary>
        protected BaeData[] _waitData = new BaeData[typeof(Direction).GetEnumValues().Length];    // 待機アニメーション 上下左右4方向分
        protected BaeData _battleWaitData;
        protected BaeData _battleAttackData;
        protected BaeData _battleShootData;
        protected BaeData _battleDamageData;
        
        protected rSprite _shadow;

        /// <summary>
        /// Written only through the IsVisible setter and read by Render.
        /// </summary>
        private bool _isVisible;			    // 表示物として存在が可能かどうか（壁の内外で表示が変わるので）
        /// <summary>
        /// Set by SetPosition; Render draws nothing until a position has been given at least once.
        /// </summary>
        private bool _initialize;           // 初期化を荷完了しているかどうか

        public abstract void SetCostume();
        /// <summary>
        /// Holds the last requested animation ID, even when the matching data was missing and
        /// nothing played.
        /// </summary>
        public Data.AnimationID Animation { get; protected set; }
        public bool IsVisible
        {
            set
            {
                _isVisible = value;
            }
        }
        ///==============================================
        public rVector2 DeltaPosition { get; set; }
        
        public Bae Bae { get; set; }

        //=============================================

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CharacterRenderer(CharacterBase chara)
        {
            _chara = chara;
            Bae = chara.Visual;
            // Each renderer takes its own shadow sprite from the shared icon sprite set; Dispose
            // hands it back.
            _shadow = GameMain.I.IconSymbolSprite.GetSprite((int)Data.IconSymbolCut.Shadow, rAnchor.At.CENTER, false);
            // Doubles the shadow's scale on both axes and draws it at 60% alpha.
            _shadow.Matrix.M11 = _shadow.Matrix.M22 = 2f;
            _shadow.SetColor(new rVector4(1f, 1f, 1f, 0.6f));
            this.IsVisible = true;
        }
        /// <summary>
        /// The finalizer leaves the shared managers alone; only Dispose releases resources. Setting
        /// _shadow to null after deleting it keeps the delete to one time.
        /// </summary>
        ~CharacterRenderer()
        {
        }
        public virtual void Dispose()
        {
            if (_shadow != null)
            {
                // Clearing _shadow after the delete keeps a second Dispose call from deleting it
                // again.
                GameMain.I.IconSymbolSprite.DeleteSprite(_shadow);
                _shadow = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 座標を設定
        /// </summary>
        /// <param name="pos">座標（スクリーン座標）</param>
        public void SetPosition(rVector2 pos)
        {
            // The body and the shadow share the same screen offset. Example: pos (100, 200) with a
            // zero DeltaPosition puts both at (100, 176).
            Bae.Position.x = pos.x + 0 + this.DeltaPosition.x;
            Bae.Position.y = pos.y + -24 + this.DeltaPosition.y;
            // Depth comes from the character's tile through ZOrder; the shadow gets a base of
            // -5005.5 instead of -5000, which separates the two layers.
            Bae.Position.z = ZOrder.GetZOrder(_chara.Pos, -5000f);
            _shadow.Matrix.M41 = pos.x + 0 + DeltaPosition.x;
            _shadow.Matrix.M42 = pos.y + -24 + DeltaPosition.y;
            _shadow.Matrix.M43 = ZOrder.GetZOrder(_chara.Pos, -5005.5f);
            _shadow.IsUpdate = true;
            _initialize = true;
        }
        /// <summary>
        /// キャラクターの描画
        /// </summary>
        public void Render()
        {
            if (_isVisible & _initialize)
            {
                // The render state is pushed and popped around the draw, so turning on alpha
                // blending here does not leak to later draws.
                rGraphics.I.PushRenderState();

                rGraphics.I.AlphaBlend = true;
                // Alpha is copied from the character on every frame, so fades set on the character
                // show up without further calls.
                Bae.Alpha = _chara.Alpha;
                Bae.Render();

                _shadow.Render();

                rGraphics.I.PopRenderState();
            }
        }

        /// <summary>
        /// 攻撃状態
        /// </summary>
        public void Attack()
        {
            // Does nothing when no attack data is loaded. Otherwise it plays once in EndStop mode,
            // with the sword texture as the weapon image.
            if (_battleAttackData != null)
            {
                Bae.CharaImage = _battleTexture;
                Bae.WeaponImage = _swordTexture;
                Bae.Set(_battleAttackData, Bae.PlayMode.EndStop);
                Animation = Data.AnimationID.AttackAnime;
                _shadow.IsVisible = true;
            }
        }

        /// <summary>
        /// 攻撃状態
        /// </summary>
        public void Shoot()
        {
            // Like Attack, but it uses the arrow texture and the shoot data.
            if (_battleShootData != null)
            {
                Bae.CharaImage = _battleTexture;
                Bae.WeaponImage = _arrowTexture;
                Bae.Set(_battleShootData, Bae.PlayMode.EndStop);
                Animation = Data.AnimationID.ShootAnime;
                _shadow.IsVisible = true;
            }
        }

        /// <summary>
        /// ダメージを受けた状態
        /// </summary>
        public void Damage()
        {
            if (_battleDamageData != null)
            {
                Bae.CharaImage = _battleTexture;
                Bae.Set(_battleDamageData, Bae.PlayMode.EndStop, true);
                Animation = Data.AnimationID.DamageAnime;
                _shadow.IsVisible = true;
            }
        }

        /// <summary>
        /// 死亡状態
        /// </summary>
        public virtual void Die()
        {
            // Reuses the damage animation data but records DieAnime as the current animation.
            if (_battleDamageData != null)
            {
                Bae.CharaImage = _battleTexture;
                Bae.Set(_battleDamageData, Bae.PlayMode.EndStop, true);
                Animation = Data.AnimationID.DieAnime;
                _shadow.IsVisible = true;
            }
        }
        /// <summary>
        /// 戦闘待ち状態
        /// </summary>
        public void BattleWait()
        {
            // The only battle state that loops, and the only one that sets the shield image.
            if (_battleWaitData != null)
            {
                Bae.CharaImage = _battleTexture;
                Bae.ShieldImage = _shieldTexture;
                Bae.Set(_battleWaitData, Bae.PlayMode.Loop, true);
                Animation = Data.AnimationID.BattleWaitAnime;
                _shadow.IsVisible = true;
            }
        }
        /// <summary>
        /// 移動状態
        /// </summary>
        /// <param name="dir">移動方向</param>
        public virtual void Move(Direction dir)
        {
			// An out-of-range or unloaded direction leaves the current animation and Animation
			// unchanged.
			if ( 0 <= (int)dir && (int)dir < _walkData.Length && _walkData[(int)dir] != null )
            {
                Bae.CharaImage = _fieldTexture;
                Bae.Set(_walkData[(int)dir], Bae.PlayMode.Loop);
                Animation = Data.AnimationID.WalkAnime;
                _shadow.IsVisible = true;
            }
        }
        /// <summary>
        /// 待機状態
        /// </summary> 
        /// <param name="dir">待機方向</param>
        public virtual void Wait(Direction dir)
        {
			if ( 0 <= (int)dir && (int)dir < _waitData.Length && _waitData[(int)dir] != null )
            {
                Bae.CharaImage = _fieldTexture;
                Bae.Set(_waitData[(int)dir], Bae.PlayMode.Loop);
                Animation = Data.AnimationID.WaitAnime;
                _shadow.IsVisible = true;
            }
        }
        /// <summary>
        /// The base versions of UseItem, Sitdown and StandupNoFoot play the battle wait and then
        /// overwrite Animation with their own ID. Sitdown and StandupNoFoot hide the shadow.
        /// </summary>
        public virtual void UseItem(Direction dir)
        {
            BattleWait ();
            Animation = Data.AnimationID.ItemAnime;
            _shadow.IsVisible = true;
        }
        public virtual void Sitdown(Direction dir)
        {
            BattleWait ();
            Animation = Data.AnimationID.SitdownAnime;
            _shadow.IsVisible = false;
        }
        public virtual void StandupNoFoot(Direction dir)
        {
            BattleWait ();
            Animation = Data.AnimationID.StandupBustAnime;
            _shadow.IsVisible = false;
        }
		
			public void Anime (Data.AnimationID anime, Direction dir)
			{
				// Animation is set before dispatching. IDs with no case, such as DieAnime or
				// BattleWaitAnime, change only Animation, and a handler whose data is missing
				// still leaves the requested ID recorded.
				Animation = anime;
				switch (anime) {
				case Data.AnimationID.WaitAnime:
					Wait (dir);
					break;
				case Data.AnimationID.WalkAnime:
					Move (dir);
					break;
				case Data.AnimationID.SitdownAnime:
					Sitdown (dir);
					break;
				case Data.AnimationID.ItemAnime:
					UseItem (dir);
					break;
				case Data.AnimationID.StandupBustAnime:
					StandupNoFoot (dir);
					break;
				case Data.AnimationID.AttackAnime:
					Attack ();
					break;
				case Data.AnimationID.ShootAnime:
					Shoot ();
					break;
				case Data.AnimationID.DamageAnime:
					Damage ();
					break;
				}
			}
    }

    /// <summary>
    /// Loads every texture and animation by ID from the "Common" set through its own resource tag,
    /// which Dispose frees.
    /// </summary>
    public class FieldCharacterRenderer : CharacterRenderer
    {
        protected rResourceTag _resTag = new rResourceTag("FieldChara");

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FieldCharacterRenderer(CharacterBase c, Data.Character charaData, bool costume) : base(c)
        {
            // The field animation table entry is picked by the character data's FieldAnime value
            // and gives the resource IDs for each direction and pose.
            _fieldAnimeData = Data.FieldCharaAnime.sFieldCharaAnime[(int)charaData.FieldAnime];
            _battleTexture = null;
            _swordTexture = null;
            _arrowTexture = null;
            _shieldTexture = null;
            if(costume)
            {
                // _fieldTexture is still null at this point, so SetCostume skips its release
                // branch while the object is being built.
                SetCostume();
            }
            else
            {
                _fieldTextureResourceID = charaData.Texture;
                _fieldTexture = _resTag.Get<rTexture>((int)_fieldTextureResourceID, "Common");
                _fieldTexture.SetFilter(rTextureFilterMode.Linear, rTextureFilterMode.Linear, rTextureFilterMode.Linear);
            }

            // One walk and one wait animation are loaded per direction slot, so the table's Walk
            // and Wait arrays must have at least that many entries.
            for (int i = 0; i < _walkData.Length; ++ i)
            {
                _walkData[i] = _resTag.Get<BaeData>((int)_fieldAnimeData.Walk[i], "Common");
            }
            for (int i = 0; i < _waitData.Length; ++ i)
            {
                _waitData[i] = _resTag.Get<BaeData>((int)_fieldAnimeData.Wait[i], "Common");
            }
            _useItem = _resTag.Get<BaeData>((int)_fieldAnimeData.Item, "Common");
            _sitdown = _resTag.Get<BaeData>((int)_fieldAnimeData.Sitdown, "Common");
            _ghost = _resTag.Get<BaeData>((int)_fieldAnimeData.Ghost, "Common");
        }
        public FieldCharacterRenderer(CharacterBase c, Data.Character charaData) : this(c, charaData, false) {}

        public override void Dispose()
        {
            // Frees the tag's resources before the base class returns the shadow sprite.
            _resTag.Free();
            base.Dispose();
        }

        public override void SetCostume()
        {
            // Runs only when a texture is already held: the old ID is looked up through the tag
            // once more and the reference is dropped.
            if (_fieldTexture != null)
            {
                _resTag.Get<rTexture>((int)_fieldTextureResourceID, "Common");
                _fieldTexture = null;
            }
            // The texture ID comes from the costume manager, and the texture gets linear filtering
            // like the non-costume path.
            _fieldTextureResourceID = GameMain.I.CostumeManager.GetPlayerFieldTexture();
            _fieldTexture = _resTag.Get<rTexture>((int)_fieldTextureResourceID, "Common");
            _fieldTexture.SetFilter(rTextureFilterMode.Linear, rTextureFilterMode.Linear, rTextureFilterMode.Linear);
        }

        /// <summary>
        /// 移動状態
        /// </summary>
        /// <param name="dir">移動方向</param>
        public override void Move(Direction dir)
        {
            base.Move(dir);
            // The base call picks the walk data first, then the table decides per direction
            // whether the sprite is mirrored.
            Bae.FlipH = _fieldAnimeData.Flip[(int)dir];
            _shadow.IsVisible = true;
        }

        /// <summary>
        /// 待機状態
        /// </summary>
        /// <param name="dir">待機方向</param>
        public override void Wait(Direction dir)
        {
            base.Wait(dir);
            Bae.FlipH = _fieldAnimeData.Flip[(int)dir];
            _shadow.IsVisible = true;
        }
        public override void UseItem(Direction dir)
        {
            // Does not touch Animation; Anime has already set it before calling here.
            Bae.CharaImage = _fieldTexture;
            Bae.Set(_useItem, Bae.PlayMode.EndStop, true);
            _shadow.IsVisible = true;
        }
        public override void Sitdown(Direction dir)
        {
            Bae.CharaImage = _fieldTexture;
            Bae.Set(_sitdown, Bae.PlayMode.EndStop, true);
            Bae.FlipH = _fieldAnimeData.Flip[(int)dir];
            _shadow.IsVisible = false;
        }
        public override void StandupNoFoot(Direction dir)
        {
            Bae.CharaImage = _fieldTexture;
            // StandupNoFoot plays the ghost data once, mirrored per direction, with the shadow
            // hidden.
            Bae.Set(_ghost, Bae.PlayMode.EndStop, true);
            Bae.FlipH = _fieldAnimeData.Flip[(int)dir];
            _shadow.IsVisible = false;
        }

        /// <summary>
        /// Filled in by the constructor and read by the pose overrides above.
        /// </summary>
        Data.FieldCharaAnime _fieldAnimeData;
        Data.ResourceID _fieldTextureResourceID;
        BaeData _useItem;
        BaeData _sitdown;
        BaeData _ghost;
    }
}
