/*
 * Encrypts strings with DES into uppercase hex and back, keyed from the device's unique
 * identifier. GetKeyOld and GetKey each build an eight-character key and cache it in a static
 * field. The one-argument wrappers pick one of these keys and pass it to the two-argument Encrypt
 * or Decrypt. Those use the key as both key and IV, and they log failures instead of throwing.
 */
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class DESUtils
{
    private static string keyOld;
    private static string key;

    public DESUtils()
    {
    }

    private static string GetKeyOld()
    {
        if (string.IsNullOrEmpty(keyOld))
        {
            string id = SystemInfo.deviceUniqueIdentifier;
            int len = id.Length;
            // Interleaves the identifier's first two and last two characters with four fixed ones,
            // giving the eight ASCII bytes DES needs; an identifier shorter than two characters
            // fails this indexing.
            keyOld = ("" + id[0] + "F" + id[1] + "6" + id[len - 1] + "u" + id[len - 2] + "V");
        }
        return keyOld;
    }

    private static string GetKeyBase()
    {
        string id = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
        int len = id.Length;
        StringBuilder key = new StringBuilder();
        // Takes the first eight characters of the hyphen-free identifier and pads with 'X' when it
        // is shorter, so "AB12" becomes "AB12XXXX".
        for (int i = 0; i < 8; i++)
        {
            if (i >= len)
            {
                key.Append('X');
            }
            else
            {
                key.Append(id[i]);
            }
        }
        return key.ToString();
    }

    public static string GetKey()
    {
        if (string.IsNullOrEmpty(key))
        {
            key = GetKeyBase();
        }
        return key;
    }

    public static string EncryptOld(string input)
    {
        return Encrypt(input, DESUtils.GetKeyOld());
    }

    public static string Encrypt(string input)
    {
        return Encrypt(input, DESUtils.GetKey());
    }

    public static string Encrypt(string input, string key)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // Plaintext bytes use the platform default encoding, the same one Decrypt uses to turn
        // bytes back into text.
        byte[] inputByteArray = System.Text.Encoding.Default.GetBytes(input);
        try
        {
            des.Key = Encoding.ASCII.GetBytes(key);
            des.IV = Encoding.ASCII.GetBytes(key);
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        try
        {
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        StringBuilder ret = new StringBuilder();
        try
        {
            foreach (byte b in ms.ToArray())
            {
                // Each ciphertext byte becomes two uppercase hex digits; with DES's eight-byte
                // blocks, a five-byte input pads to one block and yields sixteen characters.
                ret.AppendFormat("{0:X2}", b);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        return ret.ToString();
    }

    public static string DecryptOld(string input)
    {
        return Decrypt(input, DESUtils.GetKeyOld());
    }

    public static string Decrypt(string input)
    {
        return Decrypt(input, DESUtils.GetKey());
    }

    public static string Decrypt(string input, string key)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        byte[] inputByteArray = new byte[input.Length / 2];
        try
        {
            // Parses two hex digits per byte, so an odd trailing character is ignored; a bad pair
            // stops parsing and leaves the later bytes zero.
            for (int x = 0; x < input.Length / 2; x++)
            {
                inputByteArray[x] = System.Convert.ToByte(input.Substring(x * 2, 2), 16);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        try
        {
            des.Key = Encoding.ASCII.GetBytes(key);
            des.IV = Encoding.ASCII.GetBytes(key);
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.ToString());
        }
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
        try
        {
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.ToString());
        }
        // If decryption failed and was logged, this returns the text of whatever bytes reached the
        // stream.
        return System.Text.Encoding.Default.GetString(ms.ToArray());
    }
}
