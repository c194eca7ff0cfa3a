/*
 * Animates a path of axis-aligned segments with Vectrosity, extending the current segment one step
 * every 0.1 seconds. DrawLines plays every segment in one coroutine. DrawDiscreteLine instead
 * stores the positions, and each DrawNextLine call draws one segment. Both share one VectorLine
 * and the lineIndex and lineColor counters that DrawLine advances, so the points of all segments
 * build up in the same line.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Vectrosity;

public class TutorialLineDraw : MonoBehaviour
{
	public Texture[] textures;

    private VectorLine line;
    private List<Vector2> points = new List<Vector2>(200);

	private bool isDrawing;
	float fromX;
	float fromY;
	float toX;
	float toY;

	float x;
	float y;
	float offset;
	float distance;

	int maxPoint = 200;
	int lineIndex;
	int lineColor;
	float [,] linePositions;
	int index;

	/// <summary>
	/// Draws the lines.
	/// </summary>
	/// <returns>The lines.</returns>
	/// <param name="positions">Positions.</param>
	/// <param name="action">Action.</param>
	public IEnumerator DrawLines(float [,] positions, Action action)
	{
		Texture texture = textures [0];

		line = new VectorLine("Line", points, texture, 1.0f, LineType.Continuous, Joins.None);
		line.lineWidth = 15;
		line.capLength = 3;

		lineIndex = 0;

		lineColor = 0;
		float [] from = new float[2];
		float [] to = new float[2];
		for (int i = 0; i < positions.GetLength(0) - 1; i++) {
			// DrawLine loops only while isDrawing is true and clears it when the segment ends, so
			// it must be set again before each call.
			isDrawing = true;

			from [0] = positions [i, 0];
			from [1] = positions [i, 1];

			to [0] = positions [i + 1, 0];
			to [1] = positions [i + 1, 1];

			yield return StartCoroutine (DrawLine (from, to));

			// There is a 0.3 second pause between segments but none after the last, so 4 positions
			// give 3 segments and 2 pauses.
			if (i < positions.GetLength (0) - 2) {
				yield return new WaitForSeconds (0.3f);
			}

			// Each segment uses the next texture, so textures needs at least one entry per
			// segment.
			lineColor++;
		}

		yield return new WaitForSeconds (0.2f);

		if (action != null) {
			action ();
		}
	}

	/// <summary>
	/// Draws the discrete line.
	/// </summary>
	/// <param name="positions">Positions.</param>
	/// <param name="action">Action.</param>
	public void DrawDiscreteLine(float [,] positions, Action action)
	{
		Texture texture = textures [0];

		line = new VectorLine("Line", points, texture, 1.0f, LineType.Continuous, Joins.None);
		line.lineWidth = 15;
		line.capLength = 3;

		lineIndex = 0;
		lineColor = 0;
		linePositions = positions;
		index = 0;

		StartCoroutine (DrawNextLine(action));
	}

	/// <summary>
	/// Draws the next line.
	/// </summary>
	/// <returns>The next line.</returns>
	/// <param name="action">Action.</param>
	public IEnumerator DrawNextLine(Action action)
	{
		// Each call draws one segment and then advances index. Once index reaches the last
		// position, the call does nothing and action is not invoked.
		if (index < linePositions.GetLength(0) - 1) {
			isDrawing = true;

			float[] from = new float[2];
			float[] to = new float[2];
			from[0] = linePositions [index, 0];
			from[1] = linePositions [index, 1];

			to[0] = linePositions [index + 1, 0];
			to[1] = linePositions [index + 1, 1];

			yield return StartCoroutine (DrawLine (from, to));

			lineColor++;

			if (action != null) {
				action ();
			}

			index++;
		}
	}

	/// <summary>
	/// Draws the line.
	/// </summary>
	/// <returns>The line.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	private IEnumerator DrawLine(float[] from, float[] to)
	{
		fromX = from [0];
		fromY = from [1];
		toX = to [0];
		toY = to [1];
		x = 0;
		y = 0;
		offset = 0;

		// Each step is 80% of the segment's Manhattan length. From (0,0) to (100,0) the step is
		// 80, giving points (0,0) and (80,0). The next step reaches x=160, which is clamped to
		// (100,0).
		distance = (Math.Abs (fromX - toX) + Math.Abs (fromY - toY)) * 0.8f;

		line.texture = textures [lineColor];
		
		if (fromX < toX || fromY < toY) {
			offset = distance;
		} else {
			offset = -distance;
		}

		x = fromX;
		y = fromY;
		line.points2[lineIndex++] = new Vector2(x, y);

		while(isDrawing)
		{
			// If both coordinates differ, the segment is not animated and only its start point is
			// recorded.
			if (fromX != toX && fromY != toY) {
				isDrawing = false;
				break;
			} else {
				if (fromX == toX) {
					y += offset;
				}

				if (fromY == toY) {
					x += offset;
				}
				
				if (offset > 0) {
					if (toX < x || toY < y) {
						x = toX;
						y = toY;
						isDrawing = false;
					}
				} else {
					if (toX > x || toY > y) {
						x = toX;
						y = toY;
						isDrawing = false;
					}
				}
			}

			line.points2[lineIndex++] = new Vector2(x, y);

			// When maxPoint is reached, drawing stops even in the middle of a segment, and that
			// last point is not drawn.
			if (lineIndex == maxPoint) {
				isDrawing = false;
				break;
			}
				
			if (lineIndex > 0)
			{
				// drawEnd limits rendering to the points written so far. lineIndex keeps counting
				// across segments, so each segment's start point repeats the previous segment's
				// end.
				line.drawEnd = lineIndex - 1;
				line.textureScale = 1;
				line.Draw();
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// Destroies the line.
	/// </summary>
	public void DestroyLine()
	{
		if (line != null) {
			VectorLine.Destroy (ref line);
			line = null;
		}
	}
	
	/// <summary>
	/// Shows the line.
	/// </summary>
	public void ShowLine()
	{
		// A line must already exist, created by DrawLines or DrawDiscreteLine and not cleared by
		// DestroyLine.
		line.active = true;
	}
	
	/// <summary>
	/// Hides the line.
	/// </summary>
	public void HideLine()
	{
		line.active = false;
	}
}
