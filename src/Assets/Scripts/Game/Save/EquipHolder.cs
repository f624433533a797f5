/*
 * Serializable save record holding an index, a store flag and an equip value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EquipHolder
{
    public int index;
    public bool store;
    public int equip;
}
