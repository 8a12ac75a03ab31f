using System.Collections.Generic;

namespace Moonfrost
{
    public static class ListExtensions
    {
        /// <summary>Adds the item unless the list already holds it; true when it was added.</summary>
        public static bool AddDistinct<T>(this List<T> list, T item)
        {
            // Contains is a linear scan with default equality, so each call costs time in
            // proportion to the list length.
            if (list.Contains(item))
            {
                return false;
            }

            list.Add(item);
            return true;
        }
    }
}
