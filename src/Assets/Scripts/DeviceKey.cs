/*
 * Serializable pair of a verification flag, false by default, and a deviceID string that starts
 * empty.
 */
using UnityEngine;
using System;

[Serializable]
public class DeviceKey
{
    public bool verification;
    public string deviceID = string.Empty;
    public DeviceKey()
    {

    }
}
