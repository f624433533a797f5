// The backpack's item categories (tabs 1..8); an item's category is ItemDataInDB.itemType.
public enum ItemType
{
	Equipment = 4
}
