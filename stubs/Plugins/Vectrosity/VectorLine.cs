// Stand-in for the Vectrosity line-drawing library: a VectorLine keeps its points, texture, width and drawn range; drawing is not rebuilt.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Discrete,
        Points
    }

    public enum Joins
    {
        Fill,
        Weld,
        None
    }

    public class VectorLine
    {
        public string name;
        public List<Vector2> points2;
        public Texture texture;
        public float lineWidth;
        public float capLength;
        public float textureScale;
        public bool active = true;
        public int drawEnd;
        public LineType lineType;
        public Joins joins;

        /// <summary>
        /// How many times Draw was called.
        /// </summary>
        public int drawCount;

        /// <summary>
        /// The list is kept, not copied: changes the caller makes to it are the line's points. An
        /// empty list made with a capacity is filled with zero points up to that capacity.
        /// </summary>
        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            if (points.Count == 0)
            {
                while (points.Count < points.Capacity)
                {
                    points.Add(Vector2.zero);
                }
            }
            this.name = name;
            points2 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            drawEnd = points.Count - 1;
        }

        public void Draw()
        {
            drawCount++;
        }

        public static void Destroy(ref VectorLine line)
        {
            line = null;
        }
    }
}
