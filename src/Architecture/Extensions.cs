using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    public static class UnityEx
    {
        /// <summary>
        /// Uses the engine's comparison, so a destroyed object counts as null too.
        /// </summary>
        public static bool IsNull(this Object obj)
        {
            return obj == null;
        }

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.TryGetComponent<T>(out var component) ? component : gameObject.AddComponent<T>();
        }

        public static Color GetColorWithNewAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
    }

    public static class CollectionEx
    {
        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNullOrEmpty<T>(this Queue<T> queue)
        {
            return queue == null || queue.Count == 0;
        }
    }

    public static class StringEx
    {
        public static bool EqualsEx(this string a, string b)
        {
            return string.Equals(a, b);
        }
    }
}
