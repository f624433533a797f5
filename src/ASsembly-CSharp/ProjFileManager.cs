/*
 * Keeps versioned asset bundles in persistentDataPath/Data in step with a record map.
 * InintFileNameRecords loads, once, a JSON map from asset name to record string; GetFileRecord
 * reads it, and CheckFile must run after it. CheckFile compares "<name>__<record>" entries against
 * the ".unity3d" files on disk, deletes files that are no longer listed, and downloads the missing
 * ones. Each download is fetched as ".bytes", written to a ".zip" temp file and LZMA-decompressed
 * to ".unity3d". Its name is kept in SendCheck.check while it is in progress and replaced by
 * "null" afterwards, so an interrupted file is deleted on the next check.
 */
using UnityEngine;
using SevenZip.Compression.LZMA;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ProjFileManager : MonoBehaviour
{
	/// <summary>
	/// Receives the count of files done, the total, and whether no versioned bundles existed when
	/// the check began.
	/// </summary>
	public delegate void HandleRate (int curr, int max, bool isFirst);

	/// <summary>
	/// 检查文件夹路径
	/// </summary>
	private string pathCheck;

	/// <summary>
	/// 文件夹路径
	/// </summary>
	public string pdPath
	{
		get;
		private set;
	}
		
	private bool bFirst;

	/// <summary>
	/// 文件名记录器
	/// </summary>
	private Dictionary<string, string> fileNameRecords;

	private static ProjFileManager _inst;
	/// <summary>
	/// ProjFileManager的instance
	/// </summary>
	public static ProjFileManager Instance
	{
		get
		{
			return _inst;
		}
	}

	private bool inited;

	private FixedDataMar _fixedDataMar;

	/// <summary>
	/// 提供固定数据的Mar
	/// </summary>
	public FixedDataMar fixedDataMar {
		get {
			if (_fixedDataMar == null) {
				// Loaded lazily from Resources on first access, then cached.
				_fixedDataMar = Resources.Load<FixedDataMar> ("FixedDataMar");
			}
			return _fixedDataMar;
		}
	}

	void Awake ()
	{
		_inst = this;
		fileNameRecords = new Dictionary<string, string> ();
		pdPath = Application.persistentDataPath + "/Data";
		// Only the top level of persistentDataPath is searched, so bundles inside the Data
		// subfolder are not touched here.
		ClearData (Application.persistentDataPath, "*.unity3d");
		if (!Directory.Exists (pdPath)) {
			Directory.CreateDirectory (pdPath);
		}
		
		pathCheck = pdPath + "/SendCheck.check";
	}

	public void InintFileNameRecords (System.Action callback)
	{
		// A repeated call returns without invoking its callback.
		if (inited) {
			return;
		}

		inited = true;
		StartCoroutine (LoadFileRecordT (callback));
	}

	/// <summary>
	/// 载入文件名字记录器
	/// </summary>
	private IEnumerator LoadFileRecordT (System.Action callback)
	{
		WWW www = new WWW (Paths.loadPath + "FileRecordT.dat");
		yield return www;
		// The deserialized map replaces the empty dictionary created in Awake.
		fileNameRecords = JsonConvert.DeserializeObject<Dictionary<string, string>> (www.text);
		if (callback != null) {
			callback ();
		}		
	}

	void OnDestroy ()
	{
		_inst = null;
	}

	/// <summary>
	/// 获得文件名记录
	/// </summary>
	/// <returns>The file record.</returns>
	/// <param name="objName">Objec name.</param>
	public string GetFileRecord (string objName)
	{
		if (fileNameRecords.ContainsKey (objName)) {
			return fileNameRecords [objName];
		}
		// Names missing from the map give string.Empty instead of throwing.
		return string.Empty;
	}

	/// <summary>
	/// 文件检查
	/// </summary>
	/// <param name="fl">回调方法.</param>
	public void CheckFile (System.Action fl, HandleRate hr)
	{
	    CheckFilentellective(fl, hr);
		
	}

	/// <summary>
	/// 清空数据
	/// </summary>
	/// <param name="path">路径.</param>
	/// <param name="pattern">文件名.</param>
	private void ClearData (string path, string pattern)
	{
		if (Directory.Exists (path)) {
			var rs = Directory.GetFileSystemEntries (path, pattern);
			foreach (string _p in rs) {
				File.Delete(_p);
			}
		}
	}


	/// <summary>
	/// 检查之前保存的玩单文件是否完整
	/// </summary>
	private void CheckFilentellective (System.Action fl, HandleRate hr)
	{
		if (File.Exists (pathCheck)) {
			var _s = DataHandle.Instance.LoadFile (pathCheck);
			// The marker holds the bundle name written before its download; any value other than
			// empty or "null" means that file was not finished.
			if (_s != string.Empty && _s != "null") {
				try {
					var _p = pdPath + "/" + _s + ".unity3d";
					File.Delete (_p);
					UnityEngine.Debug.LogWarning ("删除上次更新未处理完成文件" + _s + ".unity3d");
				} catch (System.Exception e) {
					UnityEngine.Debug.LogWarning (e);
				}
			}
		}
		
		// Leftover ".zip" temp files from an interrupted download are removed.
		ClearData (pdPath, "*.zip");
		
		var pfNames = GetFileNames (pdPath, "*.unity3d", "__");
		//首次加载
		if (pfNames.Count <= 0) {
			bFirst = true;
		}
		//清除不再使用的文件
		List<string> newNames = new List<string> ();	
		foreach (var n in fileNameRecords.Keys) {
			// For example, key "NPC_A" with record "3" becomes "NPC_A__3", matching the base name
			// of the file on disk.
			newNames.Add (n + "__" + fileNameRecords [n]);
		}
		
		foreach (var p in pfNames) {
			// A file whose record no longer matches the map, such as "NPC_A__2" when the map says
			// 3, is deleted.
			if (!newNames.Contains (p))
				File.Delete (pdPath + "/" + p + ".unity3d");
		}
		
		List<string> needLoadNames = new List<string> ();
		foreach (var n in newNames) {
			// Names in the map without a matching file on disk are queued for download.
			if (!pfNames.Contains (n)) {
				needLoadNames.Add (n);
			}
		}
		
		StartCoroutine (MoveDataToPDP (needLoadNames, fl, hr));

	}

	/// <summary>
	/// 获取差距文件名
	/// </summary>
	/// <returns>The bundle names.</returns>
	private List<string> GetFileNames (string path, string pattern)
	{
		var result = Directory.GetFileSystemEntries (path, pattern);
		List<string> names = new List<string> ();
		foreach (var n in result) {
			var s = n.Split (new char[]{'/', '\\', '.'} , System.StringSplitOptions.RemoveEmptyEntries);
			// Splitting on slashes and dots makes the second-to-last piece the base name:
			// ".../Data/NPC_A__3.unity3d" gives "NPC_A__3".
			names.Add (s [s.Length - 2]);
		}
		return names;
	}

	/// <summary>
	/// 获得所有文件名，只筛选带有brush的
	/// </summary>
	/// <param name="path">路径.</param>
	/// <param name="pattern">文件名.</param>
	private List<string> GetFileNames (string path, string pattern, string brush)
	{
		var result = Directory.GetFileSystemEntries (path, pattern);
		List<string> names = new List<string> ();
		foreach (var n in result) {
			var s = n.Split (new char[]{'/', '\\', '.'} , System.StringSplitOptions.RemoveEmptyEntries);
			var _s = s [s.Length - 2];
			if (_s.Contains (brush)) {
				names.Add (_s);
			}
		}
		return names;
	}

	/// <summary>
	/// 获得文件名列表
	/// </summary>
	private List<string> GetFileNames (string str)
	{
		List<string> result = new List<string> ();
		// Splits on '#' and drops empty pieces, so "a##b" gives two names.
		result.AddRange (str.Split (new char[]{'#'} , System.StringSplitOptions.RemoveEmptyEntries));
		return result;
	}

	/// <summary>
	/// 移动文件到DataPath中
	/// </summary>
	/// <returns>The data to PD.</returns>
	private IEnumerator MoveDataToPDP (List<string> fileNames, System.Action fl, HandleRate hr)
	{
		// Yields once first, so the copy starts on the next frame.
		yield return null;
		var len = fileNames.Count;
		for (int i = 0; i < len; i++) {
			var fn = fileNames [i];
			// The marker is set before the download and set back to "null" only after the temp
			// file is deleted.
			DataHandle.Instance.CreateFile (fn, pathCheck);
			var p1 = pdPath + "/" + fn + ".zip";
			var p2 = pdPath + "/" + fn + ".unity3d";
			WWW www = new WWW (Paths.loadPath + fn + ".bytes");
			yield return www;
			using (FileStream fs = new FileStream (p1, FileMode.Create)) {
				fs.Write (www.bytes, 0, www.bytes.Length);
				fs.Close ();
			}
			DecompressFileLZMA (p1, p2);
			File.Delete (p1);
			// Called after each file, for example with 1, 2, then 3 of 3.
			if (hr != null)
				hr (i + 1, len, bFirst);
			DataHandle.Instance.CreateFile ("null", pathCheck);
		}
		yield return null;
		if (fl != null) {
			fl ();
		}
	}


	/// <summary>
	/// 文件压缩
	/// </summary>
	/// <param name="inFile">原始文件路径.</param>
	/// <param name="outFile">目标输出文件路径.</param>
	public static void CompressFileLZMA (string inFile, string outFile)
	{
		try {
			Encoder coder = new Encoder ();
			FileStream input = new FileStream (inFile, FileMode.Open);
			FileStream output = new FileStream (outFile, FileMode.Create);

			// Write the encoder properties
			coder.WriteCoderProperties (output);

			// Write the decompressed file size.
			output.Write (System.BitConverter.GetBytes (input.Length), 0, 8);

			// Encode the file.
			coder.Code (input, output, input.Length, -1, null);
			output.Flush ();
			output.Close ();
			input.Close ();
		} catch (System.Exception e) {
			UnityEngine.Debug.LogError (e);
		}
	}
	
	/// <summary>
	/// 文件解压
	/// </summary>
	/// <param name="inFile">原文件路径.</param>
	/// <param name="outFile">目标输出文件路径.</param>
	public static void DecompressFileLZMA (string inFile, string outFile)
	{
		try {
			Decoder coder = new Decoder ();
			FileStream input = new FileStream (inFile, FileMode.Open);
			FileStream output = new FileStream (outFile, FileMode.Create);
	
			// Read the decoder properties
			byte[] properties = new byte[5];
			input.Read (properties, 0, 5);
	
			// Read in the decompress file size.
			byte[] fileLengthBytes = new byte[8];
			input.Read (fileLengthBytes, 0, 8);
			// BitConverter uses the platform's byte order, which matches how CompressFileLZMA
			// wrote it on the same kind of machine.
			long fileLength = System.BitConverter.ToInt64 (fileLengthBytes, 0);
	
			coder.SetDecoderProperties (properties);
			coder.Code (input, output, input.Length, fileLength, null);
			output.Flush ();
			output.Close ();
			input.Close ();
		} catch (System.Exception e) {
			// Errors are only logged, so MoveDataToPDP goes on to delete the temp file and report
			// progress.
			UnityEngine.Debug.LogError (e);
		}
	}

}
