/*
 * Converts objects to and from stored text. Serialize writes JSON with Newtonsoft and passes it
 * through EncryptUtils.Encrypt, and Deserialize undoes both steps. The Old pair does the same with
 * EncryptOld and DecryptOld.
 */
using UnityEngine;

using Newtonsoft.Json;

public static class JCUtils
{
    #region 过时函数
    public static string SerializeOld(object obj)
    {
        return EncryptUtils.EncryptOld(JsonConvert.SerializeObject(obj));
    }

    public static T DeserializeOld<T>(string s)
    {
        // Null or empty input returns default(T) without decrypting or parsing.
        if (string.IsNullOrEmpty(s))
        {
            return default(T);
        }
        return JsonConvert.DeserializeObject<T>(EncryptUtils.DecryptOld(s));
    }
    #endregion

    public static string Serialize(object obj)
    {
        return EncryptUtils.Encrypt(JsonConvert.SerializeObject(obj));
    }

    public static T Deserialize<T>(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            // Same empty-input rule as DeserializeOld: no text means default(T), which is null for
            // reference types.
            return default(T);
        }
        return JsonConvert.DeserializeObject<T>(EncryptUtils.Decrypt(s));
    }
}
