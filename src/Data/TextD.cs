/*
 * Declares named text identifiers as an int-backed enum numbered in declaration order from zero.
 * Only the first member sets its value, so each later member is one more than the one above it.
 * The closing Max member therefore equals the count of identifiers before it, 307 here. Blank
 * lines only group members visually and do not affect the numbering.
 */
namespace JaldaVel.Data
{
    /// <summary>
    /// Casting an int from 0 to 306 to TextD gives a named member. Casting any other int also
    /// compiles but gives an unnamed value, and a comparison with Max separates the two cases.
    /// </summary>
    public enum TextD
    {
        /// <summary>
        /// The explicit zero fixes where the sequence starts. Removing or reordering members above
        /// an entry changes that entry's value, and adding a member anywhere before Max raises Max
        /// by one.
        /// </summary>
        RevivalWithJuel = 0,
        LackOfJewel,
        YesNo,
        YouDead,
        Giveup,
        Levelup,
        LevelDown,

        /// <summary>
        /// Battle_Attack_000 has the value 7 because the seven members above it hold 0 through 6.
        /// The numeric suffixes in names are separate from the enum values.
        /// </summary>
        Battle_Attack_000,
        Battle_Attack_001,
        Battle_DEAD_001,
        Battle_Exp_001,
        Battle_GET_001,

        Trap_OnStep,

        IdentifyItem,

        Stair_OnStep,

        CannotUseItemForSealed,
        Enemy_WaitAndSee,

        /// <summary>
        /// Condition_All is 17, and Condition_001 through Condition_013 follow as 18 through 30, so
        /// Condition_001 maps to 18, not 1.
        /// </summary>
        Condition_All,
        Condition_001,
        Condition_002,
        Condition_003,
        Condition_004,
        Condition_005,

        Condition_006,
        Condition_007,
        Condition_008,
        Condition_009,
        Condition_010,

        Condition_011,
        Condition_012,
        Condition_013,

        Trap_001,
        Trap_002,
        Trap_003,
        Trap_004,
        Trap_005,
        Trap_006,
        Trap_007,

        NPC_001,

        /// <summary>
        /// Enemy_001 is 39 and Enemy_036 is 74, because the 39 members above this group fill 0 to
        /// 38.
        /// </summary>
        Enemy_001,
        Enemy_002,
        Enemy_003,
        Enemy_004,
        Enemy_005,
        Enemy_006,
        Enemy_007,
        Enemy_008,
        Enemy_009,
        Enemy_010,
        Enemy_011,
        Enemy_012,
        Enemy_013,
        Enemy_014,
        Enemy_015,
        Enemy_016,
        Enemy_017,
        Enemy_018,
        Enemy_019,
        Enemy_020,
        Enemy_021,
        Enemy_022,
        Enemy_023,
        Enemy_024,
        Enemy_025,
        Enemy_026,
        Enemy_027,
        Enemy_028,
        Enemy_029,
        Enemy_030,
        Enemy_031,
        Enemy_032,
        Enemy_033,
        Enemy_034,
        Enemy_035,
        Enemy_036,

        Skill_001,
        Skill_002,
        Skill_003,
        Skill_004,
        Skill_005,
        Skill_006,
        Skill_007,
        Skill_008,
        Skill_009,
        Skill_010,
        Skill_011,
        Skill_012,
        Skill_013,
        Skill_014,

        WandUse_001,
        WandUse_002,
        WandUse_003,
        WandUse_004,
        WandUse_005,
        WandUse_006,
        WandUse_007,
        WandUse_008,
        WandUse_009,
        WandUse_010,
        WandUse_011,

        /// <summary>
        /// ScrollUse_001 falls exactly at 100 and ScrollUse_021 at 120, after the eleven WandUse
        /// members end at 99.
        /// </summary>
        ScrollUse_001,
        ScrollUse_002,
        ScrollUse_003,
        ScrollUse_004,
        ScrollUse_005,
        ScrollUse_006,
        ScrollUse_007,
        ScrollUse_008,
        ScrollUse_009,
        ScrollUse_010,
        ScrollUse_011,
        ScrollUse_012,
        ScrollUse_013,
        ScrollUse_014,
        ScrollUse_015,
        ScrollUse_016,
        ScrollUse_017,
        ScrollUse_018,
        ScrollUse_019,
        ScrollUse_020,
        ScrollUse_021,

        DrugUse_001,
        DrugUse_002,
        DrugUse_003,
        DrugUse_004,
        DrugUse_005,
        DrugUse_006,
        DrugUse_007,
        DrugUse_008,
        DrugUse_009,
        DrugUse_010,
        DrugUse_011,
        DrugUse_012,
        DrugUse_013,
        DrugUse_014,
        DrugUse_015,
        DrugUse_016,
        DrugUse_017,
        DrugUse_018,

