/*
 * Maps a player level to a colour on a fixed gradient.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ColorUtils
{
    public ColorUtils() { }

    static Color32 levelBasicColor = new Color32(255, 255, 58, 255);

    public static Color GetPlayerLevelColor(int level)
    {
        // Only the green channel changes: level 1 or below gives 255, level 33 gives 127, and
        // level 65 or above gives 0.
        levelBasicColor.g = (byte)(255 - 255 * Mathf.InverseLerp(1, 65, level));
        return levelBasicColor;
    }
}
