/*
 * Serializable record for one kind of item, holding its id, type, pricing, localization keys,
 * icon, usage flags and a stack limit of 60 by default.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemDataInDB
{
	public int hashId;

	public ItemType itemType;

	public PayType payType;

	public bool useAbleInBattle;

	public int sell;

	public bool openSelect;

	public string nameKey;

	public string descKey;

	public string icon;

	public bool showInBag = true;

	public bool saleAble = true;

	public bool useAbleInPanel = true;

	public int maxSize = 60;
}
