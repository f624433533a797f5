/*
 * One experience bar: a level, with its current and maximum experience.
 */
using UnityEngine;

public class ExpInfo
{
    public int curLv;
    public int curExp;
    public int maxExp;
}
