/*
 * Tracks a goal of owning count monsters whose hashId is monsterId. Progress goes to mission
 * hashId + 1 as GetPokemonNum parameters. State 1 plays the pickup dialog, then sends the number
 * already owned. State 2 recounts: it sends only the increase since the last report, or the full
 * count marked finished once the goal is met. Control is locked on entry; Step03 releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_S_24_1 : Mission {

    public int monsterId;
    public int count;
    private NPCBase Heidi;
    /// <summary>
    /// Last count reported to the next mission. State 2 reports only the difference from this
    /// value.
    /// </summary>
    private int already_count;

    /// <summary>
    /// HandleParam compares owned monsters against these two values, so they must be set first.
    /// </summary>
    public void Init(int pkmId, int amount)
    {
        monsterId = pkmId;
        count = amount;
    }

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        Heidi = RoleManager.Instance.GetNPCByNameKey("k10055");

        if (state == 1)
        {
            UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
        }

        else if (state == 2)
        {
            Step02();
        }
        else
        {
            // Any state other than 1 or 2 logs the mission id and only releases control.
            Debug.Log("错误代码，missionID：" + hashId);
            Step03();
        }

    }

    private void Step01()
    {
        SetState(2);
        UIDialogMenu.Instance.PlayTaskTips(true);
        already_count = GetPokeMonCount();
        if (already_count >= count)
        {
            // If the goal is already met at pickup, Heidi gets a continue sign. The report below
            // is still sent as unfinished.
            Heidi.AddTaskSign(TaskSignType.ContinueS);
        }
        MissionManager.Instance.SendParam(new GetPokemonNum() { hashId = hashId + 1, count = already_count, isfinished = false});
        Step03();
    }

    private void Step02()
    {
        List<PokemonData> list = DataManager.I.currData.GetPokemons();

        if (list == null)
        {
            Debug.Log("没有拿到精灵队列");
            return;
        }

        int newCount = 0;    

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].hashId == monsterId)
            {
                newCount++;
            }
        }

        // Goal not met yet. Example: count 3, already_count 1, newCount 2 sends 1 and stores 2. A
        // later recount of 2 sends nothing.
        if (count > newCount)
        {
            UIDialogMenu.Instance.Open(undoneDialogId, Step03);
            if (already_count < newCount)
            {
                MissionManager.Instance.SendParam(new GetPokemonNum() { hashId = hashId + 1, count = newCount - already_count, isfinished = false});
                already_count = newCount;
            }
        }
        else
        {
            // Goal met: the whole count is sent with isfinished true.
            MissionManager.Instance.SendParam(new GetPokemonNum() { hashId = hashId + 1, count = newCount, isfinished = true});
        }
    }

    private void Step03()
    {
        GameUIControl.Instance.AllowControl();
    }

    /// <summary>
    /// Counts owned monsters whose hashId equals monsterId. State 1 uses this count as the first
    /// progress report.
    /// </summary>
    private int GetPokeMonCount()
    {
        List<PokemonData> list = DataManager.I.currData.GetPokemons();

        int newCount = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].hashId == monsterId)
            {
                newCount++;
            }
        }

        return newCount;
    }
}
