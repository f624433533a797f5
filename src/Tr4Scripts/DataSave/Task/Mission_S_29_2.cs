/*
 * While in state 2, keeps the highest floor reported by STFloors parameters and sets state 3 once
 * floor 5 is reached. Lower floors are ignored. In any other state it only logs the mission id.
 */
using UnityEngine;

public class Mission_S_29_2 : Mission {

    [SerializeField]
    private int currentFloor;

    public override void HandleParam(MissionParam mp)
    {
        if (state == 2)
        {
            STFloors param = mp as STFloors;
            if (param != null)
            {
                if (param.currentfloor >= currentFloor)
                {
                    currentFloor = param.currentfloor;
                    if (currentFloor == 5)
                    {
                        SetState(3);
                    }
                }
            }
        }
        else 
        {
            Debug.Log("有任务没有开启 ： " + hashId);
        }
    }
}
