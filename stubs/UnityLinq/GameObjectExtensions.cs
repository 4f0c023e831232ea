// Stand-in for LINQ to GameObject (Unity.Linq): Children, Descendants, Destroy; plus Union/Where/Select over
// GameObject sequences, which GameSceneManager calls with only Unity.Linq imported.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            var t = origin.transform;
            // The children are gathered when this is called, where LINQ to GameObject returns a
            // lazy sequence, so later reparenting leaves the returned list unchanged.
            var list = new List<GameObject>();
            for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i).gameObject);
            return list;
        }

        // everything below origin, inactive included, depth first; origin itself excluded
        public static IEnumerable<GameObject> Descendants(this GameObject origin)
        {
            var list = new List<GameObject>();
            void Walk(GameObject go)
            {
                foreach (var c in go.Children()) { list.Add(c); Walk(c); }
            }
            Walk(origin);
            return list;
        }

        public static void Destroy(this IEnumerable<GameObject> source)
        {
            foreach (var go in source.ToList()) UnityEngine.Object.Destroy(go);
        }

        public static IEnumerable<GameObject> Union(this IEnumerable<GameObject> first, IEnumerable<GameObject> second) =>
            Enumerable.Union(first, second);

        public static IEnumerable<GameObject> Where(this IEnumerable<GameObject> source, Func<GameObject, bool> predicate) =>
            Enumerable.Where(source, predicate);

        public static IEnumerable<TResult> Select<TResult>(this IEnumerable<GameObject> source, Func<GameObject, TResult> selector) =>
            Enumerable.Select(source, selector);
    }
}
