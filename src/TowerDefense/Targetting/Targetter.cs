using UnityEngine;

namespace TowerDefense.Targetting
{
    /// <summary>
    /// Finds targets for towers. bSearchTarget is shared by all: false stops every search
    /// (set while agents are gathered for the boss).
    /// </summary>
    public class Targetter : MonoBehaviour
    {
        public static bool bSearchTarget = true;
    }
}
