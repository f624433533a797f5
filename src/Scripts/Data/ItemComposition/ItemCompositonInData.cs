using System;

// One blending recipe: the result, its odds, how it is unlocked, up to three materials and the bonus roll.
[Serializable]
public class ItemCompositonInData
{
	public int SuccessItemID;

	public float Successrate;

	public int amount;

	// 1 gold, 2 diamonds, 4 open from the start
	public int OpenConditionsType;

	// the unlock price
	public string OpenConditionsMaterials;

	public int ItemID1;

	public int ItemId2;

	public int ItemId3;

	public int ItemCount1;

	public int ItemCount2;

	public int ItemCount3;

	public int addedItem;

	public float addedProbability;
}
