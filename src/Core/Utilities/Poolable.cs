using System.Collections.Generic;
using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// Marks a prefab whose copies are reused. TryGetPoolable hands out an inactive pooled copy of
    /// the prefab (made active again) or a new one; TryPool deactivates a copy back into its
    /// prefab's pool. Objects without this component are simply instantiated and destroyed.
    /// </summary>
    public class Poolable : MonoBehaviour
    {
        private static readonly Dictionary<GameObject, List<Poolable>> s_Pools = new Dictionary<GameObject, List<Poolable>>();

        /// <summary>
        /// The prefab this copy was made from; null on the prefab itself.
        /// </summary>
        private GameObject m_Prefab;

        public static GameObject TryGetPoolable(GameObject prefab)
        {
            if (prefab.GetComponent<Poolable>() == null)
            {
                return Instantiate(prefab);
            }
            List<Poolable> pool;
            if (s_Pools.TryGetValue(prefab, out pool))
            {
                while (pool.Count > 0)
                {
                    Poolable pooled = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                    // Copies destroyed with their scene read as null and are dropped.
                    if (pooled != null)
                    {
                        pooled.gameObject.SetActive(true);
                        return pooled.gameObject;
                    }
                }
            }
            GameObject copy = Instantiate(prefab);
            copy.GetComponent<Poolable>().m_Prefab = prefab;
            return copy;
        }

        /// <summary>
        /// The T on a copy of the prefab (null if the prefab has none).
        /// </summary>
        public static T TryGetPoolable<T>(GameObject prefab) where T : Component
        {
            return TryGetPoolable(prefab).GetComponent<T>();
        }

        public static void TryPool(GameObject gameObject)
        {
            Poolable poolable = gameObject.GetComponent<Poolable>();
            if (poolable == null || poolable.m_Prefab == null)
            {
                Destroy(gameObject);
                return;
            }
            List<Poolable> pool;
            if (!s_Pools.TryGetValue(poolable.m_Prefab, out pool))
            {
                pool = new List<Poolable>();
                s_Pools.Add(poolable.m_Prefab, pool);
            }
            gameObject.SetActive(false);
            // Pooling the same copy twice must not hand it out twice.
            if (!pool.Contains(poolable))
            {
                pool.Add(poolable);
            }
        }
    }
}
