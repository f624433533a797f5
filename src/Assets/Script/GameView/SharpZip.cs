using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Password-protected zips of the cloud backup (SharpZipLib).
/// </summary>
public static class SharpZip
{
    /// <summary>Zips srcDir's files (with its sub-folders when recurse) into outDir/zipName.zip.</summary>
    public static bool ZipDirectory(string srcDir, string outDir, string zipName, bool recurse, string password)
    {
        try
        {
            var zip = new ICSharpCode.SharpZipLib.Zip.FastZip();
            zip.Password = password;
            zip.CreateZip(Path.Combine(outDir, zipName + ".zip"), srcDir, recurse, null);
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            return false;
        }
    }

    /// <summary>Unzips zipFile into outDir, replacing files already there when overwrite.</summary>
    public static bool UnZip(string zipFile, string outDir, string password, bool overwrite)
    {
        try
        {
            var zip = new ICSharpCode.SharpZipLib.Zip.FastZip();
            zip.Password = password;
            zip.ExtractZip(zipFile, outDir, overwrite ? ICSharpCode.SharpZipLib.Zip.FastZip.Overwrite.Always : ICSharpCode.SharpZipLib.Zip.FastZip.Overwrite.Never, null, null, null, true);
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            return false;
        }
    }
}
