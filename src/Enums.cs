/*
 * Declares enums shared across the game. CoinsShopType starts at 1, so its default value 0 matches
 * no named pack.
 */
using UnityEngine;

[System.Serializable]
public enum Back
{
    Bacterial,
    White,
    Black,
    NewYear,
}

public enum CoinsShopType
{
    SMALL_PACK = 1,
    MEDIUM_PACK = 2,
}

[System.Serializable]
public enum ClusterType
{
    none,
    en,
    ru,
    eu,
}

public enum BattleObjectType
{
    Food,
    Blob,
    Virus,
    Mass,
}

   
    [System.Serializable]
    public enum BoostType
    {
        Mass,
        Union,
        ShowMass,
    }
