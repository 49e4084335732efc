/*
 * An extension on Transform that reparents it by assigning its parent property.
 */
using System;
using UnityEngine;
using Pathfinding;

public static class TransformExtensions
{
    public static void SetParent(this Transform t, Transform parent, bool world)
    {
        t.transform.parent = parent;
    }
}
