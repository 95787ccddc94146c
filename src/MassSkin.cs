/*
 * Smiles shown on shot mass. The numbers are the smile ids of the server; Default (0) is the one
 * always available, the others are bought and used up.
 */
[System.Serializable]
public enum MassSkin
{
    Default = 0,
    Smile,
    Laugh,
    Wink,
    Angry,
}
