/*
 * Serializable record holding one mission's id, state, step and panel target.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionData
{
    public int hashId;
    public int state;
    public int step;

    //任务册显示
    public int targetIdInPanel;
}
