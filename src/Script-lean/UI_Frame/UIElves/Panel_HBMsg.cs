/*
 * Shows one entry of the list handed to Init at the current index: text fields, attribute icon,
 * and a picture loaded into this panel's texture group. Left and right move the index by one, but
 * only within the list, and each move redraws the entry. Show unloads the group before each load,
 * so the panel holds one picture at a time. Back opens Panel_Handbook again at the same attribute
 * and at the page derived from the index, then frees the textures and deletes this panel. The
 * buttons do nothing until Init has wired them.
 */
using System.Collections.Generic;
using UnityEngine;

// A Pokedex entry opened from Panel_Handbook: picture, name, number, size, description; left/right page through the tab.
public class Panel_HBMsg : MonoBehaviour
{
	/// <summary>
	/// The texture group owned by this panel; it is unloaded on every Show and again on Back.
	/// </summary>
	private const int groupId = 7475;

	public UITexture texImage;

	public UISprite spAttribute;

	public UILabel labName;

	public UILabel labId;

	public UILabel labHeight;

	public UILabel labWeight;

	public UILabel labDesc;

	public GameObject btnLeft;

	public GameObject btnRight;

	public GameObject btnBack;

	private List<PokemonDataInDB> list;

	private int index;

	private int attribute;

	public void Init(List<PokemonDataInDB> list, int index, int attribute)
	{
		this.list = list;
		this.index = index;
		this.attribute = attribute;
		UIEventListener.Get(btnLeft).onClick = (go) => Turn(-1);
		UIEventListener.Get(btnRight).onClick = (go) => Turn(1);
		UIEventListener.Get(btnBack).onClick = ClickBack;
		Show();
	}

	private void Turn(int step)
	{
		int next = index + step;
		// At either end of the list a press does nothing, not even the click sound.
		if (next < 0 || next >= list.Count)
		{
			return;
		}
		ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
		index = next;
		Show();
	}

	private void Show()
	{
		PokemonDataInDB db = list[index];
		labName.text = db.GetName();
		labId.text = db.handBookId;
		labHeight.text = db.height;
		labWeight.text = db.weight;
		labDesc.text = db.GetDesc();
		spAttribute.spriteName = BattleAttributeUtil.GetIconName(db.battleAttribute);
		// Unloading before the load drops the previous entry's picture.
		ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(db.image, groupId, (Texture tex) =>
		{
			texImage.mainTexture = tex;
		});
	}

	private void ClickBack(GameObject go)
	{
		ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
		GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_Handbook, (gu) =>
		{
			// The second argument is index / 12 in integer division, so index 25 gives 2.
			gu.GetComponent<Panel_Handbook>().Init(attribute, index / 12);
			ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(groupId);
			// The panel deletes itself only inside the callback, once the handbook is loaded.
			GameUIControl.Instance.DeletePanel(gameObject);
		});
	}
}
