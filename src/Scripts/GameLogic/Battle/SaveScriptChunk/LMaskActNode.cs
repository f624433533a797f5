/*
 * Serializable data record holding one flag, two floats and an integer code.
 */
using System;

[Serializable]
public class LMaskActNode
{
    public bool isActLMask;
    public float lmScale;
    public float lmPow;
    
    public int areaType;
}
