/*
 * Builds a registry of battle buff objects keyed by numeric id, and manages effect prefabs held as
 * children of this manager's transform. Init loads the buff data asset and then registers each
 * buff through AddBuff, which attaches that id's table record and rejects duplicate ids or ids
 * missing from the table. Battle code later fetches registered buffs with GetRawBuff. The prefab
 * side loads asset bundles in a coroutine that one shared loading flag keeps to one run at a time.
 * The results become named children that the Get methods look up by name and the UnLoadPrefabs
 * overloads destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using TeldaZa;

/// <summary>
/// Scene-level manager for buffs and effect prefabs. Its transform's direct children double as the
/// prefab cache: every name-based lookup below goes through transform.Find on them.
/// </summary>
public class BattleBuffMgr : MonoSingleton<BattleBuffMgr>{
    /// <summary>
    /// Data asset loaded in Init. Every AddBuff call reads it through GetBattleBuffDataInDB, so it
    /// must be set before the first registration.
    /// </summary>
    private BattleBuffDataMgr dataMgr;
    /// <summary>
    /// Maps buff id to the buff object registered for it. An id is added at most once, and only
    /// when the data table also has a record for it.
    /// </summary>
    private Dictionary<int,BattleBuff> dic = new Dictionary<int,BattleBuff>();
    /// <summary>
    /// True while a LoadPrefabs coroutine is running. Later coroutines poll it and wait one frame
    /// at a time until it clears.
    /// </summary>
    private bool loading;

    /// <summary>
    /// Plain pass-through to the data asset. If Init has not run yet, or the asset failed to load,
    /// dataMgr is null and this call throws.
    /// </summary>
    private BattleBuffDataInDB GetBattleBuffDataInDB(int id) {
        return dataMgr.GetBattleBuffDataInDB(id);
    }

    /// <summary>
    /// Loads the data asset if needed, then builds and registers every buff by id. Each entry
    /// creates a fresh object, configures it with that buff's Init arguments, and passes it to
    /// AddBuff. The registration order does not follow id order (1279 comes right after 1025), and
    /// the dictionary does not depend on it. Calling Init a second time leaves dataMgr as it is;
    /// every AddBuff then takes the duplicate-id branch, logs a warning, and keeps the first
    /// instance.
    /// </summary>
    public void Init() {
        // The null check means repeated Init calls reuse the asset loaded the first time instead
        // of calling Resources.Load again.
        if (dataMgr == null) {
            // Loads the asset named "BattleBuffDataMgr" from a Resources folder. If no such asset
            // exists this yields null, and the first AddBuff below then throws inside
            // GetBattleBuffDataInDB.
            dataMgr = Resources.Load<BattleBuffDataMgr>("BattleBuffDataMgr");
        }

        // One local per buff type, reused across entries of the same type. Every entry assigns a
        // new object before calling Init on it, so reusing a variable never makes two ids share
        // one instance. Fractions are computed in float, for example 1/8f for id 1031 is 0.125 and
        // 1/20f for id 1172 is 0.05.
        Buff_RanksModifier ranks;
        Buff_ToAbnormalState toAbnormal;
        Buff_ForCountHp countHp;
        Buff_GetHpForEveryTurn hpEveryTurn;
        Buff_ShacklesAtk shacklesAtk;
        Buff_KeeponBuff keeponBuff;
        // A second variable of the same type as keeponBuff. It only holds the separate instance
        // registered under id 1216; the type and arguments match id 1041.
        Buff_KeeponBuff keeponBuff2;
        Buff_AddPower addPower;
        Buff_Shackles shackles;
        Buff_ClearModifyRanks clearRanks;
        Buff_ReturnDam returnDam;
        Buff_BuffAndAbnormal buffAndAbnormal;
        Buff_ClearModifyRanksAndAddHp clearRanksAndAddHp;
        Buff_UpMFAndDontMove upMFAndDontMove;
        // Holds the Buff_ReturnDam instance registered under 1149 with 0.25f. It is a separate
        // object from returnDam (1128, 1.5f) and returnDamHeal (1172, 1/20f).
        Buff_ReturnDam returnDamQuarter;
        Buff_RanksModifierLimit ranksLimit;
        Buff_UpDMGAndModify upDmgAndModify;
        Buff_ModifyFilterAttr modifyFilterAttr;
        Buff_ChangeSkillAttr changeSkillAttr;
        Buff_ChangeGround changeGround;
        Buff_ChangeSkillAttrLimitRound changeSkillAttrLimitRound;
        Buff_ReturnDam returnDamHeal;
        Buff_BothDamAndabnormal bothDamAndAbnormal;
        Buff_HPShield hpShield;
        Buff_Block block;
        Buff_AtkUp atkUp;
        Buff_ReturnDamLimit returnDamLimit;
        Buff_ReturnDamBlock returnDamBlock;
        Buff_DontMoveReturnDam dontMoveReturnDam;
        Buff_ContinueAddPowerDonMove continueAddPower;
        Buff_CantLeaveBattle cantLeaveBattle;
        Buff_AbnormalAndCantLeaveBattle abnormalAndCantLeave;
        Buff_BuffAndAbnormal buffAndAbnormal2;
        Buff_CatchGod catchGod;
        Buff_SpeedChange speedChange;
        Buff_RanksModifierSS ranksSS;
        Buff_ContinueToAttack continueToAttack;
        Buff_DmgFailureAndRises dmgFailureAndRises;
        Buff_ForceSwitchPkm forceSwitch;
        Buff_FailureToUse failureToUse;
        Buff_UpDMGAndModify upDmgAndModify2;
        Buff_RecoveryInHurt recoveryInHurt;
        Buff_lapse lapse;
        Buff_Groupreply groupReply;

		// #1001 [攻击-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = -1 }); AddBuff(1001, ranks);

		// #1002 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1002, ranks);

		// #1003 [防御，特防+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = 1, SDEF = 1 }); AddBuff(1003, ranks);

		// #1004 [可以睡眠异常]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Sleep); AddBuff(1004, toAbnormal);

		// #1005 [攻击，特攻+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 2, SATK = 2 }); AddBuff(1005, ranks);

		// #1006 [攻击+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 2 }); AddBuff(1006, ranks);

		// #1007 [特攻+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = 2 }); AddBuff(1007, ranks);

		// #1008 [特攻-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = -2 }); AddBuff(1008, ranks);

		// #1009 [攻击-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = -2 }); AddBuff(1009, ranks);

		// #1010 [防御-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -2 }); AddBuff(1010, ranks);

		// #1011 [恢复比例伤害]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.Same, 1); AddBuff(1011, countHp);

		// #1012 [按比例降低血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.ReduceToSame, 1); AddBuff(1012, countHp);

		// #1024 [无法移动]
		AddBuff(1024, new Buff_DontMove());

		// #1025 [逆向吸收]
		hpEveryTurn = new Buff_GetHpForEveryTurn(); hpEveryTurn.Init(Buff_GetHpForEveryTurn.UseWay.Absorption, 8f); AddBuff(1025, hpEveryTurn);

		// #1279 [无法使用技能]
		shacklesAtk = new Buff_ShacklesAtk(); shacklesAtk.Init(6); AddBuff(1279, shacklesAtk);

		// #1026 [睡眠状态]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Sleep); AddBuff(1026, toAbnormal);

		// #1027 [速度-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -2 }); AddBuff(1027, ranks);

		// #1028 [清除所有异常]
		AddBuff(1028, new Buff_RemoveAllAbs());

		// #1029 [速度+1，暴击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 1, CRI = 1 }); AddBuff(1029, ranks);

		// #1030 [自身恢复1/2最大血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.GetSelfHalfHp, 0.5f); AddBuff(1030, countHp);

		// #1031 [自身恢复10回合恢复1/8]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.GetSelfHpForTenTurn, 1/8f); AddBuff(1031, countHp);

		// #1036 [吸取对方最大体力的1/2]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.5f); AddBuff(1036, countHp);

		// #1217 [困惑]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.GetSelfHalfHp, 0.15f); AddBuff(1217, countHp);

		// #1234 [障碍]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.GetSelfHalfHp, 0.1f); AddBuff(1234, countHp);

		// #1037 [吸取基础体力的一半，不会超过对方的基础血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.5f); AddBuff(1037, countHp);

		// #1038 [吸取基础体力的一半，不会超过自身的基础血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.5f); AddBuff(1038, countHp);

		// #1039 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1039, ranks);

		// #1041 [混乱]
		keeponBuff = new Buff_KeeponBuff(); keeponBuff.Init(AbnormalState.Chaos); AddBuff(1041, keeponBuff);

		// #1216 [混乱]
		keeponBuff2 = new Buff_KeeponBuff(); keeponBuff2.Init(AbnormalState.Chaos); AddBuff(1216, keeponBuff2);

		// #1043 [特防-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -2 }); AddBuff(1043, ranks);

		// #1044 [速度+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 1 }); AddBuff(1044, ranks);

		// #1046 [无法移动]
		AddBuff(1046, new Buff_DontMove());

		// #1047 [防御+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = 1 }); AddBuff(1047, ranks);

		// #1048 [水特攻加成]
		addPower = new Buff_AddPower(); addPower.Init(BattleProp.Water, 1.5f); AddBuff(1048, addPower);

		// #1049 [防御，特攻，速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, SATK = -1, SPE = -1 }); AddBuff(1049, ranks);

		// #1050 [速度+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 1 }); AddBuff(1050, ranks);

		// #1051 [诅咒]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.GetSelfHalfHp, 0.5f); AddBuff(1051, countHp);

		// #1055 [逆向吸收]
		hpEveryTurn = new Buff_GetHpForEveryTurn(); hpEveryTurn.Init(Buff_GetHpForEveryTurn.UseWay.ReduceOther, 16f); AddBuff(1055, hpEveryTurn);

		// #1057 [速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1057, ranks);

		// #1060 [速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1060, ranks);

		// #1061 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1061, ranks);

		// #1064 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1064, ranks);

		// #1065 [吸取基础体力的一半，不会超过对方的基础血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.2f); AddBuff(1065, countHp);

		// #1066 [技能无法使用]
		AddBuff(1066, new Buff_SkillNotUse());

		// #1068 [无法移动]
		AddBuff(1068, new Buff_DontMove());

		// #1069 [速度+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 1 }); AddBuff(1069, ranks);

		// #1070 [暴击+3]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ CRI = 3 }); AddBuff(1070, ranks);

		// #1072 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1072, ranks);

		// #1075 [防御，特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, SDEF = -1 }); AddBuff(1075, ranks);

		// #1076 [混乱]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Chaos); AddBuff(1076, toAbnormal);

		// #1077 [攻击，特攻+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1, SATK = 1 }); AddBuff(1077, ranks);

		// #1081 [攻击，特攻+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1, SATK = 1 }); AddBuff(1081, ranks);

		// #1082 [特攻+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = 1 }); AddBuff(1082, ranks);

		// #1088 [逆向吸收]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.75f); AddBuff(1088, countHp);

		// #1089 [火特攻加成]
		addPower = new Buff_AddPower(); addPower.Init(BattleProp.Fire, 1.5f); AddBuff(1089, addPower);

		// #1090 [可以烧伤]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Burn); AddBuff(1090, toAbnormal);

		// #1095 [速度+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 1 }); AddBuff(1095, ranks);

		// #1098 [防御，特防，速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, SDEF = -1, SPE = -1 }); AddBuff(1098, ranks);

		// #1102 [特攻+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = 1 }); AddBuff(1102, ranks);

		// #1104 [无法移动]
		AddBuff(1104, new Buff_DontMove());

		// #1105 [特攻-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = -2 }); AddBuff(1105, ranks);

		// #1106 [速度+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 2 }); AddBuff(1106, ranks);

		// #1108 [速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1108, ranks);

		// #1112 [无法移动]
		AddBuff(1112, new Buff_DontMove());

		// #1113 [攻击，防御，特攻，特防，速度，暴击，速攻+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1, DEF = 1, SATK = 1, SDEF = 1, SPE = 1, CRI = 1, DEX = 1 }); AddBuff(1113, ranks);

		// #1116 [束缚]
		shackles = new Buff_Shackles(); shackles.Init(16); AddBuff(1116, shackles);

		// #1231 [建筑]
		shackles = new Buff_Shackles(); shackles.Init(5); AddBuff(1231, shackles);

		// #1117 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1117, ranks);

		// #1118 [特防-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -2 }); AddBuff(1118, ranks);

		// #1119 [速攻+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = 2 }); AddBuff(1119, ranks);

		// #1120 [速度+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 2 }); AddBuff(1120, ranks);

		// #1121 [速度-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -2 }); AddBuff(1121, ranks);

		// #1122 [速攻-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -2 }); AddBuff(1122, ranks);

		// #1125 [清除提升过的能力值]
		clearRanks = new Buff_ClearModifyRanks(); clearRanks.Init(false); AddBuff(1125, clearRanks);

		// #1126 [必须保存状态 克利奥宠物技]
		AddBuff(1126, new Buff_SaveState());

		// #1127 [必须保存状态 生命藤蔓]
		AddBuff(1127, new Buff_SaveState());

		// #1128 [自己攻击损血的反伤 克利奥宠物技]
		returnDam = new Buff_ReturnDam(); returnDam.Init(1.5f); AddBuff(1128, returnDam);

		// #1129 [防御+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = 2 }); AddBuff(1129, ranks);

		// #1130 [出血]
		buffAndAbnormal = new Buff_BuffAndAbnormal(); buffAndAbnormal.Init(AbnormalState.Chaos, 0.5f, new ModifyRanks(){ DEX = -1 }, 0.5f, true); AddBuff(1130, buffAndAbnormal);

		// #1131 [清除提升过的能力值]
		clearRanksAndAddHp = new Buff_ClearModifyRanksAndAddHp(); clearRanksAndAddHp.Init(3); AddBuff(1131, clearRanksAndAddHp);

		// #1135 [防御+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = 1 }); AddBuff(1135, ranks);

		// #1137 [防御-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1 }); AddBuff(1137, ranks);

		// #1138 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1138, ranks);

		// #1139 [特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1 }); AddBuff(1139, ranks);

		// #1140 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1140, ranks);

		// #1141 [攻击，特攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = -1, SATK = -1 }); AddBuff(1141, ranks);

		// #1143 [暴击+2]
		upMFAndDontMove = new Buff_UpMFAndDontMove(); upMFAndDontMove.Init(new ModifyRanks(){ CRI = 2 }); AddBuff(1143, upMFAndDontMove);

		// #1144 [防御-1，暴击+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, CRI = 2 }); AddBuff(1144, ranks);

		// #1147 [无法移动]
		AddBuff(1147, new Buff_DontMove());

		// #1148 [无法移动]
		AddBuff(1148, new Buff_DontMove());

		// #1149 [1/4反弹 克利奥宠物技]
		returnDamQuarter = new Buff_ReturnDam(); returnDamQuarter.Init(0.25f); AddBuff(1149, returnDamQuarter);

		// #1153 [特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1 }); AddBuff(1153, ranks);

		// #1155 [攻击，特攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = -1, ATK = -1 }); AddBuff(1155, ranks);

		// #1157 [防御，特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1, DEF = -1 }); AddBuff(1157, ranks);

		// #1159 [防御，特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1, DEF = -1 }); AddBuff(1159, ranks);

		// #1161 [特防+1]
		upDmgAndModify = new Buff_UpDMGAndModify(); upDmgAndModify.Init(new ModifyRanks(){ SDEF = 1 }, BattleProp.Thunder, 1.25f, 1, 0, true); AddBuff(1161, upDmgAndModify);

		// #1162 [天特防+1]
		modifyFilterAttr = new Buff_ModifyFilterAttr(); modifyFilterAttr.Init(BattleProp.Thunder, new ModifyRanks(){ DEF = 1, SDEF = 1 }, 1f); AddBuff(1162, modifyFilterAttr);

		// #1163 [变为天系]
		changeSkillAttr = new Buff_ChangeSkillAttr(); changeSkillAttr.Init(BattleProp.None, BattleProp.Thunder); AddBuff(1163, changeSkillAttr);

		// #1164 [麻痹]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Palsy); AddBuff(1164, toAbnormal);

		// #1165 [充电]
		changeGround = new Buff_ChangeGround(); changeGround.Init(AbnormalState.Sleep, 5); AddBuff(1165, changeGround);

		// #1166 [特攻-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = -2 }); AddBuff(1166, ranks);

		// #1167 [电系牙]
		changeSkillAttrLimitRound = new Buff_ChangeSkillAttrLimitRound(); changeSkillAttrLimitRound.Init(BattleProp.Thunder); AddBuff(1167, changeSkillAttrLimitRound);

		// #1172 [造成的伤害转换为治愈]
		returnDamHeal = new Buff_ReturnDam(); returnDamHeal.Init(1/20f); AddBuff(1172, returnDamHeal);

		// #1174 [造成伤害，麻痹]
		bothDamAndAbnormal = new Buff_BothDamAndabnormal(); bothDamAndAbnormal.Init(AbnormalState.Palsy); AddBuff(1174, bothDamAndAbnormal);

		// #1178 [特攻+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = 1 }); AddBuff(1178, ranks);

		// #1179 [梦食]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.5f); AddBuff(1179, countHp);

		// #1180 [速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1180, ranks);

		// #1187 [物防+2，特防-2]
		ranksLimit = new Buff_RanksModifierLimit(); ranksLimit.Init(new ModifyRanks(){ DEF = 2, SDEF = -2 }); AddBuff(1187, ranksLimit);

		// #1188 [速度-1]
		ranksLimit = new Buff_RanksModifierLimit(); ranksLimit.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1188, ranksLimit);

		// #1189 [30%HP护盾]
		hpShield = new Buff_HPShield(); hpShield.Init(0.3f, 1); AddBuff(1189, hpShield);

		// #1235 [阻碍，攻击、特攻+1]
		block = new Buff_Block(); block.Init(new ModifyRanks(){ ATK = 1, SATK = 1 }, 1, 3.3333333f); AddBuff(1235, block);

		// #1239 [喧闹，攻击，防御+1]
		atkUp = new Buff_AtkUp(); atkUp.Init(new ModifyRanks(){ ATK = 1, DEF = 1 }, 1, 1.5f); AddBuff(1239, atkUp);

		// #1190 [最多只受30%伤害，护盾为最大HP30%]
		returnDamLimit = new Buff_ReturnDamLimit(); returnDamLimit.Init(0.3f, 0.3f, DamageType.Physical); AddBuff(1190, returnDamLimit);

		// #1228 [受HP60%以下伤害+60%，阻挡]
		returnDamBlock = new Buff_ReturnDamBlock(); returnDamBlock.Init(0.6f); AddBuff(1228, returnDamBlock);

		// #1192 [速攻-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -2 }); AddBuff(1192, ranks);

		// #1193 [火特攻-2]
		modifyFilterAttr = new Buff_ModifyFilterAttr(); modifyFilterAttr.Init(BattleProp.Fire, new ModifyRanks(){ SATK = -2 }, 1f); AddBuff(1193, modifyFilterAttr);

		// #1194 [速度-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -2 }); AddBuff(1194, ranks);

		// #1195 [无法移动，每回合损血 火焰兽技能]
		dontMoveReturnDam = new Buff_DontMoveReturnDam(); dontMoveReturnDam.Init(1f); AddBuff(1195, dontMoveReturnDam);

		// #1196 [不能移动，每回合7%加火特攻]
		continueAddPower = new Buff_ContinueAddPowerDonMove(); continueAddPower.Init(20); AddBuff(1196, continueAddPower);

		// #1198 [速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1198, ranks);

		// #1199 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1199, ranks);

		// #1200 [物防-1]
		ranksLimit = new Buff_RanksModifierLimit(); ranksLimit.Init(new ModifyRanks(){ DEF = -1 }); AddBuff(1200, ranksLimit);

		// #1236 [速攻-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -2 }); AddBuff(1236, ranks);

		// #1237 [物防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1 }); AddBuff(1237, ranks);

		// #1202 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1202, ranks);

		// #1203 [缠绕，3回合不能逃跑]
		cantLeaveBattle = new Buff_CantLeaveBattle(); cantLeaveBattle.Init(3, 1203); AddBuff(1203, cantLeaveBattle);

		// #1204 [无法移动]
		AddBuff(1204, new Buff_DontMove());

		// #1205 [特防-1] [宝石类小鸡技能]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1 }); AddBuff(1205, ranks);

		// #1206 [攻击、防御+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1, DEF = 1 }); AddBuff(1206, ranks);

		// #1280 [攻击、防御+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1, DEF = 1 }); AddBuff(1280, ranks);

		// #1207 [可以冰冻]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Frozen); AddBuff(1207, toAbnormal);

		// #1281 [可以冰冻]
		toAbnormal = new Buff_ToAbnormalState(); toAbnormal.Init(AbnormalState.Frozen); AddBuff(1281, toAbnormal);

		// #1209 [拍捕成功时阔力多石兽一定有灼伤效果]
		abnormalAndCantLeave = new Buff_AbnormalAndCantLeaveBattle(); abnormalAndCantLeave.Init(AbnormalState.Burn, 5, 1, 1209); AddBuff(1209, abnormalAndCantLeave);

		// #1210 [吸取基础体力的一半，不会超过对方的基础血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.6f); AddBuff(1210, countHp);

		// #1278 [吸取基础体力的一半，不会超过对方的基础血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.6f); AddBuff(1278, countHp);

		// #1211 [防御-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -2 }); AddBuff(1211, ranks);

		// #1213 [防御-2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -2 }); AddBuff(1213, ranks);

		// #1214 [落胆]
		buffAndAbnormal2 = new Buff_BuffAndAbnormal(); buffAndAbnormal2.Init(AbnormalState.Afraid, 0.5f, new ModifyRanks(){ ATK = 1, SATK = 1, DEF = 2, SDEF = 2 }, 1, false); AddBuff(1214, buffAndAbnormal2);

		// #1215 [被神追击时降低能力值]
		catchGod = new Buff_CatchGod(); catchGod.Init(0.8f); AddBuff(1215, catchGod);

		// #1218 [攻击，防御-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, ATK = -1 }); AddBuff(1218, ranks);

		// #1219 [无法移动]
		AddBuff(1219, new Buff_DontMove());

		// #1220 [防御，特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, SDEF = -1 }); AddBuff(1220, ranks);

		// #1221 [速度+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 2 }); AddBuff(1221, ranks);

		// #1222 [一定回合速度被控为2倍]
		speedChange = new Buff_SpeedChange(); speedChange.Init(new ModifyRanks(){ SPE = 2 }, 6); AddBuff(1222, speedChange);

		// #1225 [速度，防御+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = 1, DEF = 1 }); AddBuff(1225, ranks);

		// #1226 [特攻，速度+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SATK = 1, SPE = 1 }); AddBuff(1226, ranks);

		// #1284 [特防-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1 }); AddBuff(1284, ranks);

		// #1224 [攻击+2]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 2 }); AddBuff(1224, ranks);

		// #1223 [防御，特防+1，速度-1]
		ranksSS = new Buff_RanksModifierSS(); Buff_RanksModifierSS abs = ranksSS; ModifyRanks add = new ModifyRanks(){ DEF = 1, SDEF = 1 }; abs.Init(add, new ModifyRanks(){ SPE = -1 }); AddBuff(1223, ranksSS);

		// #1230 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1230, ranks);

		// #1240 [攻击-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = -1 }); AddBuff(1240, ranks);

		// #1243 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1243, ranks);

		// #1244 [双打]
		continueToAttack = new Buff_ContinueToAttack(); continueToAttack.Init(1); AddBuff(1244, continueToAttack);

		// #1245 [缠绕，3回合不能逃跑]
		cantLeaveBattle = new Buff_CantLeaveBattle(); cantLeaveBattle.Init(3, 1245); AddBuff(1245, cantLeaveBattle);

		// #1247 [电特攻+1]
		addPower = new Buff_AddPower(); addPower.Init(BattleProp.Thunder, 1.5f); AddBuff(1247, addPower);

		// #1248 [特防+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = 1 }); AddBuff(1248, ranks);

		// #1249 [攻击的技能不出现闪避并且1/4造成伤害转变为治疗]
		dmgFailureAndRises = new Buff_DmgFailureAndRises(); dmgFailureAndRises.Init(1 / 4f); AddBuff(1249, dmgFailureAndRises);

		// #1250 [双打]
		continueToAttack = new Buff_ContinueToAttack(); continueToAttack.Init(1); AddBuff(1250, continueToAttack);

		// #1251 [物防，速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1, SPE = -1 }); AddBuff(1251, ranks);

		// #1252 [防御-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1 }); AddBuff(1252, ranks);

		// #1254 [攻、防+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1, DEF = 1 }); AddBuff(1254, ranks);

		// #1255 [逼迫作战]
		forceSwitch = new Buff_ForceSwitchPkm(); AddBuff(1255, forceSwitch);

		// #1256 [拍捕成功使用过盘蛋{不能冲} buff持续1回合 计回合到0时清除buf]
		failureToUse = new Buff_FailureToUse(); failureToUse.Init(1); AddBuff(1256, failureToUse);

		// #1257 [限制最大造成物理伤害50% 保护体力1.0 物性+11]
		returnDamLimit = new Buff_ReturnDamLimit(); returnDamLimit.Init(0.5f, 1f, DamageType.Physical); AddBuff(1257, returnDamLimit);

		// #1259 [受伤增伤加增益]
		upDmgAndModify2 = new Buff_UpDMGAndModify(); upDmgAndModify2.Init(new ModifyRanks(), BattleProp.All, 2, 1, 0.3f, false); AddBuff(1259, upDmgAndModify2);

		// #1267 [速度，防御-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1, DEF = -1 }); AddBuff(1267, ranks);

		// #1260 [攻击+1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ ATK = 1 }); AddBuff(1260, ranks);

		// #1258 [速度、防御-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1, DEF = -1 }); AddBuff(1258, ranks);

		// #1268 [防御-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEF = -1 }); AddBuff(1268, ranks);

		// #1271 [受伤时加血 -25%最大血量恢复]
		recoveryInHurt = new Buff_RecoveryInHurt(); AddBuff(1271, recoveryInHurt);

		// #1272 [速攻-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ DEX = -1 }); AddBuff(1272, ranks);

		// #1273 [吸取基础体力的一半，不会超过对方的基础血量]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.AttackAndGetHp, 0.5f); AddBuff(1273, countHp);

		// #1276 [替死]
		countHp = new Buff_ForCountHp(); countHp.Init(BuffWay.PerishTogether, 1); AddBuff(1276, countHp);

		// #1232 [15%天气损失 建筑宠物技]
		lapse = new Buff_lapse(); lapse.Init(1); AddBuff(1232, lapse);

		// #1233 [8%HP套盾 建筑上天的男人宠物技能]
		groupReply = new Buff_Groupreply(); groupReply.Init(0.08f); AddBuff(1233, groupReply);

		// #1282 [速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SPE = -1 }); AddBuff(1282, ranks);

		// #1285 [特防、速度-1]
		ranks = new Buff_RanksModifier(); ranks.Init(new ModifyRanks(){ SDEF = -1, SPE = -1 }); AddBuff(1285, ranks);
    }

    /// <summary>
    /// Registers one configured buff under an id. It also stamps the buff with the id and the
    /// matching table record, so the buff object carries its own data from then on.
    /// </summary>
    private void AddBuff(int id, BattleBuff rawBuff) {
        // The first registration of an id wins. A later one is dropped with a warning and its
        // object is not stored, so calling Init twice does not replace existing buffs.
        if (dic.ContainsKey(id)) {
            Debug.LogWarning("[Error] buff的Id重复，id = " + id);
            return;
        }

        // The data table decides which ids exist at runtime. An id that is built in code but has
        // no record here is skipped, and GetRawBuff returns null for it.
        BattleBuffDataInDB data = GetBattleBuffDataInDB(id);
        if (data == null) {
            Debug.LogWarning("[Error] 配置表没有该buff，Id = " + id);
            return;
        }

        // The id and data are written only after both checks pass, so an object rejected above
        // keeps whatever values it already had.
        rawBuff.hashId = id;
        rawBuff.database = data;
        dic.Add(id, rawBuff);
    }
    
    /// <summary>
    /// Returns the object that AddBuff stored for buffId, or null if that id was never registered.
    /// It is the same object every time, not a new one per call.
    /// </summary>
    public BattleBuff GetRawBuff(int buffId) {
        // Scans every entry and compares keys. The result matches a direct key lookup: the first
        // match, or null when nothing matches.
        foreach (KeyValuePair<int, BattleBuff> pair in dic) {
            if (pair.Key == buffId) {
                return pair.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the SkillFxAnim on the direct child named fxName, reusing that child itself rather
    /// than cloning it. It returns null when no such child exists. Because it reuses the child, the
    /// object is shared by everyone who asks for the same name.
    /// </summary>
    public SkillFxAnim GetSkillFxAnim(string fxName) {
        // transform.Find searches direct children by name, or a slash-separated path. Names stored
        // by LoadPrefabs are direct children.
        Transform t = transform.Find(fxName);
        if (t != null) {
            // Turns on every child of the effect root before returning it. This undoes
            // DeleteSkillFxAnim, which turns them off when the effect finishes.
            for (int i = 0, len = t.childCount; i < len; i++) {
                Transform child = t.GetChild(i);
                child.gameObject.SetActive(true);
            }
            // If the child exists but has no SkillFxAnim, its children are still activated above,
            // and null is returned.
            SkillFxAnim fxAnim = t.GetComponent<SkillFxAnim>();
            if (fxAnim != null) {
                // Registers the cleanup that SkillFxAnim calls when it is deleted, so this effect
                // root's children go back to inactive and ready for the next GetSkillFxAnim on
                // that name.
                fxAnim.SetOnDelete((SkillFxAnim anim) => {
                    DeleteSkillFxAnim(anim);
                });
            }
            return fxAnim;
        }
        return null;
    }

    /// <summary>
    /// Resets the effect after use. Each child returns to its parent's origin and is deactivated,
    /// while the effect root stays under this manager so the next lookup can find it again.
    /// </summary>
    private void DeleteSkillFxAnim(SkillFxAnim anim) {
        Transform t = anim.transform;
        // Only direct children of the effect root are touched. Grandchildren keep their own state
        // but are hidden along with their inactive parent.
        for (int i = 0, len = t.childCount; i < len; i++) {
            Transform child = t.GetChild(i);
            // Moving children back to local zero means that any offset the effect applied during
            // playback does not carry over to its next use.
            child.transform.localPosition = Vector3.zero;
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gives each caller a separate clone of the named template, unlike GetSkillFxAnim, which hands
    /// out the shared child.
    /// </summary>
    public AbnormalStateFx GetAbnormalStateFxAnim(string fxName) {
        return GetPrefab<AbnormalStateFx>(fxName);
    }

    /// <summary>
    /// Clones the direct child named fxName and returns its component of type T. It returns null
    /// when no such child exists. The template under this manager stays untouched.
    /// </summary>
    private T GetPrefab<T>(string fxName) 
        where T : MonoBehaviour {
        Transform t = transform.Find(fxName);
        if (t != null) {
            // Instantiate normally adds "(Clone)" to the name, so the next line sets the clone's
            // name back to the template's name.
            GameObject clone = GameObject.Instantiate<GameObject>(t.gameObject);
            clone.name = t.name;
            t = clone.transform;
            // The clone is not a child of this manager, so the UnLoadPrefabs overloads never
            // destroy it. Whoever receives the component is responsible for destroying it.
            t.parent = null;
            for (int i = 0, len = t.childCount; i < len; i++) {
                Transform child = t.GetChild(i);
                child.gameObject.SetActive(true);
            }
            // Looks for T only on the clone's root object, not on its children.
            T component = clone.GetComponent<T>();
            return component;
        }
        return null;
    }

    /// <summary>
    /// Returns the loaded template object itself, not a copy, or null if it is not loaded. Changes
    /// made to the result affect what later clones and lookups see.
    /// </summary>
    public GameObject GetPrefab(string prefabName) {
        Transform t = transform.Find(prefabName);
        return t == null ? null : t.gameObject;
    }

    /// <summary>
    /// Convenience overload that wraps the single name in a one-element list and runs the same
    /// loading coroutine.
    /// </summary>
    public void Load(string prefabName, Action callback) {
        List<string> list = new List<string>();
        list.Add(prefabName);
        StartCoroutine(LoadPrefabs(list, callback));
    }

    /// <summary>
    /// Starts loading the given names. The coroutine runs as far as its first yield inside this
    /// call, and the callback comes later, after loading has finished.
    /// </summary>
    public void Load(List<string> prefabNames, Action callback) {
        StartCoroutine(LoadPrefabs(prefabNames, callback));
    }

    /// <summary>
    /// Loads each named prefab from its asset bundle and adds it as a child named after it. Once
    /// the list is done, it waits one frame, invokes the callback, hides the load mask and clears
    /// the loading flag.
    /// </summary>
    IEnumerator LoadPrefabs(List<string> prefabNames, Action callback) {
        // Serializes loads. Suppose a callback starts another Load: the new coroutine sees loading
        // still true and yields. It proceeds on a later frame, after this run sets loading back to
        // false.
        while (loading) {
            yield return 1;
        }
        // Set after the wait, and cleared only at the very end, so the whole list including the
        // callback counts as a single load.
        loading = true;
        // The load mask stays shown for the entire list, including names that are skipped or fail.
        GameUIControl.Instance.ShowLoadMask(true);
        for (int i = 0, len = prefabNames.Count; i < len; i++) {
            string n = prefabNames[i];
            if (string.IsNullOrEmpty(n)) {
                continue;
            }
            // A name that is already a child is not downloaded again. Loading the same list twice
            // therefore fetches only the names that are missing.
            if (transform.Find(n) == null) {
                // The bundle file is the prefab name plus ".unity3d" under Paths.loadPath. For a
                // name n = "X", the URL is Paths.loadPath + "X.unity3d".
                string url = Paths.loadPath + n + ".unity3d";
                WWW www = new WWW(url);
                // Waits until the request finishes, whether it succeeded or failed.
                yield return www;

                // Download errors skip this name without logging, and no callback reports which
                // names failed.
                if (!string.IsNullOrEmpty(www.error)) {
                    continue;
                }

                // Later failures, such as the data not being a bundle, the asset missing, or the
                // asset not being a GameObject, are logged as errors and the loop moves on to the
                // next name.
                AssetBundle ab = www.assetBundle;
                if (ab == null) {
                    Debug.LogError("[Error] is not a assetbundle, url = " + url);
                    continue;
                }

                // Inside the bundle, the asset must have the same name as the bundle file, loaded
                // as a GameObject.
                AssetBundleRequest rq = ab.LoadAssetAsync(n, typeof(GameObject));
                yield return rq;
                if (rq.asset == null) {
                    Debug.LogError("[Error] not find asset in assetbundle, url = " + url);
                    continue;
                }

                // The cast yields null when the asset is not a GameObject, and that case takes the
                // error branch below.
                GameObject prefab = rq.asset as GameObject;
                if (prefab != null) {
                    // Creates an instance of the prefab under this manager's GameObject. This
                    // makes it one of the children that the Get methods and UnLoadPrefabs look up.
                    GameObject go = NGUITools.AddChild(gameObject, prefab);
                    go.name = n;
                    // Renaming to exactly n is what lets transform.Find(n) match this instance
                    // later.
                    UnifiedChange.ResetShader(go.transform);
                }
                else {
                    Debug.LogError("[Error] is not a game object, url = " + url);
                }

                // Unload(false) releases the bundle but keeps assets already loaded from it, so
                // the instance created above keeps its resources.
                ab.Unload(false);
            }
        }
        // One more frame passes before the callback runs, so it runs on a later frame than the
        // last load.
        yield return 1;
        // The callback runs even if some or all names failed, so callers have to check for null
        // results from the Get methods.
        if (callback != null) {
            callback();
        }
        // The mask is hidden and the flag cleared only after the callback returns.
        GameUIControl.Instance.ShowLoadMask(false);
        loading = false;
    }

    /// <summary>
    /// Destroys the named children of this manager, then asks Unity to free assets that nothing
    /// references any more. Null or empty names and names that are not loaded are skipped.
    /// </summary>
    public void UnLoadPrefabs(List<string> prefabNames) {
        for (int i = 0, len = prefabNames.Count; i < len; i++) {
            string n = prefabNames[i];
            if (string.IsNullOrEmpty(n)) {
                continue;
            }
            Transform t = transform.Find(n);
            if (t != null) {
                Destroy(t.gameObject);
            }
        }
        // Objects passed to Destroy go away at the end of the frame, so assets still used by them
        // may not be freed by this call.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Destroys the GameObject of every component of type T found in this hierarchy. Without the
    /// includeInactive argument, GetComponentsInChildren returns components only from active
    /// objects. Unlike the public overloads, it does not call UnloadUnusedAssets.
    /// </summary>
    private void UnLoadPrefabs<T>()
        where T : MonoBehaviour {
        T[] pAry = GetComponentsInChildren<T>();
        // Iterates from the end of the array, destroying each found object in reverse order.
        for (int i = pAry.Length - 1; i >= 0; i--) {
            Destroy(pAry[i].gameObject);
        }
    }

    /// <summary>
    /// Destroys every child of this manager, including templates that GetSkillFxAnim, GetPrefab and
    /// GetAbnormalStateFxAnim depend on. Those return null until the names are loaded again. Clones
    /// from GetPrefab&lt;T&gt; are not children, so they survive.
    /// </summary>
    public void UnLoadPrefabs() {
        // Walks child indices from last to first, so every index stays valid however the child
        // list changes during the loop.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            Destroy(transform.GetChild(i).gameObject);
        }
        Resources.UnloadUnusedAssets();
    }
}
