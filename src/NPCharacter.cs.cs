/*
 * Defines a non-player character that stands still on the field, carries a talk script, and has no
 * turn behavior of its own. Its constructor builds a fixed, neutral NPC status and a field
 * renderer and shows the wait pose. Update puts it back into the wait pose when a move ends, and
 * SetDirection replays the current animation facing the new way.
 */
using System.Collections;
using System.Collections.Generic;
using Alvanix.rLib;

namespace JaldaVel
{
    /// <summary>
    /// NPCのキャラクタークラス 
    /// </summary>
    public class NPCharacter : CharacterBase
    {
        public Data.ResourceID TalkScript { get; protected set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NPCharacter(Data.NPCharacterID id, Data.NPCharacter data, Data.Character cdata) : this(id, cdata, data.Script)
        {
            _data = data;
            // Runs after the chained constructor, so the data's default animation replaces the
            // wait pose set there.
            _renderer.Anime(data.DefaultAnime, Dir);
        }
        public NPCharacter(Data.NPCharacterID id, Data.Character cdata, Data.ResourceID script) : base((int)id)
        {
            Status = new NPCharacterStatus();
            Type = ObjectType.Npc;
            TalkScript = script;
            Name = id.ToString();
            // A Priority of 1000 sorts NPCs after lower-priority characters in
            // CharacterManager.Sort.
            Priority = 1000;
            Team = Team.Neutral;
            Speed = 0.2f;
            Status.IsFixed = true;
            _renderer = new FieldCharacterRenderer(this, cdata);  
            _renderer.Wait(Dir);
        }
        ~NPCharacter()
        {
        }

        public override void Dispose()
        {
            base.Dispose(); 
        }

        public override void Update(float dlt)
        {
            // Records the move flag before the base update, so the frame on which a move ends
            // switches the renderer to the wait pose.
            bool move = _move;
            base.Update(dlt);
            if (move && !_move) _renderer.Wait(Dir);
        }

        /// <summary>
        /// ターン毎の挙動はここで定義
        /// </summary>
        public override IEnumerator<bool> Turn()
        {
            // Ends at once, so an NPC takes no action of its own in a turn.
            yield break;
        }
        public override void StartTurn()
        {
            base.StartTurn();
        }

        public override void SetDirection(Direction dir)
        {
            base.SetDirection(dir);
            _renderer.Anime(_renderer.Animation, dir);
        }

        private Data.NPCharacter _data;
    }
}
