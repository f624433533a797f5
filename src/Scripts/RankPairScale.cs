/*
 * A plain pair of an int rank and a float scale, which Unity can serialize.
 */
using System;

[Serializable]
public class RankPairScale
{
    public int rank;
    public float scale;
}
