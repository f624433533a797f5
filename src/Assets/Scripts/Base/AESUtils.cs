/*
 * Encrypt turns UTF-8 text into base64 ciphertext and Decrypt reverses it. Both use the same fixed
 * key and IV, so identical text always encrypts to identical output. Aes.Create defaults to CBC
 * with PKCS7 padding. Decrypt throws on text that isn't base64 or that doesn't decrypt with this
 * key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-CBC with a fixed key (saves must open on any device after a cloud download), base64 text.
/// </summary>
public static class AESUtils
{
    private static readonly byte[] Key = Encoding.ASCII.GetBytes("Elves2.2.2SaveDataKey#0123456789");
    private static readonly byte[] IV = Encoding.ASCII.GetBytes("Elves#SaveDataIV");

    public static string Encrypt(string input)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform enc = aes.CreateEncryptor(Key, IV))
        {
            byte[] data = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
        }
    }

    public static string Decrypt(string input)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform dec = aes.CreateDecryptor(Key, IV))
        {
            byte[] data = Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
        }
    }
}
