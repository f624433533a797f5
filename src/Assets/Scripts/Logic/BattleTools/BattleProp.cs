/// <summary> 技能属性, its value is the BattleAttribute id </summary>
public enum BattleProp
{
    All = BattleAttribute.NONE,
    Wood = BattleAttribute.GRASS,
    Water = BattleAttribute.WATER,
    Wind = BattleAttribute.WIND,
    Fire = BattleAttribute.FIRE,
    Soil = BattleAttribute.EARTH,
    Thunder = BattleAttribute.THUNDER,
    Machinery = BattleAttribute.MACROMOLECULE,
    Wrestle = BattleAttribute.GERDOU,
    None = BattleAttribute.GENERAL,
}
