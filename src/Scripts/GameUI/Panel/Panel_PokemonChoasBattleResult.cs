using System;
using UnityEngine;

/// <summary>
/// 宝可梦混战的胜负结果
/// </summary>
public class Panel_PokemonChoasBattleResult : MonoBehaviour
{
    public GameObject winRoot;
    public GameObject loseRoot;
    public GameObject btnOK;

    public void ShowWinOrLostResult(bool win, Action done)
    {
        winRoot.SetActive(win);
        loseRoot.SetActive(!win);
        UIEventListener.Get(btnOK).onClick = go =>
        {
            GameUIControl.Instance.DeletePanel(gameObject);
            if (done != null) done();
        };
    }
}
