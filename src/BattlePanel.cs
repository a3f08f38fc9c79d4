/*
 * Draws a close-up battle view: a background sprite plus attacker and defender poses, all shifted
 * by one fixed translation matrix. Open and PlayAnime reach each character's renderer by briefly
 * swapping in the panel's own Bae, starting a pose on it, and restoring the original, so the
 * map-side Bae is left in place. Update advances both panel Bae objects only while the panel is
 * open. Render draws the defender at the attacker's offset mirrored through the panel origin.
 * Close returns both characters to their wait pose on their current renderers and clears the
 * references, and Set supplies the background texture.
 */
using System;
using Alvanix.rLib;

namespace JaldaVel
{
    public class BattlePanel : rIRenderer, IDisposable
    {
        private rSprite _bgSprite = new rSprite(false);

        private rMatrix4 _matrix = rMatrix4.Identity;

        private bool _isSword;

        private CharacterBase _attacker;
        private CharacterBase _diffender;

        private Bae _attackerBae;
        private Bae _diffenderBae;

        private rVector3 _attackerPos;

        private rTexture _bg;

        public bool IsBusy { get; protected set; }

        public bool IsOpen { get; protected set; }

        /// <summary>
        /// The attacker's panel-local offset plus the matrix translation. For a player with a
        /// sword, (100,50,5) becomes (580,270,-105).
        /// </summary>
        public rVector3 AttackerPos{ get{
                return new rVector3(_attackerPos.x + _matrix.M41, _attackerPos.y + _matrix.M42, _attackerPos.z + _matrix.M43);
            }
        }

        /// <summary>
        /// x and y of the attacker offset are negated but z is kept, matching Render. For the same
        /// player sword case this gives (380,170,-105).
        /// </summary>
        public rVector3 DiffenderPos{ get{
                return new rVector3(-_attackerPos.x + _matrix.M41, -_attackerPos.y + _matrix.M42, _attackerPos.z + _matrix.M43);
            }
        }

        public BattlePanel()
        {

            _bgSprite.Shader = rGraphics.I.SpriteShader;
            _bgSprite.SetRectVertex(rAnchor.At.CenterCenter, false);

            // These translation entries place the whole panel. Render pushes this matrix, and the
            // Pos properties add the same three values by hand.
            _matrix.M41 = 480.0f;
            _matrix.M42 = 220.0f;
            _matrix.M43 = -110.0f;
            _attackerBae = new Bae();
            _diffenderBae = new Bae();
        }

        ~BattlePanel()
        {
        }

        /// <summary>
        /// The Bae objects and sprite are released and the fields cleared, so the panel cannot be
        /// opened or rendered again after this.
        /// </summary>
        public void Dispose()
        {
            _attackerBae.Dispose();
            _diffenderBae.Dispose();
            _bgSprite.Dispose();
            _attackerBae = null;
            _diffenderBae = null;
            _bgSprite = null;
        }

        public void Set(rTexture bg)
        {
            _bg = bg;
            _bgSprite.SetTexture(bg, true);
        }

