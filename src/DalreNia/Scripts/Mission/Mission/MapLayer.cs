// Tile-map layers roles move on (RoleBase.inLayer).
public static class MapLayer
{
    /// <summary>
    /// FishingPole requires inLayer to equal this value, written there as 9.
    /// </summary>
    public const int InDoorRoleMovingLayer = 9;
}
