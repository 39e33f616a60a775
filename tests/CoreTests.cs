/*
 * Checks core pieces with bare Probe parts: voltage passing over a wire and stopping after a
 * disconnect, the split between LOW and HIGH, bit toggling, and snap points from the default
 * drawing.
 */
using System.Drawing;
using emulare;
using SimpleDiag;
using Xunit;

namespace Tests
{
	public class CoreTests
	{
		[Fact]
		public void VoltageReachesTheWiredPinUntilDisconnected()
		{
			Board board = new Board();
			Probe a = new Probe("out");
			Probe b = new Probe("in");
			DiagramObject da = Bench.Place(board, a);
			DiagramObject db = Bench.Place(board, b, 200);

			Bench.Wire(board, da, 0, db, 0);
			a.GetPins()[0].Voltage = 3.3;
			// A voltage set on one end of a wire is seen at once on the other end.
			Assert.Equal(3.3, b.GetPins()[0].Voltage);

			board.DisconnectPins(da, da.SnapPoints[0], db, db.SnapPoints[0]);
			a.GetPins()[0].Voltage = 1.0;
			// After the disconnect, b keeps the last voltage it got instead of resetting.
			Assert.Equal(3.3, b.GetPins()[0].Voltage);
			Assert.Null(a.GetPins()[0].Connection);
		}

		[Fact]
		public void LevelsSplitAtHalfVcc()
		{
			// The boundary is 2.5: 2.49 is LOW, and 2.5 itself is already HIGH.
			Assert.Equal(PowerLevel.LOW, VoltageReference.GetLevel(2.49));
			Assert.Equal(PowerLevel.HIGH, VoltageReference.GetLevel(2.5));
			Assert.Equal(VoltageReference.VCC, VoltageReference.GetVoltage(PowerLevel.High));
			Assert.Equal(0.0, VoltageReference.GetVoltage(PowerLevel.GND));
			Assert.Equal(PowerLevel.HIGH, PowerLevel.VCC);
			Assert.Equal(PowerLevel.LOW, (PowerLevel)0);
		}

		[Fact]
		public void BitFieldReadsAndTogglesTheSignBit()
		{
			int x = int.MinValue;
			Assert.True(BitField.Get(x, 31));
			// 0x80000000 with bit 31 flipped is 0, so the sign bit is handled like any other bit.
			BitField.Toggle(ref x, 31);
			Assert.Equal(0, x);
		}

		[Fact]
		public void DefaultDrawingGivesOneSnapPointPerPinOnTheEdge()
		{
			Probe part = new Probe("a", "b", "c", "d", "e");
			Size size = part.GetSize();
			var points = part.GetSnapPoints();
			Assert.Equal(5, points.Count);
			// Five distinct points, each on the left (x 0) or right (width - 1) edge.
			Assert.Equal(5, new System.Collections.Generic.HashSet<Point>(points).Count);
			foreach (Point p in points)
				Assert.True(p.X == 0 || p.X == size.Width - 1);
			using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
				part.GetPainter()(g, true);
		}
	}
}
