using System.Collections.Generic;

// A legendary Pokemon that can be fed: the fruits it takes, the exp each gives and each one's tip key.
[System.Serializable]
public class PokemonFeedData
{
	public int pkid;

	public List<int> fruitid = new List<int>();

	public List<int> feedexp = new List<int>();

	public List<string> fruitkey = new List<string>();
}
