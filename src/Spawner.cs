/*
 * Pools the objects made at run time: battle cells, viruses, mass and food, and the rows of the
 * chat, friend, clan and server lists. The start class hands it, per type (index (int)Type), an
 * inactive template to clone and the parent for new clones (the list a row belongs to; null keeps
 * world objects at the scene root). Spawn hands back an active object, reused or cloned; Return
 * deactivates it and keeps it for the next Spawn. Pooled objects destroyed meanwhile are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public enum Type
    {
        Cell, Virus, Mass, Food, FriendEntry, Chat, ClanEntry, ServerLine
    }

    static Spawner instance;

    public GameObject[] templates = new GameObject[8];
    public Transform[] parents = new Transform[8];

    private Dictionary<Type, Stack<GameObject>> pools = new Dictionary<Type, Stack<GameObject>>();

    void Awake()
    {
        instance = this;
    }

    public static GameObject Spawn(Type t)
    {
        Stack<GameObject> pool = instance.GetPool(t);
        while (pool.Count > 0)
        {
            GameObject pooled = pool.Pop();
            if (pooled != null)
            {
                pooled.SetActive(true);
                return pooled;
            }
        }
        GameObject go = Instantiate(instance.templates[(int)t]);
        go.transform.SetParent(instance.parents[(int)t], false);
        go.SetActive(true);
        return go;
    }

    public static void Return(Type t, GameObject go)
    {
        if (go == null)
            return;
        go.SetActive(false);
        Stack<GameObject> pool = instance.GetPool(t);
        if (!pool.Contains(go))
        {
            pool.Push(go);
        }
    }

    private Stack<GameObject> GetPool(Type t)
    {
        if (!pools.ContainsKey(t))
        {
            pools.Add(t, new Stack<GameObject>());
        }
        return pools[t];
    }
}
