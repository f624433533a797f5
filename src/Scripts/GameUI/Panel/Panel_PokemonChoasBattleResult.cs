using System;
using UnityEngine;

/// <summary>
/// 宝可梦混战的胜负结果: win or lose, the streak this battle makes, and on a win the reward that
/// PokemonChoasBattleMgr.GetReward holds for that streak, given (MissionManager awards) and shown in
/// PokemonChoasBattleWinReward cells. BattleMgr shows it before the battle's own callback counts the win.
/// </summary>
public class Panel_PokemonChoasBattleResult : MonoBehaviour
{
    public GameObject winRoot;
    public GameObject loseRoot;
    public GameObject btnOK;
    public UILabel labVictory;
    public UIGrid rewardGrid;
    public PokemonChoasBattleWinReward rewardItem;

    public void ShowWinOrLostResult(bool win, Action done)
    {
        winRoot.SetActive(win);
        loseRoot.SetActive(!win);
        if (win)
        {
            int victory = MonoSingleton<PokemonChoasBattleMgr>.Instance.victory + 1;
            labVictory.text = victory.ToString();
            PokemonChoasBattleReward reward = MonoSingleton<PokemonChoasBattleMgr>.Instance.GetReward(victory);
            if (reward != null)
            {
                MonoSingleton<MissionManager>.Instance.ApplyAwards(reward.id, reward.num);
                for (int i = 0; i < reward.id.Count; i++)
                {
                    GameObject cell = NGUITools.AddChild(rewardGrid.gameObject, rewardItem.gameObject);
                    cell.SetActive(true);
                    cell.GetComponent<PokemonChoasBattleWinReward>().SetRewardInfo(reward.id[i], reward.num[i].ToString(), reward.num[i]);
                }
                rewardGrid.Reposition();
            }
        }
        UIEventListener.Get(btnOK).onClick = go =>
        {
            GameUIControl.Instance.DeletePanel(gameObject);
            if (done != null) done();
        };
    }
}
