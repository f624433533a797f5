/*
 * Floats a text over a Pokemon: each call clones the hidden template label, places and colours it,
 * tweens it 80 units up over one second and destroys it after that second.
 */
using UnityEngine;

/// <summary> 精灵头上飘起的文字 (伤害, 会心, 克制, 无效, 未命中, 抵抗) </summary>
public class RiseTextMar : MonoBehaviour
{
    /// <summary> index 1 会心, 2 克制, 3 无效, 4 未命中, 5 抵抗 </summary>
    static readonly string[] riseKeys = { "", "rise_critical", "rise_restraint", "rise_invalid", "rise_miss", "rise_weak" };
    static readonly Color[] colors = { Color.white, Color.yellow, Color.red, Color.gray, Color.gray, Color.cyan };

    public UILabel riseLabel;

    public void PlayRiseText(Vector3 pos, string msg, int colorIndex)
    {
        UILabel lab = Instantiate(riseLabel, riseLabel.transform.parent);
        lab.gameObject.SetActive(true);
        lab.transform.position = pos;
        lab.text = msg;
        lab.color = colors[colorIndex];
        TweenPosition.Begin(lab.gameObject, 1f, lab.transform.localPosition + new Vector3(0, 80, 0));
        Destroy(lab.gameObject, 1f);
    }

    public void PlayRiseText(Vector3 pos, int index)
    {
        // The index picks both the localized word and its colour, so it is valid from 0 to 5,
        // since both arrays have six entries; 2 gives the restraint key in red.
        PlayRiseText(pos, Localization.Get(riseKeys[index]), index);
    }
}
