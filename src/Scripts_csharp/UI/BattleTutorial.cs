using System;
using UnityEngine;

// The scripted first battle (Normal) and first capture (Capture) of the story, guided by UIBattleTutorial/UIBattleTutorial2.
// The opponents are the story battle of the main mission under way (its MissionDataMgr row): Normal fights its trainers
// as a story battle, Capture meets its first Pokemon wild so that it can be caught. onEnd runs whatever the battle's end.
public class BattleTutorial : MonoSingleton<BattleTutorial>
{
    public enum Mode
    {
        Normal,
        Capture
    }

    public void Play(Mode mode, Action onEnd)
    {
        GameUIType ui = mode == Mode.Normal ? GameUIType.pnl_battle_tutorial : GameUIType.pnl_battle_tutorial2;
        GameUIControl.Instance.LoadUINoMaskNP(ui, go => StartBattle(mode, go, onEnd));
    }

    void StartBattle(Mode mode, GameObject guide, Action onEnd)
    {
        Mission mission = Mission.storying;
        if (mission == null || mission.storyBattle == null)
        {
            mission = MonoSingleton<MissionManager>.Instance.GetMissions<Mission>().Find(m => m.mainType == Mission.MainType.Main
                && m.state >= (int)MissionState.UnLocked && m.state < (int)MissionState.Finished && m.storyBattle != null);
        }
        StoryBattle battle = mission.storyBattle;
        Action<bool> end = win =>
        {
            Destroy(guide);
            if (onEnd != null) onEnd();
        };
        if (mode == Mode.Normal)
        {
            battle.StartBattle(end);
        }
        else
        {
            BattleMgr mgr = MonoSingleton<BattleMgr>.Instance;
            mgr.AddPlayer(BattlePlayer.GenerateSelfPlayer());
            mgr.AddPlayer(BattlePlayer.GenerateAIPlayer(battle.rightAI0, false, false));
            mgr.StartBattle(BattleMode.FieldMonster, FightSceneType.Default, result => end(result.leftWinner));
        }
        // the guide shows once the player's first choice is up
        LogicHelper.WaitUntil(() => !Battling() || ChoiceShown(), () => { if (Battling()) Guide(mode); });
    }

    static bool Battling()
    {
        return MonoSingleton<BattleMgr>.Instance.battling;
    }

    // the choice is up once both sides' Pokemon are out (their HP boxes in use) and the select panel shows
    static bool ChoiceShown()
    {
        Panel_Fighting p = Panel_Fighting.Instance;
        return p != null && p.selectPanel.activeInHierarchy && p.skillList != null && p.skillList.Count > 0
            && p.feMsgNodes.FindAll(n => n.isUse).Count >= 2;
    }

    // Normal: the first skill is pointed at until the turn is chosen. Capture: a tap on the guide steps from the skill to
    // the wild Pokemon's HP bar, the capture button and the ball, then the player chooses.
    static void Guide(Mode mode)
    {
        if (mode == Mode.Normal)
        {
            UIBattleTutorial.Instance.ShowTips(true);
            LogicHelper.WaitUntil(() => !ChoiceShown(), () => { if (UIBattleTutorial.Instance != null) UIBattleTutorial.Instance.ShowTips(false); });
            return;
        }
        UIBattleTutorial2 tutorial = UIBattleTutorial2.Instance;
        FightElvesMsg wild = Panel_Fighting.Instance.feMsgNodes.FindLast(n => n.isUse);
        tutorial.SetHPBar(wild != null && wild.hpBar != null ? wild.hpBar.GetComponent<UIWidget>() : null);
        int step = 0;
        tutorial.EnableInput(false);
        tutorial.SetContainerEvent(() =>
        {
            step++;
            if (step < 4)
            {
                tutorial.ShowTips(step);
            }
            else
            {
                tutorial.HideTips();
                tutorial.EnableInput(true);
            }
        });
        tutorial.ShowTips(0);
    }
}
