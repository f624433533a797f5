/*
 * Shows a reward's icon, name and description in a popup. The popup stays hidden until its texture
 * has loaded and the awards list is down to at most one AwardsItem. Textures load under group
 * 2430, and the whole group is unloaded when the panel is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AwardPanel : MonoBehaviour
{
	public UILabel lab_Item;
	public UILabel lab_huizhang;
	public UITexture icon;
	public UILabel lab_name;
	public UILabel lab_des;
	public UILabel lab_tips;
	public GameObject btn;
	public GameObject root;
	private const int groupId = 2430;

	// Start is called before the first frame update
	void Start()
	{
		root.SetActive(false);
	}

	private void OnDestroy()
	{
		icon.mainTexture = null;
		if (ResourceMgr<Texture, TextureMgr>.Instance != null )
		{
			ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
		}
		System.GC.Collect();
	}

	public void SetInfo(Item item, Action BtnCallBack = null)
	{
		// Emblems show the emblem label and the tips; other items show the item label.
		lab_huizhang.gameObject.SetActive((item as Emblem) != null);
		lab_Item.gameObject.SetActive((item as Emblem) == null);
		lab_tips.gameObject.SetActive(!((item as Emblem) == null));
		// Display waits for this load callback; a null texture leaves the panel hidden.
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(item.database.icon,groupId, (tex) =>
		{
			if(tex != null)
			{
				icon.mainTexture = tex;
				StartCoroutine(ShowThis());
			}
		  
		});
		lab_name.text = item.GetName();
		lab_des.text = item.GetDesc();
		UIEventListener.Get(btn).onClick = (go) =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			if (BtnCallBack!= null)
				BtnCallBack();
		};
	}

	/// <summary>
	/// Checks every 0.5 seconds with no time limit, counting active AwardsItem components under
	/// Panel_GetAwards' root. For example, 3 remaining items keep it waiting, while 1 lets it play
	/// the sound and open.
	/// </summary>
	private IEnumerator ShowThis()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			Component[] c = Panel_GetAwards.Instance.root.GetComponentsInChildren(typeof (AwardsItem));
            if (c.Length<=1)
			{
                ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.GameRewarded);
				root.SetActive(true);
				break;
			}
		}
	}
}
