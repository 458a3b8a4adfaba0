/*
 * Collects debug line segments and colored dots in static lists that persist until cleared, and
 * Initialize must run before any Add or Clear call. Draw submits only the line list, as vertex
 * pairs drawn with PrimitiveType.Lines.
 */
using SFML.Graphics;
using SFML.System;
using System.Collections.Generic;
using System.Linq;

namespace privalia
{
	public static class DebugDraw
	{
		static List<Vertex> lines;
		static List<Vector2f> dots;
		static List<Color> dotColors;
		
		public static void Initialize()
		{
			lines = new List<Vertex>();
			dots = new List<Vector2f>();
			dotColors = new List<Color>();
		}
		
		public static void ClearLines()
		{
			lines.Clear();
		}

		public static void ClearDots()
		{
			dots.Clear();
			dotColors.Clear();
		}

		public static void AddDot(Vector2f position, Color color)
		{
			dots.Add(position);
			dotColors.Add(color);
		}

		public static void AddLine(Vector2f start, Vector2f end, Color color)
		{
			lines.Add(new Vertex(start, color)); //line start
			lines.Add(new Vertex(end, color)); //line end
		}

		public static void Draw()
		{
			// Skips drawing until Initialize has created the list.
			if (lines != null)
			{
				Globals.screenManager.App.Draw(lines.ToArray(), PrimitiveType.Lines);
			}
		}
	}
}
