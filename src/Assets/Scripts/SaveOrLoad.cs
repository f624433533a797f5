/*
 * Stores one object per file as UTF-8 JSON encrypted with AES. Save2 serializes, encrypts and
 * writes; Load2 reads, decrypts and deserializes, and turns a missing file, any exception or a
 * null result into false. Both build their cipher through Create, so a file reads back only with
 * the same key and iv strings it was written with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Encrypted object files (Save/User/*.unity3d): the object's JSON, AES with a key and an iv made from the strings given.
/// </summary>
public static class SaveOrLoad
{
    public static bool Load2<T>(string path, bool flag, out T value, string key, string iv)
    {
        if (flag)
        {
            throw new NotImplementedException();
        }
        value = default(T);
        if (!File.Exists(path))
        {
            return false;
        }
        try
        {
            byte[] data = File.ReadAllBytes(path);
            using (Aes aes = Create(key, iv))
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                // With the default CBC mode and PKCS7 padding, a wrong key or a damaged file
                // usually throws here and lands in the catch.
                value = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length)));
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            return false;
        }
        // A file holding JSON null deserializes to null and also counts as a failed load.
        return value != null;
    }

    public static void Save2<T>(string path, T value, string key, string iv)
    {
        byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        FileUtils.CreateDirectory(path);
        using (Aes aes = Create(key, iv))
        using (ICryptoTransform enc = aes.CreateEncryptor())
        {
            File.WriteAllBytes(path, enc.TransformFinalBlock(data, 0, data.Length));
        }
    }

    private static Aes Create(string key, string iv)
    {
        Aes aes = Aes.Create();
        using (SHA256 sha = SHA256.Create())
        {
            // SHA-256 gives 32 bytes, an AES-256 key; MD5 below gives the 16 bytes an AES IV
            // needs, so strings of any length work.
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }
        using (MD5 md5 = MD5.Create())
        {
            aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(iv));
        }
        return aes;
    }
}
