// Stand-in for TrashMan, a third-party object pool (not Unity's engine): a small working pool.
// spawn reuses a despawned copy of the prefab or instantiates one; despawn deactivates and keeps it.
// The pool lives on a hidden MonoBehaviour made on demand, so EngineHost.Reset starts it afresh.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TrashMan
{
    sealed class Recycler : MonoBehaviour
    {
        internal readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
        internal readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
        internal readonly HashSet<GameObject> despawned = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        internal IEnumerator DespawnLater(GameObject go, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (go != null) despawn(go);
        }
    }

    static Recycler _recycler;

    static Recycler Pool
    {
        get
        {
            if (_recycler == null) _recycler = new GameObject("TrashMan").AddComponent<Recycler>();
            return _recycler;
        }
    }

    /// <summary>A pooled copy of the prefab if one was despawned, else a new copy; placed, activated and returned.</summary>
    public static GameObject spawn(GameObject go, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
    {
        if (go == null)
        {
            Debug.LogError("TrashMan.spawn: no prefab");
            return null;
        }
        var pool = Pool;
        if (!pool.pools.TryGetValue(go, out var stack)) pool.pools[go] = stack = new Stack<GameObject>();
        GameObject obj = null;
        while (stack.Count > 0 && obj == null)
        {
            obj = stack.Pop();
            if (obj == null) pool.prefabOf.Remove(obj);
        }
        if (obj != null)
        {
            pool.despawned.Remove(obj);
            obj.transform.SetParent(null, false);
            obj.transform.position = position;
            obj.transform.rotation = rotation;
        }
        else
        {
            obj = Object.Instantiate(go, position, rotation);
            pool.prefabOf[obj] = go;
        }
        obj.SetActive(true);
        return obj;
    }

    /// <summary>Deactivates a spawned object and keeps it for reuse; an object TrashMan did not spawn is destroyed.</summary>
    public static void despawn(GameObject go)
    {
        if (go == null) return;
        var pool = Pool;
        if (!pool.prefabOf.TryGetValue(go, out var prefab))
        {
            Object.Destroy(go);
            return;
        }
        if (!pool.despawned.Add(go)) return;
        go.SetActive(false);
        go.transform.SetParent(pool.transform, false);
        if (!pool.pools.TryGetValue(prefab, out var stack)) pool.pools[prefab] = stack = new Stack<GameObject>();
        stack.Push(go);
    }

    /// <summary>Despawns the object after that many seconds of game time.</summary>
    public static void despawnAfterDelay(GameObject go, float delay)
    {
        if (go == null) return;
        var pool = Pool;
        pool.StartCoroutine(pool.DespawnLater(go, delay));
    }
}
