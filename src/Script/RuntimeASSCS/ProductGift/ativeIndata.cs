using System;

// One activity gift pack: its id, up to 8 items with amounts and up to 4 Pokemon.
[Serializable]
public class ativeIndata
{
    public int GiftID;
    public int ItemID1, ItemID2, ItemID3, ItemID4, ItemID5, ItemID6, ItemID7, ItemID8;
    public int itemAmount1, itemAmount2, itemAmount3, itemAmount4, itemAmount5, itemAmount6, itemAmount7, itemAmount8;
    public int PokemonID1, PokemonID2, PokemonID3, PokemonID4;
}
