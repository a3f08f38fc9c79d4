/*
 * Draws the player character, extending FieldCharacterRenderer with equipment and battle graphics.
 * The equipment setters swap the sword, shield and bow textures by resource ID, freeing the old
 * texture and loading the new one from the Common group. The constructor loads the battle
 * animation set chosen by the character data, and through SetCostume the costume's battle texture.
 * Die then plays the battle death animation with that texture.
 */
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// プレイヤーレンダラー
    /// </summary>
    public class DungeonPlayerRenderer : FieldCharacterRenderer
    {
        private BaeData _battleDeadData;                    //バトル時死亡アニメ
        protected BattleCharaAnime _battleAnimeData;        //バトル時アニメデータ
        //プレイヤー用テクスチャのリソースIDを記録しておく
        private ResourceID _swordID;
        /// <summary>
        /// Same convention as _swordID: a negative ID means no texture is held, so nothing is
        /// freed.
        /// </summary>
        private ResourceID _shieldID;
        private ResourceID _arrowID;
        //バトル用
        private ResourceID _battleTextureResourceID;

        /// <summary>
        /// 武器テクスチャ
        /// </summary>
        public ResourceID SwordTexture
        {
            set
            {
                // Assigning the current ID does nothing, so the same texture is not freed and
                // loaded again.
                if (_swordID != value)
                {
                    if ((int)_swordID >= 0)
                    {
                        // The old texture is freed first, so each held ID has exactly one Get
                        // outstanding from this setter.
                        _resTag.Free<rTexture>((int)_swordID, "Common");
                    }
                    if ((int)value >= 0)
                    {
                        _swordTexture = _resTag.Get<rTexture>((int)value, "Common");
                        // Nearest filtering avoids blending neighboring texels when the texture is
                        // scaled.
                        _swordTexture.SetFilter(rTextureFilterMode.Nearest, rTextureFilterMode.Nearest, rTextureFilterMode.Nearest);
                    }
                    else
                    {
                        // A negative value clears the texture, and the ID is still recorded.
                        _swordTexture = null;
                    }
                    _swordID = value;
                }
            }
        }

        /// <summary>
        /// 防具テクスチャ
        /// </summary>
        public ResourceID ShieldTexture
        {
            set
            {
                // Same swap rules as SwordTexture, for the shield slot.
                if (_shieldID != value)
                {
                    if ((int)_shieldID >= 0)
                    {
                        _resTag.Free<rTexture>((int)_shieldID, "Common");
                    }
                    if ((int)value >= 0)
                    {
                        _shieldTexture = _resTag.Get<rTexture>((int)value, "Common");
                        _shieldTexture.SetFilter(rTextureFilterMode.Nearest, rTextureFilterMode.Nearest, rTextureFilterMode.Nearest);
                    }
                    else
                    {
                        _shieldTexture = null;
                    }
                    _shieldID = value;
                }
            }
        }

        /// <summary>
        /// 弓テクスチャ
        /// </summary>
        public ResourceID ArrowTexture
        {
            set
            {
                // Same swap rules as SwordTexture, for the bow slot.
                if (_arrowID != value)
                {
                    if ((int)_arrowID >= 0)
                    {
                        _resTag.Free<rTexture>((int)_arrowID, "Common");
                    }
                    if ((int)value >= 0)
                    {
                        _arrowTexture = _resTag.Get<rTexture>((int)value, "Common");
                        _arrowTexture.SetFilter(rTextureFilterMode.Nearest, rTextureFilterMode.Nearest, rTextureFilterMode.Nearest);
                    }
                    else
                    {
                        _arrowTexture = null;
                    }
                    _arrowID = value;
                }
            }
        }

        public DungeonPlayerRenderer(CharacterBase c, Character charaData) : base(c, charaData, true)
        {
            //バトル用アニメ
            var animedb = _resTag.Get<rDatabase<BattleCharaAnime>>("BattleCharaAnimeDB");
            // Without the animation table, the battle texture and animations stay unloaded.
            if (animedb != null)
            {
                //バトルアニメリスト
                _battleAnimeData = animedb.GetData((int)charaData.BattleAnime);
                //コスチュームによってテクスチャ差し替え
                SetCostume();

                // The battle animations come from the entry chosen by charaData.BattleAnime. The
                // death animation is the fixed dead_bab resource.
                _battleWaitData = _resTag.Get<BaeData>((int)_battleAnimeData.WaitAnime, "Common");
                _battleAttackData = _resTag.Get<BaeData>((int)_battleAnimeData.AttackAnime, "Common");
                _battleShootData = _resTag.Get<BaeData>((int)_battleAnimeData.ShootAnime, "Common");
                _battleDamageData = _resTag.Get<BaeData>((int)_battleAnimeData.DamageAnime, "Common");
                _battleDeadData = _resTag.Get<BaeData>((int)ResourceID.dead_bab, "Common");
            }
        }

        public override void SetCostume()
        {
            base.SetCostume();

            // The previous battle texture is freed before a new one is loaded. On the first call
            // from the constructor it is null, so nothing is freed.
            if (_battleTexture != null)
            {
                _resTag.Free<rTexture>((int)_battleTextureResourceID, "Common");
                _battleTexture = null;
            }
            // The costume manager supplies the texture ID, so a costume change needs only another
            // SetCostume call.
            _battleTextureResourceID = GameMain.I.CostumeManager.GetPlayerBattleTexture();
            _battleTexture = _resTag.Get<rTexture>((int)_battleTextureResourceID, "Common");
            _battleTexture.SetFilter(rTextureFilterMode.Nearest, rTextureFilterMode.Nearest, rTextureFilterMode.Nearest);
        }

        /// <summary>
        /// 死亡
        /// </summary>
        public override void Die()
        {
            // Switches to the battle texture and plays the death animation in EndStop mode. The
            // base Die is not called.
            Bae.CharaImage = _battleTexture;
            Bae.Set(_battleDeadData, JaldaVel.Bae.PlayMode.EndStop, true);
        }
    }
}
