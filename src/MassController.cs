using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ejected mass blob; it adds only a shared colour material per colour.
/// </summary>
public class MassController : CellController
{
    private static Dictionary<Color32, Material> materialCache = new Dictionary<Color32, Material>();

    //for mass controller inhereted from csell controlelr only to use one method (SetNeutralMassColor)
    public void SetNeutralMassColor(Color32 color)
    {
        Material newMaterial;
        // One material per colour is cached across all instances. Note that the first colour's
        // material is the renderer's own instance, which is what gets recoloured and shared.
        if (materialCache.ContainsKey(color))
            newMaterial = materialCache[color];
        else
        {
            newMaterial = CellSprite.material;
            newMaterial.SetColor("_Color", color);
            materialCache.Add(color, newMaterial);
        }
        CellSprite.material = newMaterial;
    }
}
