using UnityEngine;

// The activity mall panel: UIActMallItem shows a won Pokemon's card under itemRoot.
public class Panel_ActMall : MonoBehaviour
{
	public static Panel_ActMall Instance { get; private set; }

	public Transform itemRoot;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}
}
