/*
 * Shows one stat row comparing a value before and after super evolution, with an arrow sprite
 * chosen by their order.
 */
using DG.Tweening;
using UnityEngine;

public class SuperEvolutionProper : MonoBehaviour
{
    [SerializeField]
    private UILabel ProperName;
    [SerializeField]
    private UILabel orginNumLabel;
    [SerializeField]
    private UILabel afterNumLabel;
    [SerializeField]
    private UISprite toIcon;

    public void SetData(int orginValue , int afterValue , string properName)
    {
        orginNumLabel.text = orginValue.ToString();
        afterNumLabel.text = afterValue.ToString();
        // "state2" when the value drops, "state1" otherwise; for example, 80 to 95 and 80 to 80
        // both give "state1".
        toIcon.spriteName = orginValue > afterValue ? "state2" : "state1";
        ProperName.text = properName;
    }
}
