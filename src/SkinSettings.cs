/*
 * Describes one selectable skin: its materials, its colour palette and a cache of tinted material
 * copies. Reset picks a random material index and a random colour, taking the colour from
 * defaultColors when no colours are set. GetCopyOfMaterial keeps one instantiated copy per base
 * material and colour and creates it on first request, so repeated calls with the same pair return
 * the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class SkinSettings : MonoBehaviour, IPointerClickHandler
{
    public Text NameText;
    public Image SelectableImage;
    public Image LockImage;
    public Skin skin;

    public Material[] materials;
    public Color nickColor = Color.white;
    [HideInInspector]
    public Color32 currentColor = new Color32(255, 115, 115, 255);
    public Color32[] colors;

    [HideInInspector]
    public float timeToLock;
    [HideInInspector]
    public int currentMaterialId;

    private Dictionary<Material, Dictionary<Color, Material>> _cachedMaterials = new Dictionary<Material, Dictionary<Color, Material>>();

    private static Color32[] defaultColors = new[]
    {
        new Color32(255, 115, 115, 255),
        new Color32(255, 194, 115, 255),
        new Color32(250, 255, 115, 255),
        new Color32(161, 255, 115, 255),
        new Color32(115, 255, 164, 255),
        new Color32(115, 255, 240, 255),
        new Color32(115, 194, 255, 255),
        new Color32(115, 128, 255, 255),
        new Color32(174, 115, 255, 255),
        new Color32(250, 115, 255, 255),
        new Color32(255, 115, 168, 255)
    };

    public void OnPointerClick(PointerEventData eventData)
    {
        Click();
    }

    public void Reset()
    {
        currentMaterialId = UnityEngine.Random.Range(0, materials.Length);
        if (colors == null || colors.Length == 0)
        {
            currentColor = defaultColors[UnityEngine.Random.Range(0, defaultColors.Length)];
        }
        else
        {
            currentColor = colors[UnityEngine.Random.Range(0, colors.Length)];
        }
    }

    public Color32 GetColor()
    {
        return currentColor;
    }

    public void Click()
    {
        SkinsManager.SelectSkin((int)skin);
    }

    public Material GetCopyOfMaterial(int matId, Color c)
    {
        InitCache();
        // An index past the end falls back to the first material. For example, with two materials,
        // matId 5 returns a copy of materials[0].
        if (materials.Length <= matId)
        {
            if (!_cachedMaterials[materials[0]].ContainsKey(c))
            {
                PutInCache(materials[0], c);
            }
            return _cachedMaterials[materials[0]][c];
        }
        var mat = materials[matId];
        if (!_cachedMaterials[mat].ContainsKey(c))
        {
            PutInCache(mat, c);
        }
        return _cachedMaterials[mat][c];
    }

    private void PutInCache(Material mat, Color c)
    {
        InitCache();
        var nMat = Instantiate(mat);
        // Only the copy gets the colour, so the shared base material keeps its own.
        nMat.SetColor("_Color", c);
        _cachedMaterials[mat].Add(c, nMat);
    }

    private bool init;
    private void InitCache()
    {
        if (init)
        {
            return;
        }
        // The cache is filled lazily on first use, with an empty colour map for each base
        // material. The same material listed twice would make Add throw.
        init = true;
        foreach (var mat in materials)
        {
            _cachedMaterials.Add(mat, new Dictionary<Color, Material>());
        }
    }

    void OnEnable()
    {
        // The skin's enum name is appended to build the translation key.
        NameText.text = TranslationManager.GetTranslation("@Skin_" + skin);
    }
}
