/*
 * Cell skins. The numbers are the skin ids of the server and SkinsManager; Default (0) is always
 * unlocked. The names make the translation keys "@Skin_" + name.
 */
[System.Serializable]
public enum Skin
{
    Default = 0,
    Earth,
    Moon,
    Sun,
    Star,
}
