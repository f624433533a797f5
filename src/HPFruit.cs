/// <summary>
/// Raises a chosen pokemon's health struggling value through the selection panel. EndSelect refuses
/// with count 0 when the struggling total is at least 510 or health struggling is at least 255.
/// Otherwise it sets count to -1 and applies a PokemonAbility that carries only health through
/// AddStruggling. The message then shows the change AddStruggling actually made.
/// </summary>
public class HPFruit:Item
{
	public int health;

	private static string Tips0
	{
		get
		{
			return Localization.Get("k5141");
		}
	}

	private static string Tips1
	{
		get
		{
			return Localization.Get("k5142");
		}
	}

	private static string Tips2
	{
		get
		{
			return Localization.Get("k5143");
		}
	}

	public override void ApplyUsingInPanel(int useAmount)
	{
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	private string EndSelect(PokemonData pkm, ICount icount)
	{
		string name = pkm.GetDatabase().GetName();
		if (pkm.struggling.Total() >= 510)
		{
			icount.count = 0;
			return string.Format(Tips0, name);
		}
		if (pkm.struggling.health >= 255)
		{
			icount.count = 0;
			return string.Format(Tips1, name);
		}
		icount.count = -1;
		PokemonAbility pokemonAbility = new PokemonAbility();
		pokemonAbility.health = health;
		int num = pkm.struggling.health;
		pkm.struggling.AddStruggling(pokemonAbility);
		num = pkm.struggling.health - num;
		return string.Format(Tips2, name, num);
	}
}
