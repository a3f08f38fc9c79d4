/*
 * Runs a debug window tree from the virtual pad. Holding Start for more than 1.0 of hold time
 * opens the root window, and a Start trigger closes it. While it is open, the pad is flagged as
 * Used each frame. AddDungeonDebug and AddTownDebug insert a named subtree at the front of the
 * root window, and the matching Remove methods find that subtree by name, dispose it and detach
 * it. Those four methods carry Conditional("USE_DEBUG_MENU"), so calls to them are dropped at
 * compile time unless the caller defines that symbol. The dungeon controls act on
 * floor.CharaManager.Players[0] and read sibling controls back through cp.Parent.Find by label, so
 * labels within one window must stay unique and match those lookups.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Alvanix.rLib;
using Alvanix.rLib.Debug;
using JaldaVel.Data;

namespace JaldaVel
{
    public class DebugMenu : rIActor, rIRenderer, System.IDisposable
    {
        /// <summary>
        /// Dispose, Update and Render all use this directly, so it must be assigned before any of
        /// them runs.
        /// </summary>
        public rWindow RootWindow { get; private set; }

        public DebugMenu()
        {
        }

        public void Dispose()
        {
            RootWindow.Dispose();
        }
                
        public void Update(float delta)
        {
            // Opening is checked only while the window is closed, so a long Start hold does not
            // reopen it each frame.
            if ( !RootWindow.IsOpen && 1.0f < GameMain.I.VirtualPad.GetHoldTime(VButton.Start))
            {
                RootWindow.Open();
            }

            RootWindow.Update(delta);

            // While open, the menu gets the pad's controls, a Start trigger closes it, and Used is
            // set on every open frame, including the one on which it closes.
            if( RootWindow.IsOpen)
            {
                RootWindow.Controll(GameMain.I.VirtualPad);

                if (GameMain.I.VirtualPad.Trig.Check(VButton.Start))
                {
                    RootWindow.Close();
                }
                GameMain.I.VirtualPad.Used = true;
            }
        }

        public void Render()
        {
            RootWindow.Render();
        }

        /// <summary>
        /// These values are the choices shown in the Name combo when Kind is Money, index 7.
        /// </summary>
        private enum eMoney
        {
            Money1000 = 1000,
            Money10000 = 10000,
        }

        /// <summary>
        /// Because of Conditional, the calls to this method and their argument expressions are
        /// removed unless USE_DEBUG_MENU is defined where it is called.
        /// </summary>
        [System.Diagnostics.Conditional("USE_DEBUG_MENU")]
        public void AddDungeonDebug(FloorManager floor, DungeonDBSet db, rDatabase<SkillData> skillDB)
        {
            var dun = new rWindow("Dungeon");
            // Inserted at index 0 so the dungeon window is listed before the existing entries of
            // the root window.
            RootWindow.Insert(0, dun);
            {
                var setting = new rWindow("PlayerSetting");
                dun.Add(setting);

                var cp_level = new rIntValue("Level", 0, 99);
                // Each InitEv handler fills its control from the live status of Players[0] when
                // the control initialises, so the fields start from current values rather than
                // fixed defaults.
                cp_level.InitEv += (cp) =>
                {
                    cp.Value = floor.CharaManager.Players[0].Status.Level;
                };
                setting.Add(cp_level);
                var cp_hp = new rIntValue("Hp", 0, 999);
                cp_hp.InitEv += (cp) =>
                {
                    cp.Value = floor.CharaManager.Players[0].Status.Hp;
                };
                setting.Add(cp_hp);
                var cp_strength = new rIntValue("Strength", 0, 999);
                cp_strength.InitEv += (cp) =>
                {
                    cp.Value = floor.CharaManager.Players[0].Status.StrengthSum;
                };
                setting.Add(cp_strength);
                var cp_ap = new rIntValue("AttackPt", 0, 999);
                cp_ap.InitEv += (cp) =>
                {
                    cp.Value = floor.CharaManager.Players[0].Status.AttackPt;
                };
                setting.Add(cp_ap);
                var cp_satiety = new rIntValue("Satiety", 0, 999, 5);
                cp_satiety.InitEv += (cp) =>
                {
                    cp.Value = floor.CharaManager.Players[0].Status.Satiety;
                };
                setting.Add(cp_satiety);
                var cp_set = new rLabel("Set");
                cp_set.ActionEv += (cp) =>
                {
                    // The Set action requires Players[0] to be a DungeonPlayerCharacter, since its
                    // status is written without a null check.
                    var player = floor.CharaManager.Players[0] as DungeonPlayerCharacter;
                    // When Level differs, only Level and Strength are written. Hp and AttackPt are
                    // then read back from status into the controls, so edits to those two fields
                    // are dropped. For example, raising Level from 5 to 6 while typing Hp 200 ends
                    // with the Hp control showing the status value. Otherwise Hp, AttackPt,
                    // Strength and MaxStrength are written, and Satiety is written in both cases.
                    if (player.Status.Level != (int)cp.Parent.Find("Level").Value)//level upしたとき,それに関する要素を一度lvに戻して再計算
                    {
                        player.Status.Level = (int)cp.Parent.Find("Level").Value;
                        player.Status.Strength = (int)cp.Parent.Find("Strength").Value;
                        cp.Parent.Find("Hp").Value = player.Status.Hp;
                        cp.Parent.Find("AttackPt").Value = player.Status.AttackPt;
                    }
                    else
                    {
                        player.Status.Hp = (int)cp.Parent.Find("Hp").Value;
                        player.Status.AttackPt = (int)cp.Parent.Find("AttackPt").Value;
                        player.Status.Strength = (int)cp.Parent.Find("Strength").Value;
                        player.Status.MaxStrength = (int)cp.Parent.Find("Strength").Value;
                    }
                    player.Status.Satiety = (int)cp.Parent.Find("Satiety").Value;
                };
                setting.Add(cp_set);
            }

            var setting_item = new rWindow("ItemSetting");
            dun.Add(setting_item);
            {
                // The eight labels line up by index with kindTable in the Add action. Weapon at 0
                // maps to ItemType.Sword, and Money at 7 maps to ItemType.Money.
                var cp_kind = new rComboBox("Kind", new string[] { "Weapon", "Shield", "Ring", "Wand", "Scroll", "Drug", "FoodStuff", "Money" });
                cp_kind.ChangeEv += (cp) =>
                {
                    var nameList = new List<string>();

                    // Name is rebuilt from the selected kind's database in array order. Its
                    // selected index is later passed to ItemFactory.Create as the item number, so
                    // the list order must follow the DB order.
                    if ((int)cp.Value == 0)
                    {
                        System.Array.ForEach(GameMain.I.Database.WeaponDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    else if ((int)cp.Value == 1)
                    {
                        System.Array.ForEach(GameMain.I.Database.ShieldDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    else if ((int)cp.Value == 2)
                    {
                        System.Array.ForEach(GameMain.I.Database.RingDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    else if ((int)cp.Value == 3)
                    {
                        System.Array.ForEach(GameMain.I.Database.WandDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    else if ((int)cp.Value == 4)
                    {
                        System.Array.ForEach(GameMain.I.Database.ScrollDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    else if ((int)cp.Value == 5)
                    {
                        System.Array.ForEach(GameMain.I.Database.DrugDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    else if ((int)cp.Value == 6)
                    {
                        System.Array.ForEach(GameMain.I.Database.FoodStuffDB.DB, (data) => nameList.Add(GameMain.I.TextManager.GetText(data.Name)));
                    }
                    // Kinds 0 to 6 use the name list built above. Money switches Name to the
                    // eMoney entries.
                    if( (int)cp.Value < 7)
                    {
                        (cp.Parent.Find("Name") as rComboBox).ResetCombo(nameList);
                    }
                    else
                    {
                        (cp.Parent.Find("Name") as rComboBox).ResetCombo(typeof(eMoney));
                    }
                };
                setting_item.Add(cp_kind);
                // Name starts out filled with weapon names to match the Weapon entry at Kind index
                // 0 before any change event.
                var cp_name = new rComboBox("Name", System.Array.ConvertAll(GameMain.I.Database.WeaponDB.DB, (data)=> GameMain.I.TextManager.GetText(data.Name)));
                setting_item.Add(cp_name);
                var cp_set = new rLabel("Add");
                cp_set.ActionEv += (cp) =>
                {
                    ItemType[] kindTable = { ItemType.Sword, ItemType.Shield, ItemType.Ring,  ItemType.Wand,  ItemType.Scroll,
                                                ItemType.Drug, ItemType.FoodStuff, ItemType.Money};

                    // Kind's value indexes the eight-entry table, so its combo must keep exactly
                    // these eight entries in this order.
                    var iKind = kindTable[(int)cp.Parent.Find("Kind").Value];
                    var iName = (int)cp.Parent.Find("Name").Value;
                    var item = ItemFactory.Create(iKind, iName);
                    var player = floor.CharaManager.Players[0] as DungeonPlayerCharacter;
                    // If the player data holds a name for this kind and number, that name replaces
                    // the item's own name.
                    if (player.PlayerData.GetUndefinedItemName(iKind, iName) != null)
                    {
                        item.Name = player.PlayerData.GetUndefinedItemName(iKind, iName);
                    }
                    // Default values by type: swords and shields get Performance 1, arrows get
                    // Quantity 10, and wands get Quantity 5.
                    if (item.Type == ItemType.Sword)
                    {
                        (item as ItemSword).Performance = 1;
                    }
                    if (item.Type == ItemType.Shield)
                    {
                        (item as ItemShield).Performance = 1;
                    }
                    if (item.Type == ItemType.Arrow)
                    {
                        (item as ItemArrow).Quantity = 10;
                    }
                    if (item.Type == ItemType.Wand)
                    {
                        (item as ItemWand).Quantity = 5;
                    }
                    floor.CharaManager.Players[0].Status.AddItem(item);
                };
                setting_item.Add(cp_set);

                cp_set = new rLabel("Randam set");
                cp_set.ActionEv += (cp) =>
                {
                    var chara = floor.CharaManager.Players[0];
                    // Fills the slots from the current item count up to index 20, so the inventory
                    // ends with 21 items. For example, 18 items means slots 18, 19 and 20 receive
                    // random items; with 21 or more, nothing happens.
                    for (var i = chara.Status.ItemNum; i < 21; i++)
                    {
                        var item = ItemFactory.CreateRandom();
                        chara.Status.SetItem(i, item);
                    }
                };
                setting_item.Add(cp_set);

                var cp_gold = new rIntValue("Money", 1, 10000, 100);
                // The chosen amount is added to the current Gold, not assigned.
                cp_gold.ActionEv += (cp) =>
                {
                    var player = floor.CharaManager.Players[0];
                    player.Status.Gold += (int)cp.Value;
                };
                setting_item.Add(cp_gold);
            }

            var setting_enemy = new rWindow("EnemySetting");
            dun.Add(setting_enemy);
            {
                var cp_enemy = new rComboBox("Enemy", typeof(EnemyID));
                setting_enemy.Add(cp_enemy);
                var cp_direction = new rComboBox("Direction", typeof(Direction));
                setting_enemy.Add(cp_direction);
                var cp_distance = new rIntValue("Distance", 1, 100);
                setting_enemy.Add(cp_distance);
                var cp_set = new rLabel("Add");
                cp_set.ActionEv += (cp) =>
                {
                    EnemyID id = (EnemyID)cp.Parent.Find("Enemy").Value;
                    Direction direction = (Direction)cp.Parent.Find("Direction").Value;
                    int distance = (int)cp.Parent.Find("Distance").Value;
                    // The target tile is the player's position plus the one-step offset for the
                    // chosen direction times the distance. A tile that is not land is silently
                    // skipped.
                    TilePos pos = floor.CharaManager.Players[0].Pos + floor.CharaManager.Players[0].DirectionStep(direction) * distance;
                    if (floor.Map.IsLand(pos))
                    {
                        // The skill record comes from the enemy's skill type. The enemy is added
                        // to the manager before it is positioned and its turn is started.
                        Enemy data = GameMain.I.Database.EnemyDB.GetData((int)id);
                        SkillData skilldata = skillDB.GetData((int)data.Skill.Type);
                        EnemyCharacter enemy = new EnemyCharacter(id, data, skilldata, floor);
                        floor.CharaManager.Add(enemy);
                        enemy.SetPosition(pos, floor.Map.GetRenderPos(pos));
                        enemy.StartTurn();
                    }
                };
                setting_enemy.Add(cp_set);

                var cp_chapman = new rIntValue("Chapman Add", 0, 25);
                cp_chapman.ActionEv += (cp) =>
                {
                    // Direction and Distance are found through the same parent window as the enemy
                    // Add, so both actions share those two controls.
                    Direction direction = (Direction)cp.Parent.Find("Direction").Value;
                    int distance = (int)cp.Parent.Find("Distance").Value;
                    TilePos pos = floor.CharaManager.Players[0].Pos + floor.CharaManager.Players[0].DirectionStep(direction) * distance;
                    if (floor.Map.IsLand(pos))
                    {
                        ChapmanID n = (ChapmanID)cp.Value;
                        // Negative values skip creation.
                        if (0 <= (int)n)
                        {
                            DungeonNPCharacter chapman = new DungeonNPCharacter((int)n, GameMain.I.Database.CharacterDB.GetData(8), //キャラDBから取得
                                                                                            ResourceID.chapman001_dat //モデルと画像は行商人リソースで固定
                                    , floor);
                            var data = DungeonManager.I.ChapmanDB.GetData((int)n);
                            // Every catalog entry of the chosen record is created and added to the
                            // character's stock before it is placed on the map.
                            for (int i = 0; i < data.Catalog.Length; i++)
                            {
                                chapman.Status.AddItem(ItemFactory.Create(data.Catalog[i].Type, (int)data.Catalog[i].ID));
                            }
                            floor.CharaManager.Add(chapman);
                            chapman.SetPosition(pos, floor.Map.GetRenderPos(pos));
                            chapman.StartTurn();
                        }
                    }
                };
                setting_enemy.Add(cp_chapman);
            }

            var setting_trap = new rWindow("TrapSetting");
            dun.Add(setting_trap);
            {
                var cp_trap = new rComboBox("Trap", typeof(TrapID));
                setting_trap.Add(cp_trap);
                var cp_direction = new rComboBox("Direction", typeof(Direction));
                setting_trap.Add(cp_direction);
                var cp_distance = new rIntValue("Distance", 1, 100);
                setting_trap.Add(cp_distance);
                var cp_set = new rLabel("Add");
                cp_set.ActionEv += (cp) =>
                {
                    TrapID id = (TrapID)cp.Parent.Find("Trap").Value;
                    Direction direction = (Direction)cp.Parent.Find("Direction").Value;
                    int distance = (int)cp.Parent.Find("Distance").Value;
                    TilePos pos = floor.CharaManager.Players[0].Pos + floor.CharaManager.Players[0].DirectionStep(direction) * distance;
                    if (floor.Map.IsLand(pos))
                    {
                        // The trap is added to the floor's map objects, and then the floor's turn
                        // is reset.
                        TrapObject trap = TrapObjectFactory.I.Create(id);
                        trap.SetPosition(pos);
                        floor.MapObjectManager.Add(trap);
                        floor.ResetTurn();
                    }
                };
                setting_trap.Add(cp_set);

            }

            //condition
            {
                var cp_condition = new rComboBox("Set Condition", typeof(ConditionType));
                cp_condition.ActionEv += (cp) =>
                {
                    ConditionType t = (ConditionType)cp.Value;
                    CharacterBase player = floor.CharaManager.Players[0];
                    // The condition targets Players[0], with null as the third factory argument.
                    player.Status.SetCondition(ConditionFactory.Create(t, player, null));
                };
                dun.Add(cp_condition);

                var cp_map = new rCheckBox("Map", false);
                cp_map.ChangeEv += (cp) =>
                {
                    // One checkbox sets all three map flags to the same value.
                    floor.Map.IsGraspMap = floor.Map.IsGraspItem = floor.Map.IsGraspEnemy = (bool)cp.Value;
                };
                dun.Add(cp_map);
            }

            //enemy_exec
            {
                var cp_clearEnemy = new rLabel("Clear Enemy");
                cp_clearEnemy.ActionEv += (cp) =>
                {
                    floor.CharaManager.Clear();
                };
                dun.Add(cp_clearEnemy);
            }
            //floor
            {
                var cp_resetFloor = new rLabel("Reset Floor");
                cp_resetFloor.ActionEv += (cp) =>
                {

                };
                var cp_floor = new rIntValue("Floor", 1, 99);
                cp_floor.InitEv += (cp) =>
                {
                    // Floor numbers are shown one-based, so FloorNumber 0 is displayed as 1.
                    cp.Value = floor.FloorNumber + 1;
                };
                cp_floor.ActionEv += (cp) =>
                {

                };
                dun.Add(cp_floor);
            }
        }

        [System.Diagnostics.Conditional("USE_DEBUG_MENU")]
        public void RemoveDungeonDebug()
        {
            // Looked up by the name used in AddDungeonDebug, then disposed before being detached
            // from its parent. A missing window is ignored.
            var dun = RootWindow.Find("Dungeon");
            if (dun != null)
            {
                dun.Dispose();
                dun.RemoveFromParent();
            }
        }

        [System.Diagnostics.Conditional("USE_DEBUG_MENU")]
        public void AddTownDebug(TownManager town)
        {
            var root = new rWindow("Town");
            RootWindow.Insert(0, root);

            var map = new rWindow("Map");
            root.Add(map);
            {
                var p_item = new rComboBox("place", typeof(PlaceID));
                p_item.ActionEv += (cp) =>
                {
                    // The combo value is used as a position in Enum.GetValues, which orders
                    // members by value. So index 2 selects the third-smallest PlaceID, not the
                    // member whose value is 2.
                    town.CreateMap(((PlaceID[])System.Enum.GetValues(typeof(PlaceID)))[(int)cp.Value], true);
                };
                map.Add(p_item);
            }

            var script = new rWindow("Script");
            root.Add(script);
            {

            }
        }

        [System.Diagnostics.Conditional("USE_DEBUG_MENU")]
        public void RemoveTownDebug()
        {
            // Mirrors RemoveDungeonDebug for the window named "Town".
            var dun = RootWindow.Find("Town");
            if (dun != null)
            {
                dun.Dispose();
                dun.RemoveFromParent();
            }
        }


    }
}
