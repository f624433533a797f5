using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// The born points (Resources "BornPoints", a JSON list); the nearest one on the player's map is where a lost battle ends.
public class BornPointMgr : MonoSingleton<BornPointMgr>
{
	private List<BornPoint> points = new List<BornPoint>();

	public void Init()
	{
		points = JsonConvert.DeserializeObject<List<BornPoint>>(Resources.Load<TextAsset>("BornPoints").text);
	}

	public BornPoint GetNearest()
	{
		MapAreaType map = TransferManager.Instance.currMapArea;
		PlayerControl player = PlayerControl.Instance;
		BornPoint nearest = null;
		int best = int.MaxValue;
		for (int i = 0; i < points.Count; i++)
		{
			BornPoint p = points[i];
			if (p.map != map)
			{
				continue;
			}
			int d = Mathf.Abs(p.x - player.tX) + Mathf.Abs(p.y - player.tY);
			if (d < best)
			{
				best = d;
				nearest = p;
			}
		}
		if (nearest == null && points.Count > 0)
		{
			nearest = points[0];
		}
		return nearest;
	}
}
