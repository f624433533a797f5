/*
 * A plain pair of an int rank and a float odds, which Unity can serialize.
 */
using System;

[Serializable]
public class RankPairOdds
{
    public int rank;
    public float odds;
}
