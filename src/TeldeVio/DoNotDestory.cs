using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Keeps its object (the managers' root) alive through scene loads.
    /// </summary>
    public class DoNotDestory : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
