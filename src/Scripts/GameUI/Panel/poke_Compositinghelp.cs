/*
 * Drives the compositing help popup: Start finds the exit button, wires it to hide the popup and
 * fills three labels with bulleted help text built from localized strings.
 */
using UnityEngine;

public class poke_Compositinghelp : MonoBehaviour
{
    private GameObject exitBtn;
    // Use this for initialization
    void Start()
    {
        exitBtn = transform.Find("root/box/exitBtn").gameObject;
        UIEventListener.Get(exitBtn).onClick = exitHelp;
        helpText();
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 退出面板
    /// </summary>
    /// <param name="go">退出面板</param>
    public void exitHelp(GameObject go)
    {
        // The popup is hidden rather than destroyed, so Panel_pokemonCompositing.helpBtn can show
        // it again with SetActive(true).
        this.gameObject.SetActive(false);
    }
    public void helpText()
    {
        string BasicParameter = Localization.Get("k151003");
        string ProbabilityParameters = Localization.Get("k151004");
        string MouseHover = Localization.Get("k151005");

        string BasicParameterEx = Localization.Get("k151007");
        string ExMessage1 = Localization.Get("k151008");
        string ExMessage2 = Localization.Get("k151009");
        string ExMessage3 = Localization.Get("k151010");

        string ProbabilityExMessage = Localization.Get("k151011");
        string ProbabilityExMessage1 = Localization.Get("k151012");
        string ProbabilityExMessage2 = Localization.Get("k151013");
        string ProbabilityExMessage3 = Localization.Get("k151014");

        // The first block puts a "·" before each line; the other two have a heading line followed
        // by items indented with "  ·".
        string BasicParameterText = "·" +  BasicParameter + "\n" +  "·" + ProbabilityParameters + "\n" +"·" + MouseHover;
        string BasicParameterSigiText = BasicParameterEx + "\n" +   "  ·" + ExMessage1 +"\n" + "  ·"+ ExMessage2 +"\n" + "  ·" + ExMessage3;
        string ProbabilityText = ProbabilityExMessage + "\n" + "  ·" + ProbabilityExMessage1 + "\n" + "  ·" + ProbabilityExMessage2 + "\n" + "  ·" + ProbabilityExMessage3;

        // All three label paths must exist under the popup, or Find returns null and the text
        // assignment throws.
        transform.Find("root/box/tipsObj/A/table/tips2").GetComponent<UILabel>().text = BasicParameterText;
        transform.Find("root/box/tipsObj/A/table/tips3").GetComponent<UILabel>().text = BasicParameterSigiText;
        transform.Find("root/box/tipsObj/A/table/tips4").GetComponent<UILabel>().text = ProbabilityText;
    }
}