        /// <summary>
        /// The 48 Effect members run from 139 to 186, the largest single group.
        /// </summary>
        Effect_001,
        Effect_002,
        Effect_003,
        Effect_004,
        Effect_005,
        Effect_006,
        Effect_007,
        Effect_008,
        Effect_009,
        Effect_010,
        Effect_011,
        Effect_012,
        Effect_013,
        Effect_014,
        Effect_015,
        Effect_016,
        Effect_017,
        Effect_018,
        Effect_019,
        Effect_020,
        Effect_021,
        Effect_022,
        Effect_023,
        Effect_024,
        Effect_025,
        Effect_026,
        Effect_027,
        Effect_028,
        Effect_029,
        Effect_030,
        Effect_031,
        Effect_032,
        Effect_033,
        Effect_034,
        Effect_035,
        Effect_036,
        Effect_037,
        Effect_038,
        Effect_039,
        Effect_040,
        Effect_041,
        Effect_042,
        Effect_043,
        Effect_044,
        Effect_045,
        Effect_046,
        Effect_047,
        Effect_048,

        /// <summary>
        /// The four Unknown groups sit back to back: wands 187 to 206, books 207 to 231, drugs 232
        /// to 256, rings 257 to 276.
        /// </summary>
        UnknownWand_001,
        UnknownWand_002,
        UnknownWand_003,
        UnknownWand_004,
        UnknownWand_005,
        UnknownWand_006,
        UnknownWand_007,
        UnknownWand_008,
        UnknownWand_009,
        UnknownWand_010,
        UnknownWand_011,
        UnknownWand_012,
        UnknownWand_013,
        UnknownWand_014,
        UnknownWand_015,
        UnknownWand_016,
        UnknownWand_017,
        UnknownWand_018,
        UnknownWand_019,
        UnknownWand_020,

        UnknownBook_001,
        UnknownBook_002,
        UnknownBook_003,
        UnknownBook_004,
        UnknownBook_005,
        UnknownBook_006,
        UnknownBook_007,
        UnknownBook_008,
        UnknownBook_009,
        UnknownBook_010,
        UnknownBook_011,
        UnknownBook_012,
        UnknownBook_013,
        UnknownBook_014,
        UnknownBook_015,
        UnknownBook_016,
        UnknownBook_017,
        UnknownBook_018,
        UnknownBook_019,
        UnknownBook_020,
        UnknownBook_021,
        UnknownBook_022,
        UnknownBook_023,
        UnknownBook_024,
        UnknownBook_025,

        UnknownDrug_001,
        UnknownDrug_002,
        UnknownDrug_003,
        UnknownDrug_004,
        UnknownDrug_005,
        UnknownDrug_006,
        UnknownDrug_007,
        UnknownDrug_008,
        UnknownDrug_009,
        UnknownDrug_010,
        UnknownDrug_011,
        UnknownDrug_012,
        UnknownDrug_013,
        UnknownDrug_014,
        UnknownDrug_015,
        UnknownDrug_016,
        UnknownDrug_017,
        UnknownDrug_018,
        UnknownDrug_019,
        UnknownDrug_020,
        UnknownDrug_021,
        UnknownDrug_022,
        UnknownDrug_023,
        UnknownDrug_024,
        UnknownDrug_025,

        UnknownRing_001,
        UnknownRing_002,
        UnknownRing_003,
        UnknownRing_004,
        UnknownRing_005,
        UnknownRing_006,
        UnknownRing_007,
        UnknownRing_008,
        UnknownRing_009,
        UnknownRing_010,
        UnknownRing_011,
        UnknownRing_012,
        UnknownRing_013,
        UnknownRing_014,
        UnknownRing_015,
        UnknownRing_016,
        UnknownRing_017,
        UnknownRing_018,
        UnknownRing_019,
        UnknownRing_020,

        /// <summary>
        /// These suffixes have four digits instead of three, but the values still continue from the
        /// previous group, 277 to 296.
        /// </summary>
        DungeonEvent_0001,
        DungeonEvent_0002,
        DungeonEvent_0003,
        DungeonEvent_0004,
        DungeonEvent_0005,
        DungeonEvent_0006,
        DungeonEvent_0007,
        DungeonEvent_0008,
        DungeonEvent_0009,
        DungeonEvent_0010,
        DungeonEvent_0011,
        DungeonEvent_0012,
        DungeonEvent_0013,
        DungeonEvent_0014,
        DungeonEvent_0015,
        DungeonEvent_0016,
        DungeonEvent_0017,
        DungeonEvent_0018,
        DungeonEvent_0019,
        DungeonEvent_0020,

        /// <summary>
        /// PeddlerName is 297, its three lines are 298 to 300, and the four HungerLines are 301 to
        /// 304.
        /// </summary>
        PeddlerName,
        PeddlerLines_0001,
        PeddlerLines_0002,
        PeddlerLines_0003,
        HungerLines_0001,
        HungerLines_0002,
        HungerLines_0003,
        HungerLines_0004,
        NestOfTheMonster,
        /// <summary>
        /// SanctuaryNG is the last named identifier, at 306. A member added after it and before Max
        /// would become 307 and move Max to 308.
        /// </summary>
        SanctuaryNG,

        // 終端
        Max,
    };
}
