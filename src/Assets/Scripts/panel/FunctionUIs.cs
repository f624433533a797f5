// NPC dialog functions; cast from the dialog's funcId.
public enum FunctionUIs
{
    OpenShop, ResetHpAndPP, OpenLanSys, ExChangeReward, PokeStore, TransPokemon, AnswerQuestion, Memoryskills, FightClub,
    FruitExchange, AutoPickUp, MonsterExchange, UnlockFruitLand
}
