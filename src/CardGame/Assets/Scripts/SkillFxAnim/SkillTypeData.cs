/*
 * Static tables that turn a skill effect's name into a BattleProp element and then into the
 * BattleSound for each phase, read by SkillFxAnim.ChooseSound. A name first resolves through
 * skillData, and the element then picks the XL, DD or SJ sound from dicSoundXL, dicSoundDD or
 * dicSoundSJ. For SJ, name lists are checked before the element table: zhuaList, then daoList,
 * then the single*XLList lists through HasSJ2XL. All tables are built once by static initializers,
 * and nothing shown here writes to them afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SkillTypeData
{
    /// <summary>
    /// Exact, case-sensitive match under the default string comparer. A name with no entry, such as
    /// "skillfx1191", which the second Soil block passes over, returns None, the same value as the
    /// explicit None entries, so callers can't tell them apart. A null name makes ContainsKey throw
    /// ArgumentNullException.
    /// </summary>
    public static BattleProp GetSkilTypeData(string skillNum)
    {
        if (skillData.ContainsKey(skillNum))
        {
            return skillData[skillNum];
        }
        else
        {
            return BattleProp.None;
        }
        
    }
    /// <summary>
    /// The collection initializer calls Add, so a repeated key throws ArgumentException while the
    /// class initializes, and every later use of SkillTypeData then fails with
    /// TypeInitializationException; check that a new name isn't already present. Entries are
    /// grouped by element, not sorted, and one element can span several blocks: Soil covers 1106 to
    /// 1117, most of 1187 to 1204, and others. Wrestle names appear only here and in no sound table
    /// or list, so they make no sound in any phase.
    /// </summary>
    static Dictionary<string, BattleProp> skillData = new Dictionary<string, BattleProp>
    {
        {"skillfx1025",BattleProp.Wood},
        {"skillfx1026",BattleProp.Wood},
        {"skillfx1027",BattleProp.Wood},
        {"skillfx1028",BattleProp.Wood},
        {"skillfx1029",BattleProp.Wood},
        {"skillfx1030",BattleProp.Wood},
        {"skillfx1031",BattleProp.Wood},
        {"skillfx1032",BattleProp.Wood},
        {"skillfx1033",BattleProp.Wood},
        {"skillfx1034",BattleProp.Wood},
        {"skillfx1035",BattleProp.Wood},
        {"skillfx1036",BattleProp.Wood},
        {"skillfx1037",BattleProp.Wood},
        {"skillfx1038",BattleProp.Wood},
        {"skillfx1039",BattleProp.Wood},
        {"skillfx1040",BattleProp.Wood},
        {"skillfx1041",BattleProp.Wood},
        {"skillfx1042",BattleProp.Wood},
        {"skillfx1043",BattleProp.Wood},
        {"skillfx1044",BattleProp.Wood},
        {"skillfx1045",BattleProp.Wood},
        {"skillfx1046",BattleProp.Wood},
        {"skillfx1205",BattleProp.Wood},
        {"skillfx1206",BattleProp.Wood},
        {"skillfx1216",BattleProp.Wood},
        {"skillfx1217",BattleProp.Wood },
        {"skillfx1232",BattleProp.Wood },
        {"skillfx1231",BattleProp.Wood },
        {"skillfx1233",BattleProp.Wood },
        {"skillfx1280",BattleProp.Wood},


        {"skillfx1047",BattleProp.Water},
        {"skillfx1048",BattleProp.Water},
        {"skillfx1049",BattleProp.Water},
        {"skillfx1050",BattleProp.Water},
        {"skillfx1051",BattleProp.Water},
        {"skillfx1052",BattleProp.Water},
        {"skillfx1053",BattleProp.Water},
        {"skillfx1054",BattleProp.Water},
        {"skillfx1055",BattleProp.Water},
        {"skillfx1056",BattleProp.Water},
        {"skillfx1057",BattleProp.Water},
        {"skillfx1058",BattleProp.Water},
        {"skillfx1059",BattleProp.Water},
        {"skillfx1060",BattleProp.Water},
        {"skillfx1061",BattleProp.Water},
        {"skillfx1062",BattleProp.Water},
        {"skillfx1063",BattleProp.Water},
        {"skillfx1064",BattleProp.Water},
        {"skillfx1065",BattleProp.Water},
        {"skillfx1066",BattleProp.Water},
        {"skillfx1067",BattleProp.Water},
        {"skillfx1068",BattleProp.Water},
        {"skillfx1123",BattleProp.Water},
        {"skillfx1124",BattleProp.Water},
        {"skillfx1125",BattleProp.Water},


        {"skillfx1207",BattleProp.Water},
        {"skillfx1218",BattleProp.Water},
        {"skillfx1219",BattleProp.Water },
        {"skillfx1230",BattleProp.Water},
        {"skillfx1234",BattleProp.Water},
        {"skillfx1235",BattleProp.Water},
        {"skillfx1236",BattleProp.Water},
        {"skillfx1253",BattleProp.Water},


        {"skillfx1281",BattleProp.Water },
        {"skillfx1285",BattleProp.Water },


        {"skillfx1069",BattleProp.Wind},
        {"skillfx1070",BattleProp.Wind},
        {"skillfx1071",BattleProp.Wind},
        {"skillfx1072",BattleProp.Wind},
        {"skillfx1073",BattleProp.Wind},
        {"skillfx1074",BattleProp.Wind},
        {"skillfx1075",BattleProp.Wind},
        {"skillfx1076",BattleProp.Wind},
        {"skillfx1077",BattleProp.Wind},
        {"skillfx1078",BattleProp.Wind},
        {"skillfx1079",BattleProp.Wind},
        {"skillfx1080",BattleProp.Wind},
        {"skillfx1081",BattleProp.Wind},
        {"skillfx1082",BattleProp.Wind},
        {"skillfx1083",BattleProp.Wind},
        {"skillfx1084",BattleProp.Wind},
        {"skillfx1085",BattleProp.Wind},
        {"skillfx1086",BattleProp.Wind},
        {"skillfx1087",BattleProp.Wind},
        {"skillfx1088",BattleProp.Wind},


        {"skillfx1210",BattleProp.Wind},
        {"skillfx1222",BattleProp.Wind },
        {"skillfx1223",BattleProp.Wind},


        {"skillfx1241",BattleProp.Wind},
        {"skillfx1242",BattleProp.Wind },
        {"skillfx1240",BattleProp.Wind},


        {"skillfx1278",BattleProp.Wind},


        {"skillfx1089",BattleProp.Fire},
        {"skillfx1090",BattleProp.Fire},
        {"skillfx1091",BattleProp.Fire},
        {"skillfx1092",BattleProp.Fire},
        {"skillfx1093",BattleProp.Fire},
        {"skillfx1094",BattleProp.Fire},
        {"skillfx1095",BattleProp.Fire},
        {"skillfx1096",BattleProp.Fire},
        {"skillfx1097",BattleProp.Fire},
        {"skillfx1098",BattleProp.Fire},
        {"skillfx1099",BattleProp.Fire},
        {"skillfx1100",BattleProp.Fire},
        {"skillfx1101",BattleProp.Fire},
        {"skillfx1102",BattleProp.Fire},
        {"skillfx1103",BattleProp.Fire},
        {"skillfx1104",BattleProp.Fire},
        {"skillfx1105",BattleProp.Fire},


        {"skillfx1208",BattleProp.Fire},
        {"skillfx1209",BattleProp.Fire},
        {"skillfx1220",BattleProp.Fire},


        {"skillfx1237",BattleProp.Fire},
        {"skillfx1238",BattleProp.Fire },
        {"skillfx1239",BattleProp.Fire},


        {"skillfx1284",BattleProp.Fire},


        {"skillfx1106",BattleProp.Soil},
        {"skillfx1107",BattleProp.Soil},
        {"skillfx1108",BattleProp.Soil},
        {"skillfx1109",BattleProp.Soil},
        {"skillfx1110",BattleProp.Soil},
        {"skillfx1111",BattleProp.Soil},
        {"skillfx1112",BattleProp.Soil},
        {"skillfx1113",BattleProp.Soil},
        {"skillfx1114",BattleProp.Soil},
        {"skillfx1115",BattleProp.Soil},
        {"skillfx1116",BattleProp.Soil},
        {"skillfx1117",BattleProp.Soil},

 
        {"skillfx1213",BattleProp.Soil},
        {"skillfx1214",BattleProp.Soil},
        {"skillfx1221",BattleProp.Soil},
        {"skillfx1228",BattleProp.Soil},
        {"skillfx1229",BattleProp.Soil},


        {"skillfx1282",BattleProp.Soil},


        {"skillfx1001",BattleProp.None},
        {"skillfx1002",BattleProp.None},
        {"skillfx1003",BattleProp.None},
        {"skillfx1004",BattleProp.None},
        {"skillfx1005",BattleProp.None},
        {"skillfx1006",BattleProp.None},
        {"skillfx1007",BattleProp.None},
        {"skillfx1008",BattleProp.None},
        {"skillfx1009",BattleProp.None},
        {"skillfx1010",BattleProp.None},
        {"skillfx1011",BattleProp.None},
        {"skillfx1012",BattleProp.None},
        {"skillfx1013",BattleProp.None},
        {"skillfx1014",BattleProp.None},
        {"skillfx1015",BattleProp.None},
        {"skillfx1016",BattleProp.None},
        {"skillfx1017",BattleProp.None},
        {"skillfx1018",BattleProp.None},
        {"skillfx1019",BattleProp.None},
        {"skillfx1020",BattleProp.None},
        {"skillfx1021",BattleProp.None},
        {"skillfx1022",BattleProp.None},
        {"skillfx1023",BattleProp.None},
        {"skillfx1024",BattleProp.None},
        {"skillfx1118",BattleProp.None},
        {"skillfx1119",BattleProp.None},
        {"skillfx1120",BattleProp.None},
        {"skillfx1121",BattleProp.None},
        {"skillfx1122",BattleProp.None},
        {"skillfx1160",BattleProp.None},

        {"skillfx1215",BattleProp.None},


        {"skillfx1126",BattleProp.Machinery},
        {"skillfx1127",BattleProp.Machinery},
        {"skillfx1128",BattleProp.Machinery},
        {"skillfx1129",BattleProp.Machinery},
        {"skillfx1130",BattleProp.Machinery},
        {"skillfx1131",BattleProp.Machinery},
        {"skillfx1132",BattleProp.Machinery},
        {"skillfx1133",BattleProp.Machinery},
        {"skillfx1134",BattleProp.Machinery},
        {"skillfx1135",BattleProp.Machinery},
        {"skillfx1136",BattleProp.Machinery},
        {"skillfx1137",BattleProp.Machinery},
        {"skillfx1138",BattleProp.Machinery},
        {"skillfx1139",BattleProp.Machinery},
        {"skillfx1140",BattleProp.Machinery},
        {"skillfx1141",BattleProp.Machinery},
        {"skillfx1142",BattleProp.Machinery},
        {"skillfx1143",BattleProp.Machinery},
        {"skillfx1144",BattleProp.Machinery},
        {"skillfx1145",BattleProp.Machinery},
        {"skillfx1146",BattleProp.Machinery},
        {"skillfx1147",BattleProp.Machinery},
        {"skillfx1148",BattleProp.Machinery},
        {"skillfx1149",BattleProp.Machinery},
        {"skillfx1150",BattleProp.Machinery},
        {"skillfx1151",BattleProp.Machinery},
        {"skillfx1152",BattleProp.Machinery},
        {"skillfx1153",BattleProp.Machinery},
        {"skillfx1154",BattleProp.Machinery},
        {"skillfx1155",BattleProp.Machinery},
        {"skillfx1156",BattleProp.Machinery},
        {"skillfx1157",BattleProp.Machinery},
        {"skillfx1158",BattleProp.Machinery},
        {"skillfx1159",BattleProp.Machinery},
        {"skillfx1211",BattleProp.Machinery},
        {"skillfx1225",BattleProp.Machinery},
        {"skillfx1224",BattleProp.Machinery},
        {"skillfx1243",BattleProp.Machinery},
        {"skillfx1244",BattleProp.Machinery},
        {"skillfx1245",BattleProp.Machinery},


        {"skillfx1279",BattleProp.Machinery},


        {"skillfx1161",BattleProp.Thunder},
        {"skillfx1162",BattleProp.Thunder},
        {"skillfx1163",BattleProp.Thunder},
        {"skillfx1164",BattleProp.Thunder},
        {"skillfx1165",BattleProp.Thunder},
        {"skillfx1166",BattleProp.Thunder},
        {"skillfx1167",BattleProp.Thunder},
        {"skillfx1168",BattleProp.Thunder},
        {"skillfx1169",BattleProp.Thunder},
        {"skillfx1170",BattleProp.Thunder},
        {"skillfx1171",BattleProp.Thunder},
        {"skillfx1172",BattleProp.Thunder},
        {"skillfx1173",BattleProp.Thunder},
        {"skillfx1174",BattleProp.Thunder},
        {"skillfx1175",BattleProp.Thunder},
        {"skillfx1176",BattleProp.Thunder},
        {"skillfx1177",BattleProp.Thunder},
        {"skillfx1178",BattleProp.Thunder},
        {"skillfx1179",BattleProp.Thunder},
        {"skillfx1180",BattleProp.Thunder},
        {"skillfx1181",BattleProp.Thunder},
        {"skillfx1182",BattleProp.Thunder},
        {"skillfx1183",BattleProp.Thunder},
        {"skillfx1184",BattleProp.Thunder},
        {"skillfx1185",BattleProp.Thunder},
        {"skillfx1186",BattleProp.Thunder},

        {"skillfx1212",BattleProp.Thunder},
        {"skillfx1226",BattleProp.Thunder},
        {"skillfx1227",BattleProp.Thunder },

        {"skillfx1246",BattleProp.Thunder},
        {"skillfx1247",BattleProp.Thunder },
        {"skillfx1248",BattleProp.Thunder},

        {"skillfx1283",BattleProp.Thunder},


        {"skillfx1187",BattleProp.Soil},
        {"skillfx1188",BattleProp.Soil},
        {"skillfx1189",BattleProp.Soil},
        {"skillfx1190",BattleProp.Soil},
        {"skillfx1192",BattleProp.Soil},
        {"skillfx1193",BattleProp.Soil},
        {"skillfx1194",BattleProp.Soil},
        {"skillfx1195",BattleProp.Soil},
        {"skillfx1196",BattleProp.Soil},
        {"skillfx1197",BattleProp.Soil},
        {"skillfx1198",BattleProp.Soil},
        {"skillfx1199",BattleProp.Soil},
        {"skillfx1200",BattleProp.Soil},
        {"skillfx1201",BattleProp.Soil},
        {"skillfx1202",BattleProp.Soil},
        {"skillfx1203",BattleProp.Soil},
        {"skillfx1204",BattleProp.Soil},

        {"skillfx1249",BattleProp.Soil},
        {"skillfx1250",BattleProp.Soil },
        {"skillfx1251",BattleProp.Soil },
        {"skillfx1252",BattleProp.Soil },  


        {"skillfx1254",BattleProp.Wrestle},
        {"skillfx1255",BattleProp.Wrestle},
        {"skillfx1256",BattleProp.Wrestle},
        {"skillfx1257",BattleProp.Wrestle},
        {"skillfx1258",BattleProp.Wrestle},
        {"skillfx1259",BattleProp.Wrestle},
        {"skillfx1260",BattleProp.Wrestle},
        {"skillfx1261",BattleProp.Wrestle},
        {"skillfx1262",BattleProp.Wrestle},
        {"skillfx1263",BattleProp.Wrestle},
        {"skillfx1264",BattleProp.Wrestle},
        {"skillfx1265",BattleProp.Wrestle},
        {"skillfx1266",BattleProp.Wrestle},
        {"skillfx1267",BattleProp.Wrestle},
        {"skillfx1268",BattleProp.Wrestle},
        {"skillfx1269",BattleProp.Wrestle},
        {"skillfx1270",BattleProp.Wrestle},
        {"skillfx1271",BattleProp.Wrestle},
        {"skillfx1272",BattleProp.Wrestle},
        {"skillfx1273",BattleProp.Wrestle},
        {"skillfx1274",BattleProp.Wrestle},
        {"skillfx1275",BattleProp.Wrestle},
        {"skillfx1276",BattleProp.Wrestle},
        {"skillfx1277",BattleProp.Wrestle},
    };
    /// <summary>
    /// Checked first in the SJ phase; a name here plays ClawSJ whatever its element. Example:
    /// skillfx1091 is Fire and would otherwise get FireSJ, and skillfx1018 is None and would
    /// otherwise get PhysicalImpact. List.IndexOf does a linear, exact string match.
    /// </summary>
    public static List<string> zhuaList = new List<string>
    {
        "skillfx1091","skillfx1018"
    };
    /// <summary>
    /// Checked right after zhuaList; a name here plays DaoSJ. Both entries are Wind in skillData
    /// and would otherwise get WindSJ. A name in both lists would get ClawSJ, because zhuaList is
    /// tested first.
    /// </summary>
    public static List<string> daoList = new List<string>
    {
        "skillfx1076","skillfx1078"
    };
    /// <summary>
    /// Names in this list and the single*XLList lists below make HasSJ2XL return nonzero, so the SJ
    /// phase plays that XL-type sound through SkillXLPlay instead of the dicSoundSJ entry. Here the
    /// sound is OrdPower: skillfx1001 (None) plays OrdPower at SJ, while skillfx1004, not listed,
    /// keeps PhysicalImpact.
    /// </summary>
    public static List<string> singlePhiXLList = new List<string>
    {
        "skillfx1001",
        "skillfx1002",        
        "skillfx1003",
        "skillfx1006",
        "skillfx1007",
        "skillfx1008",
        "skillfx1009",
        "skillfx1010"
    };

    /// <summary>
    /// Maps to WaterXL, so skillfx1047 plays WaterXL at both XL and SJ, since Water also gives
    /// WaterXL in dicSoundXL.
    /// </summary>
    public static List<string> singleWaterXLList = new List<string>
    {
        "skillfx1047",
        "skillfx1048"
    };

    /// <summary>
    /// Maps to WoodXL; skillfx1029's SJ phase would otherwise play GrassHi, the Wood entry of
    /// dicSoundSJ.
    /// </summary>
    public static List<string> singleWoodXLList = new List<string>
    {
        "skillfx1029"
    };

    /// <summary>
    /// Maps to OrdPower. Wind has no dicSoundXL key, so for skillfx1069 and skillfx1070 the SJ
    /// phase is the only point where an XL-type sound plays.
    /// </summary>
    public static List<string> singleWindXLList = new List<string>
    {
        "skillfx1069",
        "skillfx1070"
    };

    /// <summary>
    /// Maps to FireXL, replacing FireSJ for skillfx1089.
    /// </summary>
    public static List<string> singleFireXLList = new List<string>
    {
        "skillfx1089"
    };
    /// <summary>
    /// Maps to SoilXL, replacing SoilSJ for skillfx1106.
    /// </summary>
    public static List<string> singleSoilXLList = new List<string>
    {
        "skillfx1106"
    };
    /// <summary>
    /// Tests the lists in fixed order and returns on the first match. No name is currently in two
    /// lists, so the order changes no result. Each call scans up to six lists linearly.
    /// </summary>
    public static BattleSound HasSJ2XL(string skillName)
    {
        if(singlePhiXLList.IndexOf(skillName)!=-1)
        {
            return BattleSound.OrdPower;
        }
        if (singleWaterXLList.IndexOf(skillName) != -1)
        {
            return BattleSound.WaterXL;
        }
        if (singleWoodXLList.IndexOf(skillName) != -1)
        {
            return BattleSound.WoodXL;
        }
        if (singleWindXLList.IndexOf(skillName) != -1)
        {
            return BattleSound.OrdPower;
        }
        if (singleFireXLList.IndexOf(skillName) != -1)
        {
            return BattleSound.FireXL;
        }
        if (singleSoilXLList.IndexOf(skillName) != -1)
        {
            return BattleSound.SoilXL;
        }
        // The enum's zero value means no match, and ChooseSound treats zero as no override. Any
        // list must therefore map to a BattleSound whose numeric value isn't 0, or its entries are
        // ignored.
        return (BattleSound)0;
    }
    /// <summary>
    /// XL phase table. Wind and Wrestle have no key, so names with those elements play nothing at
    /// XL; None gives OrdPower.
    /// </summary>
    public static Dictionary<BattleProp, BattleSound> dicSoundXL = new Dictionary<BattleProp, BattleSound>
    {
        {BattleProp.Wood,BattleSound.WoodXL },
        { BattleProp.Fire,BattleSound.FireXL },
        {BattleProp.Water, BattleSound.WaterXL},
        {BattleProp.Soil, BattleSound.SoilXL },
        {BattleProp.None, BattleSound.OrdPower },
        {BattleProp.Machinery, BattleSound.MachinePower },
        {BattleProp.Thunder, BattleSound.ThunderPower}
    };
    /// <summary>
    /// DD phase table, used once per SetPsTwo call whatever the target count. None and Wrestle have
    /// no key, so skillfx1001, for example, is silent during DD.
    /// </summary>
    public static Dictionary<BattleProp, BattleSound> dicSoundDD = new Dictionary<BattleProp, BattleSound>
    {
        { BattleProp.Wood,BattleSound.WoodDD},
        { BattleProp.Fire,BattleSound.FireDD},
        { BattleProp.Wind,BattleSound.WindDD},
        { BattleProp.Soil,BattleSound.SoilDD},
        { BattleProp.Water,BattleSound.WaterBallistic},
        {BattleProp.Machinery, BattleSound.MachineBallistic},
        { BattleProp.Thunder,BattleSound.ThunderBallistic}
    };
    /// <summary>
    /// SJ fallback, used after zhuaList, daoList and HasSJ2XL have all missed. Machinery and
    /// Thunder share MachineHit, and Wrestle has no key. Unlike the XL table, Wind has an entry
    /// here, WindSJ.
    /// </summary>
    public static Dictionary<BattleProp, BattleSound> dicSoundSJ = new Dictionary<BattleProp, BattleSound>
    {
        { BattleProp.Fire,BattleSound.FireSJ},
        { BattleProp.Water,BattleSound.WaterSJ},
        { BattleProp.Wind,BattleSound.WindSJ},
        { BattleProp.Soil,BattleSound.SoilSJ},
        {BattleProp.Wood,BattleSound.GrassHi},
        {BattleProp.None, BattleSound.PhysicalImpact},
        {BattleProp.Machinery, BattleSound.MachineHit},
        {BattleProp.Thunder, BattleSound.MachineHit},
    };
}
