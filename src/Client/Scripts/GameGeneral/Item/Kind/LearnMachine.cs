/// <summary>
/// Picking a Pokemon zeroes the count and returns the message of
/// Panel_Backpack_SelectPanel.UseMachine, which performs the use.
/// </summary>
public class LearnMachine : Item
{
	public float expRateGet;

	public override void ApplyUsingInPanel(int useAmount)
	{
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	private string EndSelect(PokemonData pokeData, ICount icount)
	{
		icount.count = 0;
		bool isUse = false;
		return Panel_Backpack_SelectPanel.Instance.UseMachine(this, ref isUse);
	}
}
