/*
 * One stat-gain row on the battle result screen; Show displays the label and the value after a
 * plus sign, so 5 shows as +5.
 */
using UnityEngine;

/// <summary> 结算界面的一条能力提升 </summary>
public class FightWinNode_AttUp : MonoBehaviour
{
    public UILabel attName;
    public UILabel attValue;

    public void Show(string label, int value)
    {
        gameObject.SetActive(true);
        attName.text = label;
        attValue.text = "+" + value;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
