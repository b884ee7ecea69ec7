/*
 * Extension methods that walk a Transform's hierarchy. Because iterating a Transform enumerates
 * its children whether or not they are active, each search also reaches inactive objects. The
 * public methods delegate to recursive private walkers. Name lookups are depth-first and capped at
 * depth 999, and the colour walk is capped at depth 99. Visit lets a caller-supplied callback stop
 * the walk early.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace KingdomsClient
{
    public static class TransformHelpers
    {
        public static bool HasParent(this Transform transform, Transform parent)
        {
            // Walks up the ancestors, so any ancestor matches, not just the direct parent. Passing
            // null walks to the root and returns true.
            while (transform.parent != null && transform.parent != parent)
                transform = transform.parent;
            return transform.parent == parent;
        }

        public static bool HasParent(this Transform transform, string parentName)
        {
            while (transform.parent != null && transform.parent.name != parentName)
                transform = transform.parent;
            return transform.parent != null && transform.parent.name == parentName;
        }

        public static List<Transform> FindAllChildrenWithComponent<T>(this Transform parent) where T : Component
        {
            List<Transform> result = new List<Transform>();
            // The node itself is checked too. Descendants are added before their parent, so the
            // starting node comes last when it has T.
            parent.FindAllActiveWithComponent<T>(result);
            return result;
        }

        private static void FindAllActiveWithComponent<T>(this Transform transform, List<Transform> list) where T: Component
        {
            foreach (Transform child in transform)
                child.FindAllActiveWithComponent<T>(list);

            if (transform.gameObject.GetComponent<T>() != null)
                list.Add(transform);
        }
		public static Transform FindIncludingInactive(this Transform transform, string name)
        {
            Transform result = transform;
            // Each path segment is searched among all descendants of the previous match, not only
            // its direct children. For "Panel/Label", the first descendant named Panel is found,
            // then the first descendant of it named Label. A missing segment yields null, and the
            // null check in the recursive search carries that null through the remaining segments.
            string[] paths = name.Split(new Char[]{ '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (paths.Length > 0)
            {
                foreach (string path in paths)
                    result = result.FindIncludingInactiveRecurse(path, 0);

                return result;
            }
            else
                return transform.FindIncludingInactiveRecurse(name, 0);
        }

        public static List<Transform> FindAllIncludingInactive(this Transform transform, string name)
        {
            List<Transform> resultList = new List<Transform>();
            return transform.FindAllIncludingInactiveRecurse(resultList, name, 0);
        }

        public static bool Visit(this Transform transform, VisitCallback callback)
        {
            return transform.VisitRecurse(callback);
        }

        public static void MultiplyMeshMaterialMainColour(this Transform transform, float factor)
        {
            transform.MultiplyMeshMaterialMainColourRecurse(factor, 0);
        }

        /// <summary>
        /// Return false to stop the whole traversal.
        /// </summary>
        public delegate Boolean VisitCallback(Transform transform);

        static void MultiplyMeshMaterialMainColourRecurse(this Transform transform, float factor, int depth)
        {
            if (depth > 99)
                return;

            if (transform.GetComponent<MeshFilter>() != null)
            {
                MeshRenderer meshRenderer = transform.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    // Color times a float scales alpha too, so a factor of 0.5 turns (1, 0.8, 0.6,
                    // 1) into (0.5, 0.4, 0.3, 0.5). Only nodes with both a MeshFilter and a
                    // MeshRenderer are affected, and it works on the renderer's own material
                    // instances.
                    foreach (Material material in meshRenderer.materials)
                    {
                        if (material.HasProperty("_Color"))
                            material.color *= factor;
                    }
                }
            }

            foreach (Transform child in transform)
            {
                child.MultiplyMeshMaterialMainColourRecurse(factor, depth+1);
            }
        }

        static Transform FindIncludingInactiveRecurse(this Transform transform, string name, int depth)
        {
			if (depth > 999) 
			{
				return null;
			}

            if (transform == null)
                return null;
            
            // Pre-order and depth-first: a child's name is checked before its subtree is searched,
            // so the first match in child order wins.
            foreach(Transform child in transform)
            {
                if (child.name == name)
                    return child;
                Transform result = child.FindIncludingInactiveRecurse(name, depth+1);
                if (result != null)
                    return result;
            }
            
            return null;
        }

        static List<Transform> FindAllIncludingInactiveRecurse(this Transform transform, List<Transform> list, string name, int depth)
        {
            if (depth > 999)
            {
                Debug.LogWarning("FindAllIncludingInactive - ran away at depth: " + depth + " searching for " + name);
                return null;
            }

            foreach (Transform child in transform)
            {
                if (child.name == name)
                    list.Add(child);

                // The same list is passed down, so the recursive result is the list itself. The
                // Contains check stops entries the recursion already added from being added twice.
                List<Transform> result = child.FindAllIncludingInactiveRecurse(list, name, depth + 1);
                foreach (Transform t in result)
                {
                    if (!list.Contains(t))
                        list.Add(t);
                }
            }

            return list;
        }

        static bool VisitRecurse(this Transform transform, VisitCallback callback)
        {
            // A null callback visits every node and returns true. The first false return stops the
            // walk, and that false propagates up to Visit.
            if (callback != null && !callback(transform))
                return false;

            foreach(Transform child in transform)
            {
                if (!child.VisitRecurse(callback))
                    return false;
            }

            return true;
        }
    }
}
