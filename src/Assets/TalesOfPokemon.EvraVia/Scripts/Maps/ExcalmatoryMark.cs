using System;
using System.Collections;
using UnityEngine;

// The "!" shown over a role's head for a moment (an instance of MapManager.excalmatoryMarkPre).
public class ExcalmatoryMark : MonoBehaviour
{
	public float showTime;

	public void Play(RoleBase target, Action onEnd = null)
	{
		transform.position = target.transform.position;
		gameObject.SetActive(true);
		StartCoroutine(Show(onEnd));
	}

	private IEnumerator Show(Action onEnd)
	{
		yield return new WaitForSeconds(showTime);
		Destroy(gameObject);
		if (onEnd != null)
		{
			onEnd();
		}
	}
}
