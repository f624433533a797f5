/*
 * Loads the tower's floor points from the shared TransferDatas JSON and converts between floor
 * numbers and points.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// The wind city tower's floors, from 1: points[floor - 1] (Resources "TransferDatas": {"usePoints": [...]}).
public class UsePointManager : MonoBehaviour
{
	public static UsePointManager Instance { get; private set; }

	[JsonProperty("usePoints")]
	public List<UsePoint> points = new List<UsePoint>();

	void Awake()
	{
		Instance = this;
		JsonConvert.PopulateObject(Resources.Load<TextAsset>("TransferDatas").text, this);
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public int GetFloor(GameAreaType area)
	{
		// FindIndex gives -1 when no point has the area, so such an area reads as floor 0; with
		// duplicates the first match wins.
		return points.FindIndex(p => p.area == area) + 1;
	}

	public UsePoint GetPoint(int floor)
	{
		// floor must be 1..points.Count, or the List indexer throws ArgumentOutOfRangeException.
		return points[floor - 1];
	}
}
