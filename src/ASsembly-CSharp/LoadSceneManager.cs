using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneManager : MonoBehaviour 
{
	/// <summary>
	/// Load SceneManager的静态instance
	/// </summary>
	private static LoadSceneManager _inst;

	private static System.Action bej;

	void Awake ()
	{
		_inst = this;
	}

	void OnDestroy ()
	{
		_inst = null;
	}

	void Start ()
	{
		Object.DontDestroyOnLoad (gameObject);
		GetComponent<ProjFileManager> ().InintFileNameRecords (() => {
			Instance.LoadSceneByName ("Start");
		});
	}
	
	/// <summary>
	/// 通过一个场景加载另一个场景
	/// </summary>
	/// <param name="tName">目标场景名称</param>
	public void LoadSceneByName (string tName)
	{
		string fName = SceneManager.GetActiveScene().name;
		if (fName == "Play" && tName == "Play") {
			currSChange = 3;
		} else if (fName == "CreateRole" && tName == "Play") {
			currSChange = 2;
		} else if (fName == "Logo" && tName == "Start") {
			currSChange = 0;
		} else if (fName == "Start" && tName == "CreateRole") {
			currSChange = 1;
		} else if (fName == "Start" && tName == "Play") {
			currSChange = 4;
		} else if (fName == "Play" && tName == "LanSys") {
			currSChange = 22;
		} else if (fName == "LanSys" && tName == "Play") {
			currSChange = 33;
		} else {
			currSChange = -1;
		}

		if (currSChange < 0)
			return;

		fromScene = fName;
		toScene = tName;

		GameUIControl.Instance.ShowLoading (true);
		SceneManager.LoadScene ("Loading");
	}

	/// <summary>
	/// Load SceneManager的instance
	/// </summary>
	/// <returns>The instance.</returns>
	public static LoadSceneManager Instance
	{
		get
		{
			return _inst;
		}
	}

	/// <summary>
	/// 原场景
	/// </summary>
	/// <returns>The scene.</returns>
	public string fromScene
	{
		get;
		private set;
	}

	/// <summary>
	/// 目标场景
	/// </summary>
	/// <returns>The scene.</returns>
	public string toScene
	{
		get;
		private set;
	}

	/// <summary>
	/// 当前场景变化值
	/// </summary>
	/// <returns>The end scene.</returns>
	public int currSChange
	{
		get;
		private set;
	}

	/// <summary>
	/// 场景切换是否是目标场景变化
	/// </summary>
	/// <returns><c>true</c>, if in scene change was ined, <c>false</c> otherwise.</returns>
	/// <param name="scene">Scene.</param>
	public bool IsInSceneChange(int scene)
	{
		return currSChange == scene;
	}
}
