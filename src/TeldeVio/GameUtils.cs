using System.Collections.Generic;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Small helpers: unique agent ids and list shuffling.
    /// </summary>
    public static class GameUtils
    {
        private static int lastId;

        /// <summary>
        /// A new id on each call, 1, 2, 3...
        /// </summary>
        public static int GetId()
        {
            return ++lastId;
        }

        /// <summary>
        /// Puts the items in a random order, in place.
        /// </summary>
        public static void Shuffle<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
