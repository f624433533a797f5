/*
 * From the backpack, opens the monster selection panel and, on selection, passes this item to the
 * panel's UseMachine and returns its message. expScale, default 2, is not read here.
 */
using LitJson;

public class ExpMachine : Item
{
    public float expScale = 2;
    public override void ApplyUsingInPanel(int useAmount)
    {
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    string EndSelect(PokemonData pokeData, ICount icount)
    {
        icount.count = 0;
        bool isRemove = false;

        string _result = Panel_Backpack_SelectPanel.Instance.UseMachine(this, ref isRemove);

        return _result;
    }
}
