/*
 * FunctionUISettings pairs an id with a localization key for a title. UIDialogFunc shows that
 * title underlined with NGUI's [u] markup and, when the title is clicked, passes the stored id to
 * UIDialogMenu. If no UpdatePanel call has set functionId, it is 0.
 */
using UnityEngine;

[System.Serializable]
public class FunctionUISettings
{
    public int hashId;
    public string titleKey;

    public string GetTitle()
    {
        return Localization.Get(titleKey);
    }

    public string GetTitleWithUnderLine()
    {
        return string.Format("[u]{0}[/u]", Localization.Get(titleKey));
    }
}


public class UIDialogFunc : MonoBehaviour {
    public UILabel labTitle;
    public int functionId{
        get;
        private set;
    }

    public void UpdatePanel(FunctionUISettings settings)
    {
        functionId = settings.hashId;
        labTitle.text = settings.GetTitleWithUnderLine();

        var bc = labTitle.GetComponent<BoxCollider>();
        NGUITools.UpdateWidgetCollider(bc, false);
        // Awake turns off automatic collider resizing, so this fixed height of 200 stays after the
        // collider is fitted to the text.
        bc.size = new Vector3(bc.size.x, 200, bc.size.z);
    }

    void Awake()
    {
        labTitle.autoResizeBoxCollider = false;
        UIEventListener.Get(labTitle.gameObject).onClick = ClickTitle;
    }

    void ClickTitle(GameObject go)
    {
        MonoSingleton<UIDialogMenu>.Instance.ClickFunctionItem(functionId);
    }

}
