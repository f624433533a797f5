using UnityEngine;

// The information bar: shows the name of the area the player walks into.
public class Panel_Information : MonoBehaviour
{
	public static Panel_Information Instance { get; private set; }

	public UILabel labAreaName;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetAreaName(string areaName)
	{
		labAreaName.text = areaName;
	}
}
