/*
 * Forwards a click to SkinsManager with the back type this component holds.
 */
using UnityEngine;

public class BackSettings : MonoBehaviour
{
    public Back backType;
    public Material material;

    public void Click()
    {
        SkinsManager.SelectBack(backType);
    }
}
