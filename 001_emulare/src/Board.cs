/*
 * Keeps the parts on a board, each paired with the diagram object that draws it, and joins their
 * pins with two-ended wires chosen through the snap points of the drawing. Reset and Tick are
 * passed to every part in list order. SaveBoard writes an XML document of components and then
 * wires, where a wire names its parts by list position and its pins by name, so loading must
 * rebuild the components before the wires. Adding or removing a part that is IDebuggable raises
 * the matching event.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using SimpleDiag;
using System.IO;
using System;

namespace emulare
{
	public class Board
	{
		public Board()
		{
			components = new List<BoardComponent>();
		}
		
		/// <summary>
		/// The new pair goes at the end of the list, and that position is the index a saved wire
		/// uses; the event fires only after the pair is in the list.
		/// </summary>
		public void AddComponent(IElectronicComponent component, DiagramObject dobject)
		{
			BoardComponent bc = new BoardComponent();
			bc.component = component;
			bc.diagobject = dobject;
			components.Add(bc);
			
			if(component is IDebuggable)
				if(null != DebuggableComponentAdded)
					DebuggableComponentAdded(this, new DebuggableComponentAddedEventArgs((IDebuggable)component));
		}
		
		/// <summary>
		/// Each connected pin finds the far end of its wire in the slot that does not hold itself,
		/// and both ends are then cut.
		/// </summary>
		private void RemoveConnectedWires(IElectronicComponent component)
		{
			List<Pin> pins = component.GetPins();
			foreach(Pin pin in pins)
			{
				if(null != pin.Connection)
				{
					Pin otherPin;
					if(pin.Connection.Connections[0] == pin)
						otherPin = pin.Connection.Connections[1];
					else
						otherPin = pin.Connection.Connections[0];
					DisconnectPins(pin, pin.Connection, otherPin);
				}
			}
		}

		/// <summary>
		/// The event fires before the wires are cut and the entry is removed; the break matters
		/// because removing from a list during foreach would make the next step of the loop throw.
		/// </summary>
		public void RemoveComponent(IElectronicComponent component)
		{
			foreach(BoardComponent bc in components)
			{
				if(bc.component == component)
				{
					if(component is IDebuggable)
						if(null != DebuggableComponentRemoved)
							DebuggableComponentRemoved(this, new DebuggableComponentRemovedEventArgs((IDebuggable)component));
					RemoveConnectedWires(bc.component);
					components.Remove(bc);
					break;
				}
			}
		}

		/// <summary>
		/// If the object is not on the board, the lookup gives null and no entry matches it.
		/// </summary>
		public void RemoveComponent(DiagramObject obj)
		{
			RemoveComponent(GetElectronicComponent(obj));
		}

		public DiagramObject GetDiagramObject(IElectronicComponent component)
		{
			foreach(BoardComponent bc in components)
			{
				if(bc.component == component)
				{
					return bc.diagobject;
				}
			}
			return null;
		}

		public IElectronicComponent GetElectronicComponent(DiagramObject obj)
		{
			foreach(BoardComponent bc in components)
			{
				if(bc.diagobject == obj)
				{
					return bc.component;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Slot 0 of the wire always holds pin1 and slot 1 holds Pin2, and each pin points back to
		/// the wire.
		/// </summary>
		private void ConnectPins(Pin pin1, Wire wire, Pin Pin2)
		{
			pin1.Connection = wire;
			wire.Connections[0] = pin1;
			wire.Connections[1] = Pin2;
			Pin2.Connection = wire;
		}
		
		/// <summary>
		/// Snap points and pins are paired by index, so the position of the matching snap point
		/// picks the pin; snapPoint1 is compared with the component's own list, which
		/// CalculateSnapPointLocation treats as offsets from the diagram origin.
		/// </summary>
		public void ConnectPins(DiagramObject object1, Point snapPoint1, DiagramObject object2, Point snapPoint2)
		{
			IElectronicComponent cObject1 = GetElectronicComponent(object1);
			IElectronicComponent cObject2 = GetElectronicComponent(object2);
			List<Point> snapPoints1 = cObject1.GetSnapPoints();
			List<Point> snapPoints2 = cObject2.GetSnapPoints();
			int index1 = 0;
			// With no match the index ends at the list count, and the pin lookup below then throws
			// ArgumentOutOfRangeException.
			foreach(Point point in snapPoints1)
			{
				if(point.X == snapPoint1.X && point.Y == snapPoint1.Y)
					break;
				index1++;
			}
			
			int index2 = 0;
			foreach(Point point in snapPoints2)
			{
				if(point.X == snapPoint2.X && point.Y == snapPoint2.Y)
					break;
				index2++;
			}
			List<Pin> pins1 = cObject1.GetPins();
			List<Pin> pins2 = cObject2.GetPins();
			Pin connectFrom = pins1[index1];
			Pin connectTo = pins2[index2];
			Wire w = new Wire();
			
			ConnectPins(connectFrom, w, connectTo);
		}
		
		private void DisconnectPins(Pin pin1, Wire wire, Pin Pin2)
		{
			pin1.Connection = null;
			wire.Connections[0] = null;
			wire.Connections[1] = null;
			Pin2.Connection = null;
		}
		
		/// <summary>
		/// Finds the two pins the same way as ConnectPins and sets the Connection of each to null.
		/// </summary>
		public void DisconnectPins(DiagramObject object1, Point snapPoint1, DiagramObject object2, Point snapPoint2)
		{
			IElectronicComponent cObject1 = GetElectronicComponent(object1);
			IElectronicComponent cObject2 = GetElectronicComponent(object2);
			List<Point> snapPoints1 = cObject1.GetSnapPoints();
			List<Point> snapPoints2 = cObject2.GetSnapPoints();
			int index1 = 0;
			foreach(Point point in snapPoints1)
			{
				if(point.X == snapPoint1.X && point.Y == snapPoint1.Y)
					break;
				index1++;
			}
			
			int index2 = 0;
			foreach(Point point in snapPoints2)
			{
				if(point.X == snapPoint2.X && point.Y == snapPoint2.Y)
					break;
				index2++;
			}
			List<Pin> pins1 = cObject1.GetPins();
			List<Pin> pins2 = cObject2.GetPins();
			Pin disconnectFrom = pins1[index1];
			Pin disconnectTo = pins2[index2];
			Wire w = new Wire();
			
			DisconnectPins(disconnectFrom, w, disconnectTo);
		}
		
		public void Reset()
		{
			foreach(BoardComponent bc in components)
			{
				bc.component.Reset();
			}
		}
		
		/// <summary>
		/// Disposes every part and empties the board.
		/// </summary>
		public void DisposeComponents()
		{
			// Emptying the list raises no DebuggableComponentRemoved events and cuts no wires.
			foreach(BoardComponent bc in components)
			{
				bc.component.Dispose();
			}
			components.Clear();
		}

		public void Tick()
		{
			foreach(BoardComponent bc in components)
			{
				bc.component.Tick();
			}
		}

		/// <summary>
		/// Gives the position a saved wire stores; a part not on the board gives the list count.
		/// </summary>
		private int GetComponentIndex(IElectronicComponent component)
		{
			int index = 0;
			foreach(BoardComponent bc in components)
			{
				if(bc.component == component)
					break;
				index++;
			}
			return index;
		}

		/// <summary>
		/// Finds the owner of a pin by reference, searching every pin of every part; null if none
		/// owns it.
		/// </summary>
		private IElectronicComponent GetComponentFromPin(Pin pin)
		{
			List<Pin> pins;
			foreach(BoardComponent bc in components)
			{
				pins = bc.component.GetPins();
				foreach(Pin p in pins)
				{
					if(pin == p)
						return bc.component;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The pin's index in GetPins picks the same index in GetSnapPoints, and the diagram origin
		/// is added: origin (100,40) with offset (0,8) gives (100,48).
		/// </summary>
		private Point CalculateSnapPointLocation(IElectronicComponent component, Pin pin)
		{
			DiagramObject dobject = GetDiagramObject(component);
			int index = 0;
			Point snapPoint;
			foreach(Pin p in component.GetPins())
			{
				if(p == pin)
					break;
				index++;
			}
			snapPoint = component.GetSnapPoints()[index];
			return new Point(dobject.Origin.X + snapPoint.X, dobject.Origin.Y + snapPoint.Y);
		}

		/// <summary>
		/// LoadComponent reads these children by position, so the order name, dll, title, version,
		/// specific, position must stay the same; specific is written even when SaveState returns
		/// null, just left empty.
		/// </summary>
		private XmlElement StoreComponent(XmlDocument provider, IElectronicComponent component, string targetFile)
		{
			DiagramObject dobject = GetDiagramObject(component);
			XmlElement ret = provider.CreateElement("component");
			XmlElement xelement;
			
			xelement = provider.CreateElement("name");
			xelement.InnerText = dobject.Text;
			ret.AppendChild(xelement);
			
			xelement = provider.CreateElement("dll");
			xelement.InnerText = component.DLL;
			ret.AppendChild(xelement);

			xelement = provider.CreateElement("title");
			xelement.InnerText = component.Title;
			ret.AppendChild(xelement);
					
			xelement = provider.CreateElement("version");
			xelement.InnerText = component.Version;
			ret.AppendChild(xelement);

			XmlElement xspecific = component.SaveState(provider, targetFile);
			XmlElement xspecificValue = provider.CreateElement("specific");
			if(null != xspecific)
			{
				xspecificValue.AppendChild(xspecific);
			}
			ret.AppendChild(xspecificValue);

			XmlElement xposition = provider.CreateElement("position");
			XmlElement xpositionX = provider.CreateElement("x");
			xpositionX.InnerText = dobject.Origin.X.ToString();
			xposition.AppendChild(xpositionX);
			XmlElement xpositionY = provider.CreateElement("y");
			xpositionY.InnerText = dobject.Origin.Y.ToString();
			xposition.AppendChild(xpositionY);
			ret.AppendChild(xposition);
			
			return ret;
		}

		/// <summary>
		/// The drawn path is found in the diagram from the absolute location of pin1, and each
		/// segment is stored as x1, y1, x2, y2 in that order, as LoadWire reads it.
		/// </summary>
		private XmlElement StoreWire(XmlDocument provider, IElectronicComponent component, int index1, int index2, Pin pin1, Pin pin2, SimpleDiag.SimpleDiag diag)
		{
			XmlElement ret = provider.CreateElement("wire");

			XmlElement xobj1 = provider.CreateElement("object1");
			xobj1.InnerText = index1.ToString();
			ret.AppendChild(xobj1);
			
			XmlElement xobj2 = provider.CreateElement("object2");
			xobj2.InnerText = index2.ToString();
			ret.AppendChild(xobj2);
			
			XmlElement xpin1 = provider.CreateElement("pinName1");
			xpin1.InnerText = pin1.Name;
			ret.AppendChild(xpin1);
			
			XmlElement xpin2 = provider.CreateElement("pinName2");
			xpin2.InnerText = pin2.Name;
			ret.AppendChild(xpin2);
			
			DiagramObject dobject = GetDiagramObject(component);
			Line line = diag.GetLineFromSnapPoint(dobject, CalculateSnapPointLocation(component, pin1));
			XmlElement xpath = provider.CreateElement("linePath");
			foreach(LineSegment segment in line.segments)
			{
				XmlElement xsegment = provider.CreateElement("segment");
				
				XmlElement x1 = provider.CreateElement("x1");
				x1.InnerText = segment.p1.X.ToString();
				xsegment.AppendChild(x1);
				
				XmlElement y1 = provider.CreateElement("y1");
				y1.InnerText = segment.p1.Y.ToString();
				xsegment.AppendChild(y1);
				
				XmlElement x2 = provider.CreateElement("x2");
				x2.InnerText = segment.p2.X.ToString();
				xsegment.AppendChild(x2);
				
				XmlElement y2 = provider.CreateElement("y2");
				y2.InnerText = segment.p2.Y.ToString();
				xsegment.AppendChild(y2);
				
				xpath.AppendChild(xsegment);
			}
			ret.AppendChild(xpath);
			return ret;
		}

		public void SaveBoard(string filename, SimpleDiag.SimpleDiag diag)
		{
			XmlDocument xml = new XmlDocument();
			XmlElement xdoc = xml.CreateElement("board");

			XmlElement xversion = xml.CreateElement("doc-version");
			// LoadBoard accepts only this exact version text.
			xversion.InnerText = "0.1";
			xdoc.AppendChild(xversion);
			
			XmlElement xcomps = xml.CreateElement("components");
			foreach(BoardComponent bc in components)
			{
				XmlElement xbc = StoreComponent(xml, bc.component, filename);
				xcomps.AppendChild(xbc);
			}
			xdoc.AppendChild(xcomps);

			XmlElement xwires = xml.CreateElement("wires");
			// Each wire is met once from each end; only the end on the part with the lower list
			// index writes it. A wire from pin A of part 0 to pin B of part 2 is written at index
			// 0 and skipped at index 2.
			foreach(BoardComponent bc in components)
			{
				foreach(Pin pin in bc.component.GetPins())
				{
					if(null != pin.Connection)
					{
						int index1 = GetComponentIndex(bc.component);
						Pin otherPin;
						if(pin.Connection.Connections[0] == pin)
							otherPin = pin.Connection.Connections[1];
						else
							otherPin = pin.Connection.Connections[0];
							
						IElectronicComponent other = GetComponentFromPin(otherPin);
						int index2 = GetComponentIndex(other);
						// A wire between two pins of one part is written from its first end.
						if(index1 < index2 || (index1 == index2 && pin.Connection.Connections[0] == pin))
						{
							XmlElement xwire = StoreWire(xml, bc.component, index1, index2, pin, otherPin, diag);
							xwires.AppendChild(xwire);
						}
					}
				}
			}
			xdoc.AppendChild(xwires);
			
			xml.AppendChild(xdoc);
			// A failed save is logged and the exception is passed on unchanged.
			try
			{
				xml.Save(filename);
			}
			catch(Exception e)
			{
				Logger.Add(e.Message);
				throw;
			}
		}

		/// <summary>
		/// Children are read in the fixed order StoreComponent writes them. The part type comes
		/// from the registry when its title is known under this dll; the same title under another
		/// assembly throws TitleCollisionException; otherwise the file is added and checked again
		/// before ComponentNotFoundException.
		/// </summary>
		private void LoadComponent(XmlNode xcomponent, SimpleDiag.SimpleDiag diag, string fileName)
		{
			string name;
			string dll;
			string version;
			string title;
			XmlNode xn = xcomponent.FirstChild;
			name = xn.InnerText;
			
			XmlNode xdll = xn.NextSibling;
			dll = xdll.InnerText;
			
			XmlNode xtitle = xdll.NextSibling;
			title = xtitle.InnerText;
			
			XmlNode xversion = xtitle.NextSibling;
			version = xversion.InnerText;
			
			IElectronicComponent component;
			// charćk if Title is in allready!!
			if(Components.Instance().HasComponent(dll, title))
			{
				component = Components.Instance().CreateInstance(title);
			}
			else				
			{
				// maybe a different file in the same assembly is loaded...
				if(Components.Instance().HasComponent(title))
				{
					throw new TitleCollisionException("Found a component called " + title + "but it is not in assembly " + Path.GetFileName(dll) );
				}
				else
				{
					// load it, from the program's folder only, whatever folder the file names
					Components.Instance().Add(Path.Combine(Path.GetDirectoryName(typeof(Board).Assembly.Location), Path.GetFileName(dll)));
					if(Components.Instance().HasComponent(dll, title))
					{
						component = Components.Instance().CreateInstance(title);
					}
					else
					{
						throw new ComponentNotFoundException("Could not find component " + title);
					}
				}
			}
			// The version is checked before LoadState so the part never reads state it has
			// refused.
			if(false == component.CanLoadVersion(version))
			{
				throw new IncompatibleException("Component " + title + " can not handle version " + version);
			}
			
			XmlNode xspecifics = xversion.NextSibling;
			// An empty specific element means SaveState gave nothing, so LoadState is not called.
			if(null != xspecifics.FirstChild)
				component.LoadState(xspecifics.FirstChild, fileName);
			
			XmlNode xposition = xspecifics.NextSibling;
			XmlNode xposX = xposition.FirstChild;
			int x;
			if(!int.TryParse(xposX.InnerText, out x))
				throw new InvalidPositionException("X is not numeric");

			XmlNode xposY = xposX.NextSibling;
			int y;
			if(!int.TryParse(xposY.InnerText, out y))
				throw new InvalidPositionException("Y is not numeric");
			
			// Only name and position come from the file; size, painter and snap points come from
			// the part itself.
			DiagramObject dobject = new DiagramObject();
			dobject.Text = name;
			dobject.Dimensions = component.GetSize();
			dobject.Origin = new Point(x, y);
			dobject.Painter = component.GetPainter();
			dobject.Selected = false;
			dobject.SnapPoints = component.GetSnapPoints();
			
			// The part joins the board, which also raises the debuggable event, before its object
			// is added to the diagram.
			AddComponent(component, dobject);
			diag.AddObject(dobject);
		}

		/// <summary>
		/// Parts are added in document order, so their list indices equal the ones written on save,
		/// which LoadWire depends on.
		/// </summary>
		private void LoadComponents(XmlNode xcomponents, SimpleDiag.SimpleDiag diag, string fileName)
		{
			XmlNode xcomponent = xcomponents.FirstChild;
			while(null != xcomponent)
			{
				LoadComponent(xcomponent, diag, fileName);
				xcomponent = xcomponent.NextSibling;
			}
		}

		/// <summary>
		/// The two numbers index the component list directly, and an index out of range throws from
		/// the list. Pin names are turned into indices, and the same index picks the snap point
		/// whose absolute spot the path must meet.
		/// </summary>
		private void LoadWire(XmlNode xwire, SimpleDiag.SimpleDiag diag)
		{
			XmlNode xobject1 = xwire.FirstChild;
			int object1;
			if(!int.TryParse(xobject1.InnerText, out object1))
			{
				throw new InvalidXMLException("object 1 is not numeric");
			}
			XmlNode xobject2 = xobject1.NextSibling;
			int object2;
			if(!int.TryParse(xobject2.InnerText, out object2))
			{
				throw new InvalidXMLException("object 2 is not numeric");
			}

			XmlNode xpin1 = xobject2.NextSibling;
			string pin1 = xpin1.InnerText;
			
			XmlNode xpin2 = xpin1.NextSibling;
			string pin2 = xpin2.InnerText;
			
			BoardComponent bcObject1 = components[object1];
			BoardComponent bcObject2 = components[object2];
			int index1 = 0;
			foreach(Pin pin in bcObject1.component.GetPins())
			{
				if(pin.Name == pin1)
					break;
				++index1;
			}
			// The loop ends at the count only when no pin has that name.
			if(index1 == bcObject1.component.GetPins().Count)
				throw new IncompatibleException("The pin named " + pin1 + " was not found!");
				
			int index2 = 0;
			foreach(Pin pin in bcObject2.component.GetPins())
			{
				if(pin.Name == pin2)
					break;
				++index2;
			}
			if(index2 == bcObject2.component.GetPins().Count)
				throw new IncompatibleException("The pin named " + pin2 + " was not found!");
			
			Pin connectFrom = bcObject1.component.GetPins()[index1];
			Pin connectTo = bcObject2.component.GetPins()[index2];
			Wire w = new Wire();
			
			ConnectPins(connectFrom, w, connectTo);
			
			Point snapPoint1 = bcObject1.component.GetSnapPoints()[index1];
			Point snapPoint2 = bcObject2.component.GetSnapPoints()[index2];
			Point originPoint1 = new Point(bcObject1.diagobject.Origin.X + snapPoint1.X, bcObject1.diagobject.Origin.Y + snapPoint1.Y);
			Point originPoint2 = new Point(bcObject2.diagobject.Origin.X + snapPoint2.X, bcObject2.diagobject.Origin.Y + snapPoint2.Y);
			Line l = new Line();
			
			XmlNode xline = xpin2.NextSibling;
			XmlNode xsegment = xline.FirstChild;
			while(null != xsegment)
			{
				XmlNode xx1 = xsegment.FirstChild;
				int x1;
				if(!int.TryParse(xx1.InnerText, out x1))
				{
					throw new IncompatibleException("x1 is not numeric");
				}
				
				XmlNode xy1 = xx1.NextSibling;
				int y1;
				if(!int.TryParse(xy1.InnerText, out y1))
				{
					throw new IncompatibleException("y1 is not numeric");
				}
				
				XmlNode xx2 = xy1.NextSibling;
				int x2;
				if(!int.TryParse(xx2.InnerText, out x2))
				{
					throw new IncompatibleException("x2 is not numeric");
				}
				
				XmlNode xy2 = xx2.NextSibling;
				int y2;
				if(!int.TryParse(xy2.InnerText, out y2))
				{
					throw new IncompatibleException("y2 is not numeric");
				}
				
				LineSegment ls = new LineSegment();
				ls.p1 = new Point(x1, y1);
				ls.p2 = new Point(x2, y2);
				l.Add(ls);
				
				xsegment = xsegment.NextSibling;
			}
			// A path that starts at pin 1 and ends at pin 2 is used as stored.
			if(originPoint1.X == l.FirstSegment.p1.X && originPoint1.Y == l.FirstSegment.p1.Y &&
			   originPoint2.X == l.LastSegment.p2.X && originPoint2.Y == l.LastSegment.p2.Y)
			{
				l.connectedObject1 = bcObject1.diagobject;
				l.connectedObject2 = bcObject2.diagobject;
				diag.AddLine(l);
			}
			else
			{
				// A stored path may run the other way; the connected objects are then swapped so
				// connectedObject1 still sits at the start of the first segment.
				if(originPoint2.X == l.FirstSegment.p1.X && originPoint2.Y == l.FirstSegment.p1.Y &&
				   originPoint1.X == l.LastSegment.p2.X && originPoint1.Y == l.LastSegment.p2.Y)
				{
					l.connectedObject1 = bcObject2.diagobject;
					l.connectedObject2 = bcObject1.diagobject;
					diag.AddLine(l);
				}
				else
				{
					// The saved path no longer meets the pins: route a new one between them.
					l.segments.Clear();
					// Two segments, first vertical then horizontal: from (10,20) to (50,80) they
					// run (10,20) to (10,80), then (10,80) to (50,80).
					LineSegment ls = new LineSegment();
					ls.p1 = originPoint1;
					ls.p2 = new Point(originPoint1.X, originPoint2.Y);
					l.Add(ls);
					ls.p1 = ls.p2;
					ls.p2 = originPoint2;
					l.Add(ls);
					l.connectedObject1 = bcObject1.diagobject;
					l.connectedObject2 = bcObject2.diagobject;
					diag.AddLine(l);
				}
			}
		}

		private void LoadWires(XmlNode xwires, SimpleDiag.SimpleDiag diag)
		{
			XmlNode xwire = xwires.FirstChild;
			while(null != xwire)
			{
				LoadWire(xwire, diag);
				xwire = xwire.NextSibling;
			}
		}
		
		/// <summary>
		/// The board list and the diagram are emptied first, without disposing the old parts or
		/// raising events. The root must be board, and its children must be doc-version, components
		/// and wires in that order. With XmlResolver null, external resources named in the file are
		/// not fetched. Any failure is logged and rethrown, and parts loaded before the failure
		/// stay on the board.
		/// </summary>
		public void LoadBoard(string filename, SimpleDiag.SimpleDiag diag)
		{
			components.Clear();
			diag.Clear();
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			try
			{
				xml.Load(filename);
				XmlNode xn = xml.DocumentElement;
				if(xn.Name != "board")
					throw new InvalidXMLException("Wrong document element" + xn.Name);
				
				XmlNode xdocVersion = xn.FirstChild;
				if(xdocVersion.Name != "doc-version")
					throw new InvalidXMLException("No <doc-version> found");
				if(xdocVersion.InnerText != "0.1")
					throw new InvalidXMLException("Unsupported document version " + xdocVersion.InnerText);
				
				XmlNode xcomponents = xdocVersion.NextSibling;
				if(xcomponents.Name != "components")
					throw new InvalidXMLException("No <components> found");
				LoadComponents(xcomponents, diag, filename);
				
				XmlNode xwires = xcomponents.NextSibling;
				if(xwires.Name != "wires")
					throw new InvalidXMLException("No <wires> found");
				LoadWires(xwires, diag);
			}
			catch(Exception e)
			{
				Logger.Add(e.Message);
				throw;
			}
		}
		
		/// <summary>
		/// The list position of each entry is the index saved wires use.
		/// </summary>
		List<BoardComponent> components;
		/// <summary>
		/// Raised with the board as sender after an IDebuggable part is added, and before one is
		/// removed.
		/// </summary>
		public EventHandler<DebuggableComponentAddedEventArgs> DebuggableComponentAdded;
		public EventHandler<DebuggableComponentRemovedEventArgs> DebuggableComponentRemoved;
	}
	
	/// <summary>
	/// Carries the debuggable part that was added to the board.
	/// </summary>
	public class DebuggableComponentAddedEventArgs : EventArgs
    {
        public IDebuggable Debuggable { get; private set; }
		public DebuggableComponentAddedEventArgs(IDebuggable Debuggable)
		{
			this.Debuggable = Debuggable;
		}
    }

	/// <summary>
	/// Carries the debuggable part being removed from the board.
	/// </summary>
	public class DebuggableComponentRemovedEventArgs : EventArgs
    {
        public IDebuggable Debuggable { get; private set; }
		public DebuggableComponentRemovedEventArgs(IDebuggable Debuggable)
		{
			this.Debuggable = Debuggable;
		}
    }
}
