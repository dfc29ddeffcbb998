using UnityEngine;
using System.Collections.Generic;

public static class PoolManager
{
    static Dictionary<string, List<GameObject>> m_pools = new Dictionary<string, List<GameObject>>();

    // Reuses an inactive copy of the Resources prefab, or makes a new one. Copies lost with their
    // scene are dropped.
    public static GameObject Spawn(string name)
    {
        List<GameObject> pool;
        if (!m_pools.TryGetValue(name, out pool))
        {
            pool = new List<GameObject>();
            m_pools[name] = pool;
        }
        pool.RemoveAll(obj => obj == null);

        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeSelf)
            {
                pool[i].SetActive(true);
                return pool[i];
            }
        }

        GameObject spawn = Object.Instantiate(Resources.Load<GameObject>(name));
        spawn.name = name;
        pool.Add(spawn);
        return spawn;
    }

    public static void Despawn(GameObject obj)
    {
        obj.SetActive(false);
    }
}
