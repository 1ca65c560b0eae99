// Replacement for the match-3 framework's Utils (Yurowm.GameCore): the helpers and extension
// methods that the scripts call. The board's own (sides, colours) are in Utils.Board.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Yurowm.GameCore {
    public static partial class Utils {
        // Puts a transform back to its parent's origin, unrotated and at unit scale.
        public static void Reset(this Transform transform) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static void DestroyChilds(this Transform transform) {
            foreach (Transform child in transform) UnityEngine.Object.Destroy(child.gameObject);
        }

        public static List<Transform> AllChild(this Transform transform) {
            return transform.Cast<Transform>().ToList();
        }

        public static IEnumerable<Transform> AndAllChild(this Transform transform, bool includeInactive) {
            foreach (Transform t in transform.GetComponentsInChildren<Transform>(includeInactive)) yield return t;
        }

        public static IEnumerable<Type> FindInheritorTypes<T>() {
            Type type = typeof(T);
            return type.Assembly.GetTypes().Where(t => t != type && type.IsAssignableFrom(t));
        }

        public static string FormatText(string format, params object[] args) { return string.Format(format, args); }

        public static bool IsNullOrEmpty(string text) { return string.IsNullOrEmpty(text); }

        public static List<T> ToList<T>(IEnumerator<T> enumerator) {
            List<T> list = new List<T>();
            while (enumerator.MoveNext()) list.Add(enumerator.Current);
            return list;
        }

        public static List<T> ToList<T>(Func<IEnumerator<T>> enumerator) { return ToList(enumerator()); }

        // "1234567" reads "1,234,567".
        public static string FormattedValue(this int value) { return value.ToString("N0", CultureInfo.InvariantCulture); }

        public static Vector3 Scale(this Vector3 vector, float x, float y, float z) {
            return new Vector3(vector.x * x, vector.y * y, vector.z * z);
        }

        public static IEnumerable<string> Collect(this IEnumerator enumerator) {
            while (enumerator.MoveNext())
                if (enumerator.Current != null) yield return enumerator.Current.ToString();
        }

        public static string Join(this IEnumerable<string> values, string separator) { return string.Join(separator, values); }

        public static XElement GetXElement(this XmlDocument document) { return XElement.Parse(document.OuterXml); }

        public static T GetRandom<T>(this IEnumerable<T> collection) {
            List<T> list = collection.ToList();
            return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static IEnumerable<T> PickRandom<T>(this IEnumerable<T> collection, int count) {
            List<T> list = collection.ToList();
            list.Shuffle();
            return list.Take(count);
        }

        public static void Shuffle<T>(this List<T> list) {
            for (int i = list.Count - 1; i > 0; i--) {
                int j = UnityEngine.Random.Range(0, i + 1);
                T t = list[i];
                list[i] = list[j];
                list[j] = t;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action) {
            foreach (T item in collection.ToList()) action(item);
        }

        public static bool Contains<T>(this IEnumerable<T> collection, Func<T, bool> predicate) { return collection.Any(predicate); }

        // The element with the greatest value; default when there is none.
        public static T GetMax<T>(this IEnumerable<T> collection, Func<T, float> value) { return Best(collection, value, 1f); }

        public static T GetMin<T>(this IEnumerable<T> collection, Func<T, float> value) { return Best(collection, value, -1f); }

        static T Best<T>(IEnumerable<T> collection, Func<T, float> value, float sign) {
            T best = default(T);
            float bestValue = 0f;
            bool any = false;
            foreach (T x in collection) {
                float v = value(x) * sign;
                if (!any || v > bestValue) {
                    best = x;
                    bestValue = v;
                    any = true;
                }
            }
            return best;
        }

        public static void Set<K, V>(this Dictionary<K, V> dictionary, K key, V value) { dictionary[key] = value; }

        public static V Get<K, V>(this Dictionary<K, V> dictionary, K key) {
            return dictionary.TryGetValue(key, out V value) ? value : default(V);
        }

        public static void RemoveAll<K, V>(this Dictionary<K, V> dictionary, Func<KeyValuePair<K, V>, bool> predicate) {
            foreach (KeyValuePair<K, V> pair in dictionary.Where(predicate).ToList()) dictionary.Remove(pair.Key);
        }

        // The same pairs in a random order.
        public static Dictionary<K, V> Unsort<K, V>(this Dictionary<K, V> dictionary) {
            List<KeyValuePair<K, V>> pairs = dictionary.ToList();
            pairs.Shuffle();
            return pairs.ToDictionary(p => p.Key, p => p.Value);
        }

        public static string Serialize<K, V>(this Dictionary<K, V> dictionary) { return JsonConvert.SerializeObject(dictionary); }
    }
}
