/*
 * Manages a floor's characters and its random enemy population. Initialize and SetDB supply the
 * floor number, the spawn interval and the encounter and skill tables that enemy creation reads.
 * AddRandomEnemy draws an enemy type weighted by the floor's encounter odds and builds it through
 * Add, which looks up enemy and skill data and registers the new character. StartTurn counts turns
 * and, on each interval, places a fresh enemy on a free land tile away from the players.
 */
using System;
using System.Linq;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    public class DungeonCharacterManager : CharacterManager<CharacterBase>
    {
        protected FloorManager _floor;
        protected rDatabase<SkillData> _skillDB;
        private rDatabase<EncounterData> _encounterDB;
        private int _floorNo;           //遊園しているフロア
        /// <summary>
        /// Turns counted since Initialize.
        /// </summary>
        private int _turnNum;
        /// <summary>
        /// Spawn interval in turns.
        /// </summary>
        private int _enemyAddTurn;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mapManager">マップ管理</param>
        /// <param name="iconCut">カットデータ</param>
        public DungeonCharacterManager(MapManager mapManager, FloorManager floor, CutSprite iconCut) : base(mapManager, iconCut)
        {
            _floor = floor;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="floor">現在の階</param>
        public void Initialize(int floor, int enemyAddTurn)
        {
            base.Initialize();
            _floorNo = floor;
            _turnNum = 0;
            _enemyAddTurn = enemyAddTurn;
        }

        /// <summary>
        /// データベースの設定
        /// </summary>
        public void SetDB(rDatabase<EncounterData> encountDB, rDatabase<SkillData> skillDB)
        {
            _encounterDB = encountDB;
            _skillDB = skillDB;
        }

        /// <summary>
        /// スキルデータベースの設定
        /// </summary>
        public void SetSkillDB()
        {
        }

        public EnemyCharacter AddRandomEnemy(params EnemyID[] without)
        {
            EnemyCharacter chara = null;
            // Floors past the last Odds column of the first encounter entry use that last column.
            // With 10 columns, floor 12 uses index 9.
            var floor = _floorNo < _encounterDB.DB[0].Odds.Length ? _floorNo : _encounterDB.DB[0].Odds.Length - 1;
            int allValue = 0;
            foreach (var encount in _encounterDB.DB)
            {
                allValue += encount.Odds[floor];
            }
            bool retry;
            do
            {
                retry = false;
                // Weighted draw: each entry's odds are subtracted in turn until the value goes
                // negative. For example, odds 5, 3 and 2 total 10, and a draw of 6 passes the
                // first entry and stops on the second.
                int rnd = GameMain.I.Random.Next(0, allValue - 1);
                foreach (var encount in _encounterDB.DB)
                {
                    rnd -= encount.Odds[floor];
                    if (rnd < 0)
                    {
                        //除外指定された敵だったらやり直し
                        if (Array.Exists(without, id => id == encount.Enemy))
                        {
                            // An excluded pick restarts the whole draw with a new number, keeping
                            // the same weights.
                            retry = true;
                            break;
                        }

                        chara = Add(encount.Enemy);
                        break;
                    }
                }
            } while (retry);
            return chara;
        }

        public EnemyCharacter Add(EnemyID kind)
        {
            var enemyData = GameMain.I.Database.EnemyDB.GetData((int)kind);
            // The skill row is chosen by the enemy's skill type.
            var skillData = _skillDB.GetData((int)enemyData.Skill.Type);
            var chara = new EnemyCharacter(kind, enemyData, skillData, _floor);

            // Registers the character through the base Add overload.
            Add(chara);
            return chara;
        }


        public override void StartTurn()
        {
            // Example: with an interval of 30, spawns are tried on turns 30, 60 and 90 while fewer
            // than 19 characters exist.
            if (++_turnNum % _enemyAddTurn == 0 && this.Count < 19)
            {
                var enemy = AddRandomEnemy();
                TilePos pos;
                do
                {
                    // Random tiles are drawn again until one is land, at least 7 steps from every
                    // player, and unoccupied.
                    pos.x = (short)GameMain.I.Random.Next(0, _mapManager.Map.Width - 1);
                    pos.y = (short)GameMain.I.Random.Next(0, _mapManager.Map.Height - 1);
                } while (!_mapManager.Map.IsLand(pos) || Players.Exists(p => (p.Pos - pos).GetStepNum() < 7) || _posCharaDic.ContainsKey(pos));
                enemy.SetPosition(pos);

            }
            base.StartTurn();
        }
    }
}
