/*
 * A stat-boosting stone whose tType picks which PokemonAbility fields grow and by how much.
 * ApplyModifyAbility adds the boost in place. Used from the backpack, the stone opens the monster
 * selection panel; on selection, EndSelect hands the stone to the panel's UseMachine and returns
 * its message.
 */
using UnityEngine;
using LitJson;

public class EffectStone : Item
{
    public enum TType
    {
        HP20,
        HP50,
        ATK20,
        ATK50,
        DEF20,
        DEF50,
        SATK20,
        SATK50,
        SDEF20,
        SDEF50,
        SPE20,
        SPE50,
        ALL15,
        ALL30,
    }
    public TType tType;

    /// <summary>
    /// Mutates pa directly and adds to its current values, so applying twice doubles the boost; for
    /// example, ATK50 on attack 100 gives 150. A tType value outside the enum leaves pa unchanged.
    /// </summary>
    public void ApplyModifyAbility(PokemonAbility pa)
    {
        switch (tType)
        {
            case TType.HP20:
                pa.health += 20;
                break;
            case TType.HP50:
                pa.health += 50;
                break;
            case TType.ATK20:
                pa.attack += 20;
                break;
            case TType.ATK50:
                pa.attack += 50;
                break;
            case TType.DEF20:
                pa.defence += 20;
                break;
            case TType.DEF50:
                pa.defence += 50;
                break;
            case TType.SATK20:
                pa.specificAttack += 20;
                break;
            case TType.SATK50:
                pa.specificAttack += 50;
                break;
            case TType.SDEF20:
                pa.specificDefence += 20;
                break;
            case TType.SDEF50:
                pa.specificDefence += 50;
                break;
            case TType.SPE20:
                pa.speed += 20;
                break;
            case TType.SPE50:
                pa.speed += 50;
                break;
            // The ALL cases add the same amount to all six fields; ALL15 adds 90 in total.
            case TType.ALL15:
                pa.health += 15;
                pa.attack += 15;
                pa.defence += 15;
                pa.specificAttack += 15;
                pa.specificDefence += 15;
                pa.speed += 15;
                break;
            case TType.ALL30:
                pa.health += 30;
                pa.attack += 30;
                pa.defence += 30;
                pa.specificAttack += 30;
                pa.specificDefence += 30;
                pa.speed += 30;
                break;
        }
    }

    public override void ApplyUsingInPanel(int useAmount)
    {
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    /// <summary>
    /// pokeData is not read here and the chosen monster is not passed on; the isRemove result is
    /// discarded.
    /// </summary>
    string EndSelect(PokemonData pokeData, ICount icount)
    {
        icount.count = 0;
        bool isRemove = false;
        string _result = Panel_Backpack_SelectPanel.Instance.UseMachine(this, ref isRemove);
        return _result;
    }
}
