/*
 * Raises a chosen monster's struggling defence from the backpack: ApplyUsingInPanel opens the
 * monster selection panel and EndSelect runs on the pick. EndSelect sets icount.count to 0 and
 * refuses when the struggling total is already 510 or defence is already 255. Otherwise it sets
 * -1, adds this fruit's defence through AddStruggling and reports the gain measured before and
 * after that call.
 */
using LitJson;

public class DEFFruit : Item
{
    public int defence;

    private static string Tips0
    {
        get { return Localization.Get("k5134"); }
    }

    private static string Tips1
    {
        get { return Localization.Get("k5135"); }
    }

    private static string Tips2
    {
        get { return Localization.Get("k5136"); }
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

        if (pkm.struggling.defence >= 255)
        {
            icount.count = 0;
            return string.Format(Tips1, name);
        }

        icount.count = -1;
        PokemonAbility data = new PokemonAbility();
        data.defence = defence;
        int oldValue = pkm.struggling.defence;
        pkm.struggling.AddStruggling(data);
        oldValue = pkm.struggling.defence - oldValue;
        return string.Format(Tips2, name, oldValue);
    }
}
