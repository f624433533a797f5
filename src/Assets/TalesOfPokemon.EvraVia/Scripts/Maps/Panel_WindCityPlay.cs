using System;
using UnityEngine;

// The wind city tower panel (GameUIType.Panel_WindCity): the player picks a floor (GameData.currentFloor_windCity), onClose follows.
public class Panel_WindCityPlay : MonoBehaviour
{
	public void Show(Action onClose)
	{
		throw new NotImplementedException();
	}
}
