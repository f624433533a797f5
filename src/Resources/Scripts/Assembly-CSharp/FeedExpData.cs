// What one fruit gives a fed Pokemon: exp and the key of its tip.
public class FeedExpData
{
	public int addExp;

	public string fruitKey;
}
