using UnityEngine;

// A badge or celestial-monster cell of Panel_PokemonRent: picture, caption, greyed while not earned.
public class UIPokemonRentItem : MonoBehaviour
{
	public UITexture texIcon;

	public UILabel labName;

	public void SetBadge(string icon, string label, bool lit, int textureGroup)
	{
		labName.text = label;
		texIcon.color = lit ? Color.white : Color.black;
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(icon, textureGroup, (Texture tex) =>
		{
			texIcon.mainTexture = tex;
		});
	}
}
