using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug shapes keyed by name: a new shape with the same key replaces the old one. Nothing is drawn
/// in a build.
/// </summary>
public class GizmosHelper : SinglentonMonoBehaviour<GizmosHelper>
{
    public struct Shape
    {
        public Vector3 from;
        public Vector3 to;
        public float radius;
        public Color color;
    }

    public readonly Dictionary<string, Shape> shapes = new Dictionary<string, Shape>();

    public void DrawLine(Vector3 from, Vector3 to, Color color, string key)
    {
        shapes[key] = new Shape { from = from, to = to, color = color };
    }

    public void DrawSphere(Vector3 center, float radius, Color color, string key)
    {
        shapes[key] = new Shape { from = center, to = center, radius = radius, color = color };
    }
}
