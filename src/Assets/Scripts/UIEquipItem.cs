using UnityEngine;

// One row of Panel_Equip's held-item list: icon, name, description, the Pokemon holding it and the equip/unload buttons.
public class UIEquipItem : MonoBehaviour
{
	public UITexture icon;

	public GameObject equip;

	public GameObject unload;

	public UILabel equipname;

	public UILabel equipdescript;

	public UILabel equippokemonname;

	// index of the holder in its group
	public int pokemonindex;

	// 0 bag, 1 store, -1 none
	public int groupType;

	// the icons were loaded into Panel_Equip.ItemIconGroup
	public void UpdatePanel(int itemId)
	{
		Item item = MonoSingleton<ItemMgr>.Instance.GetItem(itemId);
		if (item == null)
		{
			return;
		}
		icon.mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get(item.database.icon, Panel_Equip.ItemIconGroup);
	}

	public void Release()
	{
		icon.mainTexture = null;
	}
}
