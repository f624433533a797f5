using System.Collections.Generic;
using UnityEngine;

// The skill memory panel (GameUIType.pnl_skill): a Pokemon's equipped skills and the ones it has known. Tapping an
// equipped skill puts it back in memory (never the last one), tapping a remembered one equips it (up to four).
public class UISkillSettings : MonoBehaviour
{
	private static PokemonData current;

	[SerializeField]
	private UILabel labName;

	[SerializeField]
	private List<ItemSkillInDB> equiped;

	[SerializeField]
	private List<ItemSkillInDB> learned;

	[SerializeField]
	private GameObject closeBtn;

	public static void SetCurrent(PokemonData pd)
	{
		current = pd;
	}

	void Start()
	{
		UIEventListener.Get(closeBtn).onClick = (go) => GameUIControl.Instance.DeletePanel(gameObject);
	}

	public void UpdatePanel()
	{
		labName.text = current.GetDatabase().GetName();
		Fill(equiped, current.skillEquiped, ClickEquiped);
		Fill(learned, current.skillLearned, ClickLearned);
	}

	void Fill(List<ItemSkillInDB> rows, List<SkillData> skills, UIEventListener.VoidDelegate onClick)
	{
		for (int i = 0; i < rows.Count; i++)
		{
			rows[i].GetSkill = i < skills.Count ? skills[i] : null;
			rows[i].gameObject.SetActive(rows[i].GetSkill != null);
			rows[i].SetSkill();
			UIEventListener.Get(rows[i].item_Panel).onClick = onClick;
		}
	}

	void ClickEquiped(GameObject go)
	{
		current.MoveSkillToLearned(go.GetComponent<ItemSkillInDB>().GetSkill);
		UpdatePanel();
	}

	void ClickLearned(GameObject go)
	{
		current.MoveSkillToEquiped(go.GetComponent<ItemSkillInDB>().GetSkill);
		UpdatePanel();
	}
}
