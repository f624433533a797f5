// A feeding fruit and its price.
[System.Serializable]
public class FruitData
{
	public int fid;

	public int cost;
}
