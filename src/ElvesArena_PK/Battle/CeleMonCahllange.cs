/// <summary>
/// 星怪(天兽)挑战: 各星怪的精灵id (the celestial badge order of Panel_PersonalInformation / Panel_PokemonRent)
/// </summary>
public static class CeleMonCahllange
{
    public const int WoodId = 10073;
    public const int WaterId = 10070;
    public const int WindId = 10071;
    public const int FireId = 10072;
    public const int MachineId = 10089;
    public const int ThunderId = 10108;
    public const int SoilId = 10127;
    public const int WrestleId = 10178;
    /// <summary> 时空之塔的星怪 (TimeSpaceMgr event_10128) </summary>
    public const int TimeSpaceId = 10128;
}
