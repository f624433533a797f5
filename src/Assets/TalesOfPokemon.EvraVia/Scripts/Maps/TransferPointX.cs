using System;

// A transfer point that leads to another map.
[Serializable]
public class TransferPointX : TransferPoint
{
    /// <summary>
    /// The point this one is linked to, itself a TransferPointX.
    /// </summary>
    public TransferPointX correlationPointX;
}
