/// <summary>
/// Opens the pokemon selection panel. On selection it sets the count to zero and hands this item to
/// the panel's UseMachine, which builds the result message.
/// </summary>
public class GoldMachine:Item
{
	public float goldScale = 2f;

	public override void ApplyUsingInPanel(int useAmount)
	{
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	private string EndSelect(PokemonData pokeData, ICount icount)
	{
		icount.count = 0;
		bool flag = false;
		string result = Panel_Backpack_SelectPanel.Instance.UseMachine(this, ref flag);
		return result;
	}
}
