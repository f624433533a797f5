/*
 * One entry in a rewards list that shows a name, a count and an icon; once it is filled in, it
 * destroys itself when its position tween finishes.
 */
using UnityEngine;

public class AwardsItem : MonoBehaviour
{
	public enum IconType
	{
		Gold = 0,
		Diamond = 1,
		Exp = 2
	}
	

    public GameObject uiAwardsItem;
	[SerializeField]
	private GameObject num_Group;
	[SerializeField]
	private UILabel lab_Name;
	[SerializeField]
	private UILabel lab_Num;
	[SerializeField]
	private UITexture icon_tex;
	[SerializeField]
	private UILabel lab_Add;
	
	private char[] chr;
	
	public bool isSet;
	public bool isGetTween;
	public bool isPlay;
	
	public TweenPosition tp;
	
	private void OnDestroy()
	{
		icon_tex.mainTexture = null;
		System.GC.Collect();
	}
	public void SetInformation(int count, Texture icon_tex, string name)
	{
        lab_Name.text = name;
		lab_Num.text = count.ToString();
		this.icon_tex.mainTexture = icon_tex;
		// The group width is recalculated only for Chinese text.
		if(Localization.language == "Chinese")
		{
			SetPosition_End();
		}
		isSet = true;
		tp.SetOnFinished(new EventDelegate(()=>{
			Destroy(base.gameObject);
		}));
	}
	
	/// <summary>
	/// 根据文字的长度动态设置Group长度.
	/// </summary>
	private void SetPosition_End()
	{
		// The width is 30 per name character plus 18 per count digit plus a fixed 192. For
		// example, a 4-character name and a count of 120 give 120 + 54 + 192 = 366.
		int len_name = lab_Name.text.Length;
		int len_num = lab_Num.text.Length;

		float width_name = len_name * 30.0f;
		float width_num = len_num * 18.0f;

		//相加
		int sum = Mathf.CeilToInt(75 + width_name + width_num + 53 + 21 + 43);
		base.gameObject.GetComponent<UITexture>().width = sum;
		base.gameObject.GetComponent<UITexture>().UpdateAnchors();
	}
}
