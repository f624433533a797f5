/*
 * Compose-window item cell whose SetData routes clicks on its sprite to ClickSelf.
 */
using DG.Tweening;
using UnityEngine;
public class ComposeItemMain : MonoBehaviour
{
    [SerializeField]
    private UISprite itemSprite;

    public void SetData(int itemID)
    {
        UIEventListener.Get(itemSprite.gameObject).onClick = ClickSelf;
    }

    public void ClickSelf(GameObject go)
    {

    }

    public void DestroySelf()
    {

    }
}
