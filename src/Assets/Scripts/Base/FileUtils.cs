/*
 * Wraps file reads and writes in UTF-8 and creates the parent directory first. A read failure
 * becomes a logged warning with an empty result, and a write failure a logged warning with false.
 */
using System;
using System.IO;
using UnityEngine;


public static class FileUtils
{
    public static string ReadAllText(string url)
    {
        // Even a read creates the missing parent folder, so a missing file yields an empty string
        // rather than an error.
        CreateDirectory(url);
        string result = string.Empty;
        if (File.Exists(url))
        {
            try
            {
                result = System.IO.File.ReadAllText(url, System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                result = string.Empty;
                Debug.LogWarning(ex.Message);
            }
        }
        return result;
    }

    public static bool WriteAllText(string url, string s)
    {
        CreateDirectory(url);
        // Deleting first means that a write which then fails leaves no file rather than the old
        // contents.
        DeleteFile(url);
        try
        {
            File.WriteAllText(url, s, System.Text.Encoding.UTF8);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            return false;
        }
        return true;
    }

    public static void CreateDirectory(string url)
    {
        string dir = Path.GetDirectoryName(url);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }

    public static string[] GetFiles(string dir, string extend)
    {
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        return Directory.GetFiles(dir, extend);
    }

    public static void DeleteFile(string url)
    {
        if (File.Exists(url))
        {
            File.Delete(url);
        }
    }
}
