using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.Common
{
    /// <summary>
    /// A Catmull-Rom curve through given points, or through the children of a path object (in
    /// child order, in the local space of the path's parent, raised by the Y offset of the world
    /// section it belongs to). GetPosition(0) is the first point and GetPosition(1) the last.
    /// </summary>
    public class Spline
    {
        private List<Vector3> points = new List<Vector3>();

        public Spline(List<Vector3> points)
        {
            this.points.AddRange(points);
        }

        public Spline(GameObject pathObject, float worldPositionY)
        {
            if (pathObject == null)
                return;

            Transform path = pathObject.transform;
            Vector3 offset = path.localPosition + new Vector3(0f, worldPositionY, 0f);
            for (int i = 0; i < path.childCount; i++)
            {
                points.Add(offset + path.GetChild(i).localPosition);
            }
            if (points.Count == 0)
            {
                points.Add(offset);
            }
        }

        public Vector3 GetPosition(float t)
        {
            if (points.Count == 0)
                return Vector3.zero;
            if (points.Count == 1)
                return points[0];

            t = Mathf.Clamp01(t);
            int segments = points.Count - 1;
            float scaled = t * segments;
            int i = Mathf.Min((int)scaled, segments - 1);
            float u = scaled - i;

            Vector3 p0 = points[Mathf.Max(i - 1, 0)];
            Vector3 p1 = points[i];
            Vector3 p2 = points[i + 1];
            Vector3 p3 = points[Mathf.Min(i + 2, segments)];

            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * ((2f * p1) + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (-p0 + 3f * p1 - 3f * p2 + p3) * u3);
        }
    }
}
