/*
 * Raises a chosen monster's struggling attack from the backpack: ApplyUsingInPanel opens the
 * monster selection panel and EndSelect runs on the pick. EndSelect sets icount.count to 0 and
 * refuses when the struggling total is already 510 or attack is already 255. Otherwise it sets -1,
 * adds this fruit's attack through AddStruggling and reports the gain measured before and after
 * that call.
 */
using LitJson;

public class ATKFruit : Item
{
    public int attack;

    private static string Tips0
    {
        get { return Localization.Get("k5131"); }
    }

    private static string Tips1
    {
        get { return Localization.Get("k5132"); }
    }

    private static string Tips2
    {
        get { return Localization.Get("k5133"); }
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

        if (pkm.struggling.attack >= 255)
        {
            icount.count = 0;
            return string.Format(Tips1, name);
        }

        icount.count = -1;
        PokemonAbility data = new PokemonAbility();
        data.attack = attack;
        int oldValue = pkm.struggling.attack;
        pkm.struggling.AddStruggling(data);
        oldValue = pkm.struggling.attack - oldValue;
        return string.Format(Tips2, name, oldValue);
    }
}
