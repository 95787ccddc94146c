/*
 * Moves object hierarchies to another layer for a while and later puts each affected transform
 * back on its saved layer. The overloads for actors and for cell lists all call the Transform
 * version, which walks the hierarchy with an explicit stack instead of recursion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LayerChanger
{
    private Dictionary<Transform, int> layerSave = new Dictionary<Transform, int>();

	public LayerChanger () {
    }

    public void SetLayerRecursively(BacteriaActor actor, int layer) {
        foreach ( CellController cell in actor.Parts) {
            SetLayerRecursively(cell.gameObject.transform, layer);
        }
    }

    public void SetLayerRecursively<T>(List<T> cells, int layer) where T: CellController {
        foreach ( T cell in cells) {
            SetLayerRecursively(cell.gameObject.transform, layer);
        }
    }

    public void SetLayerRecursively(Transform root, int layer) {
        Stack<Transform> pool = new Stack<Transform>();
        pool.Push(root);

        while(pool.Count > 0) {
            Transform next = pool.Pop();            
            // Dictionary.Add throws on a transform that is already saved, so
            // RestoreLayerRecursively must run before the same objects are set again.
            layerSave.Add(next, next.gameObject.layer);            
            next.gameObject.layer = layer;
            
            foreach(Transform child in next) {
                pool.Push(child);
            }
        }
    }

    public void RestoreLayerRecursively() {
        foreach ( KeyValuePair<Transform, int> item in layerSave) {
            item.Key.gameObject.layer = item.Value;
        }
        layerSave.Clear();
    }
}
