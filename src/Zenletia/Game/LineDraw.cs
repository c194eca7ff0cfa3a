using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// Draws the line that joins a removed pair: from the first block through the folds to the
    /// second, given as rows of board x, y, z. No rows (or fewer than two) draw nothing.
    /// </summary>
    public class LineDraw : MonoBehaviour
    {
        public Texture[] textures;

        public IEnumerator DrawLines(int[,] endPoints, Action action)
        {
            int count = endPoints.GetLength(0);
            if (count >= 2)
            {
                var line = new VectorLine("Line", ToScreen(endPoints), textures != null && textures.Length > 0 ? textures[0] : null, 1.0f, LineType.Continuous, Joins.None);
                line.lineWidth = 15;
                line.Draw();
                yield return new WaitForSeconds(0.15f);
                VectorLine.Destroy(ref line);
            }

            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Screen points of the cells, measured from the two end blocks' screen positions: their
        /// distance gives the cell pitch (a block is BLOCK_WIDTH by BLOCK_HEIGHT).
        /// </summary>
        List<Vector2> ToScreen(int[,] p)
        {
            GridItem grid = SingletonGameobject<BoardController>.instance.GridManager;
            int last = p.GetLength(0) - 1;
            Vector3 s1 = grid.GetScreenPosByPos(p[0, 0], p[0, 1], p[0, 2]);
            Vector3 s2 = grid.GetScreenPosByPos(p[last, 0], p[last, 1], p[last, 2]);
            float ratio = (float)MapData.instance.BLOCK_HEIGHT / MapData.instance.BLOCK_WIDTH;
            float pitchX = p[last, 0] != p[0, 0] ? (s2.x - s1.x) / (p[last, 0] - p[0, 0]) : 0f;
            float pitchY = p[last, 1] != p[0, 1] ? (s2.y - s1.y) / (p[last, 1] - p[0, 1]) : 0f;
            if (pitchX == 0f) pitchX = -pitchY / ratio;
            if (pitchY == 0f) pitchY = -pitchX * ratio;

            var points = new List<Vector2>();
            for (int i = 0; i <= last; i++)
            {
                points.Add(new Vector2(s1.x + (p[i, 0] - p[0, 0]) * pitchX, s1.y + (p[i, 1] - p[0, 1]) * pitchY));
            }
            return points;
        }
    }
}
