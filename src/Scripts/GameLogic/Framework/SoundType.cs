// Sound effects played by AudioManager.
public enum SoundType
{
    Click, UnClick, Achievement, ArchiveComplete, BicycleBell, Blood, CenterBolld, EvolveEnd, GameRewarded, GetNewSkills,
    GetReward, NewPet, OpenTreasure, PutOnEuqip, ReleaseBall, RemoveEuquip, Sell, SpecialDiving, SpecialFlight,
    SpecialGravel, SwitchScene, TaskEnd, TaskStart
}

// Battle music and skill sounds played by AudioManager; 0 is "no sound" (SkillTypeData.HasSJ2XL).
public enum BattleSound
{
    CombatMusic = 1, BattleSucess, BattleFailure, Death, Recover, ClawSJ, DaoSJ, FireDD, FireSJ, FireXL, GrassHi,
    MachineBallistic, MachineHit, MachinePower, OrdPower, PhysicalImpact, SoilDD, SoilSJ, SoilXL, ThunderBallistic,
    ThunderPower, WaterBallistic, WaterSJ, WaterXL, WindDD, WindSJ, WoodDD, WoodXL
}
