using System;
using UnityEngine;

// A door on the map at tile (x, y): its open and close animations, or just its open or closed picture.
public class DoorControl : MonoBehaviour
{
	public int x;

	public int y;

	public tk2dSprite sprite;

	public tk2dSpriteAnimator animator;

	public string openClip;

	public string closeClip;

	public string openSprite;

	public string closeSprite;

	void Start()
	{
		DoorManager.Instance.AddDoor(x, y, this);
	}

	public void Play(bool open, bool b, Action onEnd)
	{
		animator.Play(open ? openClip : closeClip);
		animator.AnimationCompleted = (anim, clip) =>
		{
			if (onEnd != null)
			{
				onEnd();
			}
		};
	}

	public void OpenDoor()
	{
		sprite.SetSprite(openSprite);
	}

	public void CloseDoor()
	{
		sprite.SetSprite(closeSprite);
	}
}
