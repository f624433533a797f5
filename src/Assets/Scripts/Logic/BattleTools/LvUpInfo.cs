/*
 * Stores a pokemon's data before and after leveling, plus an expUped amount.
 */
using UnityEngine;

public class LvUpInfo
{
    public PokemonData oldPkm;
    public PokemonData newPkm;
    public int expUped;
}
