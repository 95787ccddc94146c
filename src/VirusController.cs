/*
 * Starts a virus at zero visible size so HandleRadius grows it to its mass radius.
 */
using UnityEngine;

public class VirusController : DeformableController
{
    public override void Init(int objId, int mass)
    {
        base.Init(objId, mass);
        _radiusCurrent = 0;
        CellSprite.transform.localScale = Vector3.zero;
        _radiusLerp = true;
    }
}
