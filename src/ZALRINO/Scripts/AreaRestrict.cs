/*
 * Serializable bool flag plus a list of game area types, created empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class AreaRestrict {
    public bool bRestrict;
    public List<GameAreaType> allowAreas;

    public AreaRestrict()
    {
        allowAreas = new List<GameAreaType>();
    }
}
