/*
 * Declares a static Instance property that only this class can set.
 */
using UnityEngine;

public class PassCopyBoss
{
    public static PassCopyBoss Instance { get; private set; }
}
