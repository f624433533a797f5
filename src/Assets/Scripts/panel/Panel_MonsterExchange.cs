using System;
using UnityEngine;

// The monster exchange an NPC offers (FunctionUIs.MonsterExchange).
public class Panel_MonsterExchange : MonoBehaviour
{
    public void Show()
    {
        throw new NotImplementedException();
    }
}
