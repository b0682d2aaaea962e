using System.Collections.Generic;

namespace Core.Extensions
{
    /// <summary>
    /// Helpers on lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Moves index to the next element and returns true. At the last element it returns false
        /// and leaves index alone, or with loop goes back to 0 and returns true.
        /// </summary>
        public static bool Next<T>(this IList<T> list, ref int index, bool loop)
        {
            if (index + 1 < list.Count)
            {
                index++;
                return true;
            }
            if (loop && list.Count > 0)
            {
                index = 0;
                return true;
            }
            return false;
        }
    }
}
