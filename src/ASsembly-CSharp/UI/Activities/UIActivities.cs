/*
 * An activities panel built on UIUpdateNotice, with Open handled by the base class.
 */
using UnityEngine;

public class UIActivities : UIUpdateNotice {

    [SerializeField]
    UISprite btnGet500;

	void Start () {
	
	}

    public override void Open(System.Action callback)
    {
        base.Open(callback);
    }
}
