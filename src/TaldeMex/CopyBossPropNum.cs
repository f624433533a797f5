/*
 * Fixed integer indices 0 through 9, one per boss-copy property, so other code can name each slot
 * instead of using a bare number.
 */
using UnityEngine;

public class CopyBossProperties
{
    public const int selfId = 0;
    public const int pkmId = 1;
    public const int pkmHp = 2;
    public const int bossId = 3;
    public const int bossHp = 4;
    public const int awardId = 5;
    public const int awardCount = 6;
    public const int awardGailv = 7;
    public const int awardPkmId = 8;
    public const int ruchangCount = 9;
}
