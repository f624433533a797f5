/*
 * Reads and writes a whole text file through one shared instance made on first use; a missing file
 * reads as an empty string, and writing replaces any earlier content.
 */
using System.IO;

/// <summary>
/// 文件读写: one text value per file (ProjFileManager's check file).
/// </summary>
public class DataHandle
{
    private static DataHandle _instance;
    public static DataHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DataHandle();
            }
            return _instance;
        }
    }

    public string LoadFile(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    public void CreateFile(string content, string path)
    {
        File.WriteAllText(path, content);
    }
}
