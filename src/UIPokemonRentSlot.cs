using UnityEngine;

// A Pokemon cell of Panel_PokemonRent's owned and level-100 lists: its order, icon, name and level.
public class UIPokemonRentSlot : MonoBehaviour
{
	public UILabel labOrder;

	public UISprite spIcon;

	public UILabel labName;

	public UILabel labLv;

	public void UpdatePanel(PokemonData pd, int order)
	{
		PokemonDataInDB db = pd.GetDatabase();
		labOrder.text = order.ToString();
		spIcon.spriteName = db.icon;
		labName.text = db.GetName();
		labLv.text = pd.lv.ToString();
	}
}
