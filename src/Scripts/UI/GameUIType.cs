// Every UI panel; a member's name is both its bundle file (<name>.unity3d) and its prefab name.
public enum GameUIType
{
    /// <summary>
    /// Members take values from 0 upward in declared order, so inserting or reordering a member
    /// changes the number of every member after it wherever that number is stored instead of the
    /// name.
    /// </summary>
    Backpack_SelectPanel, Panel_Achievement, Panel_AchievementTip, Panel_ActMall, Panel_ActiveUser, Panel_AnimalLock,
    Panel_AnswerQuestion, Panel_Backpack, Panel_BrainGame, Panel_CelestialMonstersChallange, Panel_Control, Panel_CopyBoss,
    /// <summary>
    /// Panel_Details and Panel_Handbook are the panels UIPokemonMenu opens from a slot tap and from
    /// the Pokedex button.
    /// </summary>
    Panel_DataOpt, Panel_Details, Panel_DigTheChest, Panel_DoorPlateTips, Panel_ExChangeReward, Panel_FC_Exchange,
    Panel_FiveColorBead, Panel_GetAwards, Panel_GetCeleMonsterData, Panel_GetSkill, Panel_HBMsg, Panel_Handbook,
    Panel_HavePokemon, Panel_Lan, Panel_LevelUp, Panel_Login2, Panel_Main, Panel_Map, Panel_Money, Panel_MonsterExchange,
    Panel_MonsterLottery, Panel_NoviceGuide, Panel_Numerical_decryption, Panel_PersonalInformation,
    Panel_PokemonChoasBattleLoading, Panel_PokemonChoasBattleResult, Panel_PokemonChoasBattleStart, Panel_PokemonIncubator,
    Panel_PokemonRent, Panel_RemovStar, Panel_ResetPsw, Panel_ST_Exchange, Panel_SaveOrLoad, Panel_Signup, Panel_SlotMachine,
    Panel_Start, Panel_SuperEvolution, Panel_SystemSetting, Panel_ToChallenge, Panel_UpdateTips, Panel_UseItems,
    Panel_WindCity, Panel_lottery, Panel_pokemonCompositing, Panel_tutorial_CopyBoss, Panel_tutorial_Learner,
    /// <summary>
    /// The names keep their exact case (panel_Mall, pnl_ in lower case), since each must match its
    /// file and prefab.
    /// </summary>
    Panel_tutorial_Save, Panel_tutorial_Tiaohe, panel_Mall, pnl_AddHP_tutorial, pnl_ability, pnl_activities,
    pnl_allotexp_tutorial, pnl_auto_pickup, pnl_autohppp, pnl_bubbing_dialog, pnl_confirmation, pnl_dialog, pnl_elves,
    pnl_fightClub, pnl_fruit_exchange, pnl_help, pnl_mission, pnl_opreation_tutorial, pnl_skill, pnl_store, pnl_timespace,
    /// <summary>
    /// BattleTutorial.Play loads pnl_battle_tutorial for its Normal mode and pnl_battle_tutorial2
    /// for Capture.
    /// </summary>
    pnl_timespace_layer, pnl_update_notice, pnl_vs_anims, zhiliaoyiqi, pnl_battle_tutorial, pnl_battle_tutorial2
}
