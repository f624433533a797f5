/*
 * Maps a battle attribute code to the name of its icon and to its localized display name, using
 * two parallel switches over the same twelve BattleAttribute constants. Any code outside those
 * constants makes either method return string.Empty, so callers get an empty string rather than an
 * exception and must handle that. Adding an attribute means adding a case to both switches, or its
 * icon and name will fall out of step.
 */
using UnityEngine;

/// <summary>
/// 属性图标与名称
/// </summary>
public static class BattleAttributeUtil
{
    public static string GetIconName(int battleAttribute)
    {
        // The switch is on an int and case labels must be compile-time constants, so each
        // BattleAttribute member used here is a constant int value.
        switch (battleAttribute)
        {
            case BattleAttribute.GENERAL:
                return "icon_putong";
            case BattleAttribute.NONE:
                return "icon_quanbu";
            case BattleAttribute.GRASS:
                return "icon_mu";
            case BattleAttribute.WATER:
                return "icon_shui";
            case BattleAttribute.WIND:
                return "icon_feng";
            case BattleAttribute.FIRE:
                return "icon_huo";
            case BattleAttribute.EARTH:
                return "icon_tu";
            case BattleAttribute.THUNDER:
                return "icon_lei";
            case BattleAttribute.MACROMOLECULE:
                return "icon_jixie";
            case BattleAttribute.GERDOU:
                return "icon_gedou";
            case BattleAttribute.LIGHT:
                return "icon_guang";
            case BattleAttribute.DARK:
                return "icon_an";
        }
        return string.Empty;
    }

    public static string GetbattleAttributeName(int battleAttribute)
    {
        switch (battleAttribute)
        {
            // Each attribute has one fixed key for Localization.Get, so the returned text depends
            // on whichever language table is loaded.
            case BattleAttribute.GENERAL:
                return Localization.Get("k62001");
            case BattleAttribute.NONE:
                return Localization.Get("k8013");
            case BattleAttribute.GRASS:
                return Localization.Get("k8014");
            case BattleAttribute.WATER:
                return Localization.Get("k8015");
            case BattleAttribute.WIND:
                return Localization.Get("k8016");
            case BattleAttribute.FIRE:
                return Localization.Get("k8017");
            case BattleAttribute.EARTH:
                return Localization.Get("k8018");
            case BattleAttribute.THUNDER:
                return Localization.Get("k8019");
            case BattleAttribute.MACROMOLECULE:
                return Localization.Get("k8020");
            case BattleAttribute.GERDOU:
                return Localization.Get("k8021");
            case BattleAttribute.LIGHT:
                return Localization.Get("k8022");
            case BattleAttribute.DARK:
                return Localization.Get("k8023");
        }
        return string.Empty;
    }
}
