// Replacement for the effects pack's spawn pool, not the pack itself: clones of a prefab are kept and an
// inactive one is handed out again before a new one is made.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem
{
    static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
    {
        if (!pools.TryGetValue(sourceObj, out var pool)) pools[sourceObj] = pool = new List<GameObject>();
        pool.RemoveAll(go => !go);
        GameObject next = pool.Find(go => !go.activeSelf);
        if (next == null)
        {
            next = Object.Instantiate(sourceObj);
            next.SetActive(false);
            pool.Add(next);
        }
        if (activateObject) next.SetActive(true);
        return next;
    }
}
