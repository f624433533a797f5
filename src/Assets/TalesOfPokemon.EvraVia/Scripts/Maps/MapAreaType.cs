// The tile maps; a member's name is the map bundle's name.
public enum MapAreaType
{
    TM_Machinery, TM_Fighting, TM_Fire, TM_Water, TM_Wind, TM_Wood, TM_Soil, TM_Pasai, TM_naimei, TM_weizi
}
