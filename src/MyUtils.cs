using System.Collections.Generic;
using UnityEngine;

namespace MyUtils {
    public static class MyUtils {
        /// <summary>
        /// Adds every T found on the transform and all below it, active or not, to the list.
        /// </summary>
        public static void FindComponentInChildAllRecursively<T>(Transform root, ref List<T> found) {
            found.AddRange(root.GetComponents<T>());
            foreach (Transform child in root)
                FindComponentInChildAllRecursively(child, ref found);
        }
    }
}
