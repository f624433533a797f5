/*
 * Callbacks fill in a count and a gift-page flag for the selection panel to read.
 */
using UnityEngine;

public class ICount
{
    public int count;
    public bool isGiftPage=false;
}
