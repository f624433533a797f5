using System;

// An award a trainer NPC gives when beaten: award id and amount.
[Serializable]
public class NPCAwardData
{
    public int mID;
    public int number;
}
