/// <summary> 精灵的特殊属性 (compared with BattlePkm.attribute) </summary>
public enum ePokemonObjectAttribute
{
    Devil = BattleAttribute.DARK,
}
