// Facing of a role on the tile map.
public enum RoleDir
{
    up, down, left, right, nullDir
}
