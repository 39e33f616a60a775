using System.Collections.Generic;
using System.Drawing;

namespace emulare
{
	/// <summary>
	/// Draws a part that has no image: a box with the first half of its pins on the left edge and
	/// the rest on the right edge, in GetPins() order, like a DIP package.
	/// </summary>
	public class DefaultDrawings
	{
		const int Grid = 12;
		const int Width = 120;

		static DefaultDrawings _instance = new DefaultDrawings();
		public static DefaultDrawings Instance()
		{
			return _instance;
		}

		private int LeftCount(int pinCount)
		{
			return (pinCount + 1) / 2;
		}

		public Size GetSize(int pinCount)
		{
			return new Size(Width, (LeftCount(pinCount) + 1) * Grid);
		}

		public List<Point> GetSnapPoints(int pinCount)
		{
			List<Point> points = new List<Point>();
			int left = LeftCount(pinCount);
			for (int i = 0; i < pinCount; i++)
			{
				if (i < left)
					points.Add(new Point(0, (i + 1) * Grid));
				else
					points.Add(new Point(Width - 1, (pinCount - i) * Grid));
			}
			return points;
		}

		public void DrawDefault(Graphics g, List<Pin> pins, bool selected)
		{
			Size size = GetSize(pins.Count);
			List<Point> points = GetSnapPoints(pins.Count);
			Pen pen = new Pen(selected ? Color.Red : Color.Black, selected ? 2 : 1);
			g.DrawRectangle(pen, 4, 2, size.Width - 9, size.Height - 5);
			using (Font font = new Font(FontFamily.GenericSansSerif, 6))
			{
				for (int i = 0; i < pins.Count; i++)
				{
					Point p = points[i];
					string name = pins[i].Name ?? "";
					g.DrawLine(pen, p.X, p.Y, p.X == 0 ? 4 : size.Width - 5, p.Y);
					float x = p.X == 0 ? 6 : size.Width - 6 - g.MeasureString(name, font).Width;
					g.DrawString(name, font, Brushes.Black, x, p.Y - 5);
				}
			}
			pen.Dispose();
		}
	}
}
