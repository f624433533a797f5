using System;
using UnityEngine;

// The celestial monster challenge panel for one element.
public class Panel_CelestialMonstersChallange : MonoBehaviour
{
	public static Panel_CelestialMonstersChallange Instance { get; private set; }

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

	public void InitChallangePanel(string element)
	{
		throw new NotImplementedException();
	}
}
