using System;
using System.Collections.Generic;

namespace ExtensionMethods
{
    /// <summary>
    /// List helpers called as static methods.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Removes every item that matches the predicate; returns how many were removed.
        /// </summary>
        public static int RemoveAll<T>(List<T> list, Predicate<T> match)
        {
            return list.RemoveAll(match);
        }

        /// <summary>
        /// Returns a new list of the items that match the predicate.
        /// </summary>
        public static List<T> FindAll<T>(List<T> list, Predicate<T> match)
        {
            return list.FindAll(match);
        }
    }
}
