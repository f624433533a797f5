/*
 * Routes old-format strings through DESUtils with the older device key, and current ones through
 * AESUtils.
 */
using UnityEngine;

public static class EncryptUtils
{
    public static string EncryptOld(string s)
    {
        return DESUtils.EncryptOld(s);
    }

    public static string DecryptOld(string s)
    {
        return DESUtils.DecryptOld(s);
    }

    public static string Encrypt(string input)
    {
        return AESUtils.Encrypt(input);
    }

    public static string Decrypt(string input)
    {
        return AESUtils.Decrypt(input);
    }
}
