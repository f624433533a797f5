/*
 * Serializable pairing of an index with a list of PkmRare values.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RareGrade
{
    public int index;
    public List<PkmRare> rareGradeList = new List<PkmRare>();
}
