using System;
using UnityEngine;

// The wind city tower panel (GameUIType.Panel_WindCity, opened by MapManager.OpenLevel on a floor's pad): a button a
// floor of the tower (UsePointManager), the current one (GameData.currentFloor_windCity) shown; a click picks that floor,
// close keeps the current one; then the panel goes and onClose moves the hero. Reaching the top floor passes the city.
public class Panel_WindCityPlay : MonoBehaviour
{
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private GameObject floorPrefab;
	[SerializeField]
	private UILabel labCurrent;
	[SerializeField]
	private GameObject btnClose;

	private Action onClose;

	void Awake()
	{
		UIEventListener.Get(btnClose).onClick = go => Close();
	}

	public void Show(Action onClose)
	{
		this.onClose = onClose;
		GameData data = DataManager.I.currData;
		labCurrent.text = data.currentFloor_windCity.ToString();
		int count = UsePointManager.Instance.points.Count;
		for (int floor = 1; floor <= count; floor++)
		{
			GameObject btn = NGUITools.AddChild(grid.gameObject, floorPrefab);
			btn.name = floor.ToString();
			btn.GetComponentInChildren<UILabel>().text = floor.ToString();
			int f = floor;
			UIEventListener.Get(btn).onClick = go =>
			{
				data.currentFloor_windCity = f;
				if (f == count)
				{
					data.SetIsPassWindCity(true);
				}
				Close();
			};
		}
		grid.Reposition();
	}

	private void Close()
	{
		ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
		GameUIControl.Instance.DeletePanel(gameObject);
		if (onClose != null)
		{
			onClose();
		}
	}
}
