/*
 * Checks the host around the board: saving and loading board XML, the saved library list, and
 * mouse and key handling in the diagram. Wires and Resaved reduce a saved board to its wire list,
 * so a load followed by a save can be compared with the original file. Parallel runs are turned
 * off for the whole assembly, because these tests and the others share the Components, Logger and
 * BoardCrystal instances.
 */
using System;
using System.IO;
using System.Xml;
using emulare;
using SimpleDiag;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class HostTests
	{
		/// <summary>
		/// Builds the one-segment line that the diagram would draw between two pins. Each end is
		/// the part's origin plus the pin's snap point offset.
		/// </summary>
		static Line Line(DiagramObject from, int pin1, DiagramObject to, int pin2)
		{
			Line line = new Line();
			LineSegment segment = new LineSegment();
			segment.p1 = new System.Drawing.Point(from.Origin.X + from.SnapPoints[pin1].X, from.Origin.Y + from.SnapPoints[pin1].Y);
			segment.p2 = new System.Drawing.Point(to.Origin.X + to.SnapPoints[pin2].X, to.Origin.Y + to.SnapPoints[pin2].Y);
			line.Add(segment);
			line.connectedObject1 = from;
			line.connectedObject2 = to;
			return line;
		}

		static string Wires(string file)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			string wires = "";
			// Each wire becomes object1 pinName1 "-" object2 pinName2 ";". For example, object 0
			// pin Vcc joined to object 1 pin + gives "0Vcc-1+;".
			foreach (XmlNode wire in xml.SelectNodes("/board/wires/wire"))
				wires += wire["object1"].InnerText + wire["pinName1"].InnerText + "-" + wire["object2"].InnerText + wire["pinName2"].InnerText + ";";
			return wires;
		}

		/// <summary>
		/// Saves the board to a temporary file and returns only its wire list, so a round trip can
		/// be compared without the parts' positions.
		/// </summary>
		static string Resaved(Board board, SimpleDiag.SimpleDiag diag)
		{
			string file = Path.GetTempFileName();
			board.SaveBoard(file, diag);
			string wires = Wires(file);
			File.Delete(file);
			return wires;
		}

		[Fact]
		public void SavedBoardOpensWithItsPartsAndWires()
		{
			Board board = new Board();
			SimpleDiag.SimpleDiag diag = new SimpleDiag.SimpleDiag();
			DiagramObject vcc = Bench.Place(board, Bench.Create("VCC"), 20, 40);
			DiagramObject led = Bench.Place(board, Bench.Create("Led"), 200, 40);
			DiagramObject resistor = Bench.Place(board, Bench.Create("HResistor"), 20, 120);
			diag.AddObject(vcc);
			diag.AddObject(led);
			diag.AddObject(resistor);
			Bench.Wire(board, vcc, 0, led, 0);
			// The diagram line is added next to the board wire because SaveBoard writes from both
			// the board and the diagram.
			diag.AddLine(Line(vcc, 0, led, 0));
			// A wire from one pin of a part to another of the same part.
			Bench.Wire(board, resistor, 0, resistor, 1);
			diag.AddLine(Line(resistor, 0, resistor, 1));
			string file = Path.GetTempFileName();
			board.SaveBoard(file, diag);

			Board loaded = new Board();
			SimpleDiag.SimpleDiag loadedDiag = new SimpleDiag.SimpleDiag();
			loaded.LoadBoard(file, loadedDiag);
			Assert.True(loadedDiag.HasObjectWitText(vcc.Text));
			Assert.True(loadedDiag.HasObjectWitText(led.Text));
			// Objects are named by the order they were placed: vcc 0, led 1, resistor 2. So the
			// expected list is Vcc to +, then the resistor's c1 to its own c2.
			Assert.Equal("0Vcc-1+;2c1-2c2;", Wires(file));
			Assert.Equal(Wires(file), Resaved(loaded, loadedDiag));

			// A part moved in the file no longer meets its saved line: a new path is routed.
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			// XPath counts from 1, so component[2] is the LED; moving it to x 300 leaves the saved
			// line ending short of its pin.
			xml.SelectSingleNode("/board/components/component[2]/position/x").InnerText = "300";
			xml.Save(file);
			Board moved = new Board();
			SimpleDiag.SimpleDiag movedDiag = new SimpleDiag.SimpleDiag();
			moved.LoadBoard(file, movedDiag);
			// Even with a new path routed, the wire list written back matches the file's.
			Assert.Equal(Wires(file), Resaved(moved, movedDiag));
			File.Delete(file);
		}

		[Fact]
		public void BrokenBoardFilesThrowTheirOwnErrors()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<board><doc-version>0.2</doc-version></board>");
			// An unknown doc-version is refused with the board's own exception type.
			Assert.Throws<InvalidXMLException>(() => new Board().LoadBoard(file, new SimpleDiag.SimpleDiag()));
			File.WriteAllText(file, "<board><doc-version>0.1</doc-version><components><component><name>x</name><dll>Missing.dll</dll><title>NoSuchPart</title><version>1</version></component></components></board>");
			Assert.ThrowsAny<Exception>(() => new Board().LoadBoard(file, new SimpleDiag.SimpleDiag()));

			// A library that is not in the list is looked for in the program's folder, not in the
			// folder the file names.
			string folder = Path.Combine(Path.GetTempPath(), "emulare-elsewhere");
			Directory.CreateDirectory(folder);
			File.Copy(typeof(BasicComponents.Led).Assembly.Location, Path.Combine(folder, "BasicComponents.dll"), true);
			// The list is emptied so the board has to look the library up itself.
			foreach (string dll in Components.Instance().GetDLLs())
				Components.Instance().Remove(dll);
			File.WriteAllText(file, "<board><doc-version>0.1</doc-version><components><component><name>x</name><dll>" + Path.Combine(folder, "BasicComponents.dll") + "</dll><title>Led</title><version>1</version><specific /><position><x>0</x><y>0</y></position></component></components><wires /></board>");
			// Whatever the load throws is ignored; only the library list is checked afterwards.
			Record.Exception(() => new Board().LoadBoard(file, new SimpleDiag.SimpleDiag()));
			Assert.DoesNotContain(Components.Instance().GetDLLs(), path => path.Contains("emulare-elsewhere"));
			File.Delete(file);
		}

		[Fact]
		public void LibraryListOutsideTheProgramFolderLoadsAgain()
		{
			string folder = Path.Combine(Path.GetTempPath(), "emulare-libs");
			Directory.CreateDirectory(folder);
			string dll = Path.Combine(folder, "BasicComponents.dll");
			File.Copy(typeof(BasicComponents.Led).Assembly.Location, dll, true);
			// The exe sits in temp/emulare and the library in temp/emulare-libs, so the relative
			// path climbs one level, written with backslashes.
			Assert.Equal(@"..\emulare-libs\BasicComponents.dll", RelativePath.Create(dll, Path.Combine(Path.GetTempPath(), "emulare", "emulare.exe")));

			// Add, save, then load, so the entry is read back through its relative path and must
			// still resolve to the existing file.
			Components.Instance().Add(dll);
			Components.Instance().SaveList();
			Components.Instance().LoadList();

			string loaded = Components.Instance().GetDLLs().Find(path => path.Contains("emulare-libs"));
			Assert.NotNull(loaded);
			Assert.True(File.Exists(loaded), loaded);
			Assert.Equal("Basic Components", Components.Instance().GetInfo(loaded).title);
			Assert.Contains("Led", Components.Instance().GetTitles());
			Assert.Equal("Power", Components.Instance().GetCategory("VCC"));

			// Removal must also survive a save and reload.
			Components.Instance().Remove(loaded);
			Components.Instance().SaveList();
			Components.Instance().LoadList();
			Assert.DoesNotContain(Components.Instance().GetDLLs(), path => path.Contains("emulare-libs"));

			// The program's own assembly holds the abstract ElectronicComponent: it is skipped.
			string program = typeof(Board).Assembly.Location;
			Components.Instance().Add(program);
			// The host assembly is accepted but offers no parts.
			Assert.Empty(Components.Instance().GetInfo(program).components);
			Components.Instance().Remove(program);
		}

		/// <summary>
		/// A subclass so tests can call the diagram's protected mouse and key handlers directly.
		/// </summary>
		class ClickedDiagram : SimpleDiag.SimpleDiag
		{
			public void DoubleClickAndReleaseAt(int x, int y, int releaseX, int releaseY)
			{
				// Press and double-click both carry a click count of 2; the release arrives at
				// another point with a count of 1.
				System.Windows.Forms.MouseEventArgs press = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, x, y, 0);
				OnMouseDown(press);
				OnMouseDoubleClick(press);
				OnMouseUp(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, releaseX, releaseY, 0));
			}

			public void ClickPin(DiagramObject part, int pin)
			{
				// A press and release at the pin's absolute position, which starts or ends a line
				// as a user's click does.
				System.Windows.Forms.MouseEventArgs click = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, part.Origin.X + part.SnapPoints[pin].X, part.Origin.Y + part.SnapPoints[pin].Y, 0);
				OnMouseDown(click);
				OnMouseUp(click);
			}

			public void Press(System.Windows.Forms.Keys key)
			{
				OnKeyDown(new System.Windows.Forms.KeyEventArgs(key));
			}
		}

		static string LinePath(string file)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			// Takes the first wire's path as raw XML, so routes can be compared exactly.
			return xml.SelectSingleNode("/board/wires/wire/linePath").InnerXml;
		}

		[Theory]
		[InlineData("Led", 1, 190, 60, "Ground", 0, 340, 60)]
		[InlineData("VCC", 0, 100, 200, "Led", 0, 190, 60)]
		public void WireBetweenNeighboursStaysBetweenThemAndOpensWithItsPath(string title1, int pin1, int x1, int y1, string title2, int pin2, int x2, int y2)
		{
			// Led − to the Ground beside it, where the palette puts them, and VCC dragged below
			// the LED to its +; clicked pin to pin as the user does.
			Board board = new Board();
			ClickedDiagram diag = new ClickedDiagram();
			// Completing a line in the diagram wires the board, as the host window does.
			diag.LineConnected += (sender, e) => board.ConnectPins(e.Object1, e.SnapPoint1, e.Object2, e.SnapPoint2);
			DiagramObject part1 = Bench.Place(board, Bench.Create(title1), x1, y1);
			DiagramObject part2 = Bench.Place(board, Bench.Create(title2), x2, y2);
			diag.AddObject(part1);
			diag.AddObject(part2);
			diag.ClickPin(part1, pin1);
			diag.ClickPin(part2, pin2);
			string file = Path.GetTempFileName();
			board.SaveBoard(file, diag);
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			foreach (XmlNode x in xml.SelectNodes("/board/wires/wire/linePath/segment/*[self::x1 or self::x2]"))
				Assert.InRange(int.Parse(x.InnerText), System.Math.Min(x1, x2), System.Math.Max(x1 + part1.Dimensions.Width, x2 + part2.Dimensions.Width));

			Board loaded = new Board();
			SimpleDiag.SimpleDiag loadedDiag = new SimpleDiag.SimpleDiag();
			loaded.LoadBoard(file, loadedDiag);
			string resaved = Path.GetTempFileName();
			loaded.SaveBoard(resaved, loadedDiag);
			// Loading the file and saving it again leaves the routed path unchanged.
			Assert.Equal(LinePath(file), LinePath(resaved));
			File.Delete(file);
			File.Delete(resaved);
		}

		[Fact]
		public void LineInProgressIsDroppedByDeleteAndByClear()
		{
			// A selected part is deleted while a line from its pin is being drawn.
			ClickedDiagram diag = new ClickedDiagram();
			DiagramObject led = Bench.Place(new Board(), Bench.Create("Led"), 40, 60);
			diag.AddObject(led);
			int disconnected = 0;
			diag.LineDisconnected += (sender, e) => disconnected++;
			// Selection is what makes Delete remove the part.
			led.Selected = true;
			diag.ClickPin(led, 0);
			diag.Press(System.Windows.Forms.Keys.Delete);
			// The line was never finished, so no disconnect event fires.
			Assert.Equal(0, disconnected);
			Assert.False(diag.HasObjectWitText(led.Text));

			// After Clear, a press where a pin was starts nothing.
			diag.AddObject(led);
			diag.Clear();
			diag.ClickPin(led, 0);
			// After Clear, no line is attached to the pin.
			Assert.Null(diag.GetLineFromSnapPoint(led, led.SnapPoints[0]));
		}

		[Fact]
		public void DoubleClickedPartStaysWhereItIs()
		{
			ClickedDiagram diag = new ClickedDiagram();
			DiagramObject led = Bench.Place(new Board(), Bench.Create("Led"), 40, 60);
			diag.AddObject(led);
			DiagramObject clicked = null;
			// The handler's window takes the mouse-up, which reaches the diagram elsewhere.
			diag.ObjectDoubleClicked += (sender, e) => clicked = e._object;
			// The press lands inside the LED at (40, 60); the release at (5, 5) must not be taken
			// as a drag.
			diag.DoubleClickAndReleaseAt(50, 70, 5, 5);
			Assert.Same(led, clicked);
			Assert.Equal(new System.Drawing.Point(40, 60), led.Origin);
		}
	}
}