        public void Open(CharacterBase attacker, CharacterBase diffender, bool sword)
        {
            // A second Open while already open is ignored, so Close must run before switching to
            // another pair of characters.
            if (IsOpen) return;
            IsOpen = true;
            _attacker = attacker;
            // The attacker renderer's Bae is swapped for the panel's copy while BattleWait runs,
            // then the original is put back, so the battle pose is set on the panel copy.
            var t = attacker.CharacterRenderer.Bae;
            attacker.CharacterRenderer.Bae = _attackerBae;
            attacker.CharacterRenderer.BattleWait();
            attacker.CharacterRenderer.Bae = t;

            _diffender = diffender;
            // The defender's Bae is reset on every Open, even when there is no defender. The
            // attacker's Bae is not reset here.
            _diffenderBae.Initialize();
            // A null defender is allowed; then only the attacker is posed, updated against and
            // drawn.
            if (diffender != null)
            {
                t = diffender.CharacterRenderer.Bae;
                diffender.CharacterRenderer.Bae = _diffenderBae;
                diffender.CharacterRenderer.BattleWait();
                diffender.CharacterRenderer.Bae = t;
            }

            // Player attackers sit on the positive side and all other teams on the negative side,
            // so the mirrored defender always lands opposite. Sword attacks use the nearer offset,
            // (100,50) against (120,70).
            if (attacker.Team == Team.Player)
            {
                if (sword)
                {
                    _attackerPos = new rVector3(100.0f, 50.0f, 5.0f);
                }
                else
                {
                    _attackerPos = new rVector3(120.0f, 70.0f, 5.0f);
                }
            }
            else
            {
                if (sword)
                {
                    _attackerPos = new rVector3(-100.0f, -50.0f, 5.0f);
                }
                else
                {
                    _attackerPos = new rVector3(-120.0f, -70.0f, 5.0f);
                }
            }

            _isSword = sword;
            IsBusy = true;
        }

        public void Close()
        {
            if (!IsOpen) return;
            IsOpen = false;
            // Open has already dereferenced the attacker, so it is non-null here. Each character
            // goes back to its wait pose facing its current Dir through CurrentRenderer rather
            // than CharacterRenderer.
            _attacker.CurrentRenderer.Wait(_attacker.Dir);
            if (_diffender != null )
            {
                _diffender.CurrentRenderer.Wait(_diffender.Dir);
            }
            _attacker = _diffender = null;
            IsBusy = false;
        }

        /// <summary>
        /// The flag picks which side plays the animation. A side with no character is skipped, and
        /// the same Bae swap as in Open is used.
        /// </summary>
        public void PlayAnime(bool attacker, JaldaVel.Data.AnimationID anime)
        {
            if (attacker)
            {
                if (_attacker != null)
                {
                    var t = _attacker.CharacterRenderer.Bae;
                    _attacker.CharacterRenderer.Bae = _attackerBae;
                    _attacker.CharacterRenderer.Anime(anime, _attacker.Dir);
                    _attacker.CharacterRenderer.Bae = t;
                }
            }
            else
            {
                if (_diffender != null)
                {
                    var t = _diffender.CharacterRenderer.Bae;
                    _diffender.CharacterRenderer.Bae = _diffenderBae;
                    _diffender.CharacterRenderer.Anime(anime, _diffender.Dir);
                    _diffender.CharacterRenderer.Bae = t;
                }
            }
        }

        public void Update(float dlt)
        {
            // Both Bae objects get the same delta, and only while open with at least one
            // character.
            if (_attacker == null && _diffender == null) return;
            if(!IsOpen) return;
            _attackerBae.Update(dlt);
            _diffenderBae.Update(dlt);
        }

        public void Render()
        {
            // Drawing depends on the character references rather than IsOpen. Close clears both
            // references, so nothing is drawn after it.
            if (_attacker != null || _diffender != null)
            {
                rGraphics.I.PushMatrix(ref _matrix);
                _bgSprite.Render();

                // The Bae position is overwritten only for this draw, inside the pushed matrix,
                // and restored right after, so its stored position is unchanged.
                var pos = _attackerPos;
                var t = _attackerBae.Position;
                _attackerBae.Position = pos;
                _attackerBae.Render();
                _attackerBae.Position = t;
                if (_diffender != null)
                {
                    // Negating x and y mirrors the attacker's offset, for example (120,70,5)
                    // becomes (-120,-70,5).
                    pos.x = -pos.x;
                    pos.y = -pos.y;
                    t = _diffenderBae.Position;
                    _diffenderBae.Position = pos;
                    _diffenderBae.Render();
                    _diffenderBae.Position = t;
                }
                // Pops the matrix pushed above, so later drawing is not shifted.
                rGraphics.I.PopMatrix();
            }
        }
    }
}
