using System.Collections;
using UnityEngine;

// The grass shaking under a role walking in tall grass (an instance of MapManager.grassEffectPre).
public class GrassEFControl : MonoBehaviour
{
	public tk2dSpriteAnimator animator;

	public void PlayEF(RoleBase role)
	{
		transform.position = role.transform.position;
		gameObject.SetActive(true);
		animator.Play();
		animator.AnimationCompleted = (anim, clip) =>
		{
			Destroy(gameObject);
		};
	}
}
