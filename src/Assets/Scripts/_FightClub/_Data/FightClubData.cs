/*
 * Serializable row of arena opponent settings: version, match-site type, difficulty, NPC key and
 * open time, percentage stat adjustments, immunity and first-strike flags, and item strings. The
 * string fields start as empty strings rather than null, so a freshly built row can be read
 * without null checks.
 */
using System;

[Serializable]
public class FightClubData
{
        public int ver;                                               //（ver）
        public int typeId;                                            //（匹配地编号）
        public int difficulty;                                        //（根据ID对应难度）
        public string NPCkey = string.Empty;                          //（主键）
        public string OpenTime = string.Empty;
        public float lifeUp;                                          //生命值调整（百分比）
        public float AtkUp;                                           //攻击力调整（百分比）
        public float SAtkUp;                                          //特殊攻击力调整（百分比）
        public float defUp;                                           //防御力调整（百分比）
        public float SdefUp;                                          //特殊防御力调整（百分比）
        public float SpeUp;                                           //速度调整（百分比）
        public float ExpUp;
        /// <summary>
        /// These immunity switches and firststrike are stored as int flags rather than bool, so any
        /// value the reader treats as on must be agreed with the code that consumes it.
        /// </summary>
        public int immuneAtk;                                         //是否免疫攻击
        public int immuneSatk;                                        //是否免疫特攻
        public int immuneWeaken;                                      //是否免疫弱化
        public int immuneAbnormal;                                    //是否免疫异常
        public int firststrike;                                       //是否需要出手
        public string pkm = string.Empty;
        /// <summary>
        /// Several ids are packed into one string with '|' as the separator, so readers must split
        /// it before use.
        /// </summary>
        public string ItemID = string.Empty;                           //（10001|10002|10003[分隔] NPC几级能够击败此等级显示开启下一等级）
        public string ItemNum = string.Empty;                          //争霸赛场掉落道具id
}
