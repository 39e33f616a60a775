/*
 * Draws boxes (DiagramObject) and right-angled connector lines on a Windows Forms control, and
 * lets the user drag boxes and draw lines between their snap points with the mouse. Objects sit in
 * a list whose first entry is the topmost. Each line is a list of axis-aligned segments whose
 * first and last points are the snap points it joins. A press on a snap point starts a line, later
 * presses add bends, and a press on a second snap point routes the rest around the boxes and
 * raises LineConnected. Dropping a dragged box sets its new origin and reroutes the lines attached
 * to it, and the events report clicks, deletions, connections and a suggested scroll size to the
 * host.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Media;

namespace SimpleDiag
{
	public class SimpleDiag : System.Windows.Forms.UserControl
	{
		#region event handling
		/// <summary>
		/// Backing delegates for the public events below; the event accessors only combine or
		/// remove handlers here, and each Raise path checks its field for null before invoking it
		/// so an event with no subscribers is skipped.
		/// </summary>
		private EventHandler<DoubleClickedEventArgs> doubleClickHandler;
		private EventHandler<RightClickedEventArgs> rightClickHandler;
		private EventHandler<EnterPressedEventArgs> enterPressedHandler;
		private EventHandler<ObjectDeletedEventArgs> deleteHandler;
		private EventHandler<LineConnectedEventArgs> connectedHandler;
		private EventHandler<LineDisconnectedEventArgs> disconnectedHandler;
		private EventHandler<AreaChangedEventArgs> changedHandler;
		
		#region ObjectDoubleClicked
		/// <summary>
		/// Add/remove handler for ObjectDoubleClicked event.
		/// </summary>
		public event EventHandler<DoubleClickedEventArgs> ObjectDoubleClicked {
			add { doubleClickHandler += value; }
			remove { doubleClickHandler -= value; }
		}
		#endregion
		#region ObjectRightClicked
		/// <summary>
		/// Add/remove handler for ObjectRightClicked event.
		/// </summary>
		public event EventHandler<RightClickedEventArgs> ObjectRightClicked {
			add { rightClickHandler += value; }
			remove { rightClickHandler -= value; }
		}
		#endregion
		#region EnterPressed
		/// <summary>
		/// Add/remove handler for EnterPressed event.
		/// </summary>
		public event EventHandler<EnterPressedEventArgs> ObjectEnterPressed {
			add { enterPressedHandler += value; }
			remove { enterPressedHandler -= value; }
		}
		#endregion
		#region Delete
		///<summary>
		/// Add/remove handler for Delete event.
		///</summary>
		public event EventHandler<ObjectDeletedEventArgs> ObjectDeleted {
			add { deleteHandler += value; }
			remove { deleteHandler -= value; }
		}
		#endregion
		#region LineConnect
		///<summary>
		/// Add/remove handler for LineConnect event.
		///</summary>
		public event EventHandler<LineConnectedEventArgs> LineConnected {
			add { connectedHandler += value; }
			remove { connectedHandler -= value; }
		}
		#endregion
		#region LineDisconnect
		///<summary>
		/// Add/remove handler for LineDisconnect event.
		///</summary>
		public event EventHandler<LineDisconnectedEventArgs> LineDisconnected {
			add { disconnectedHandler += value; }
			remove { disconnectedHandler -= value; }
		}
		#endregion
		#region AreaChange
		///<summary>
		/// Add/remove handler for AreaChange event.
		///</summary>
		public event EventHandler<AreaChangedEventArgs> AreaChanged {
			add { changedHandler += value; }
			remove { changedHandler -= value; }
		}
		#endregion
		#endregion event handling

		#region Constructors & Destructors
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>		
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Constructors & Destructors
		#region Reference Values
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Z-ordered objects: index 0 is the topmost, which GetObjectAtPoint hits first and OnPaint
		/// draws last; BringToFront moves an object to index 0.
		/// </summary>
		private List<DiagramObject> _objects = new List<DiagramObject>();
		/// <summary>
		/// While DrawingLine is true, the line being drawn is the last entry here, because
		/// StartDrawingLine appends it; the cancel paths find it by walking to the end of this
		/// list.
		/// </summary>
		private List<Line> _lines = new List<Line>();
		/// <summary>
		/// Hit boxes for every snap point, in control coordinates, rebuilt by
		/// CalculateSnapRectangles; they keep the positions from the last rebuild, so they do not
		/// follow a box while it is being dragged.
		/// </summary>
		private List<Rectangle> _snapRectangles = new List<Rectangle>();
		/// <summary>
		/// True between the press that starts a line on a snap point and the press that ends it on
		/// another snap point, or until the line is cancelled.
		/// </summary>
		private bool DrawingLine = false;
		/// <summary>
		/// Set when a press has just finished a line, and by OnMouseUp when a box has just been
		/// dropped, so the Click that follows does not change the selection; OnMouseClick clears
		/// both flags.
		/// </summary>
		private bool StoppedDrawingLine = false; 
		private bool StoppedMovingObject = false;
		/// <summary>
		/// Where the pressed box is drawn while the pointer moves: the pointer position minus the
		/// grab offset diffx/diffy.
		/// </summary>
		private int movingImageX;
		private int movingImageY;
		/// <summary>
		/// Pointer position at the last press; OnMouseUp compares it with the release position to
		/// tell a click from a drag.
		/// </summary>
		private int _MsDownX;
		private int _MsDownY;
		private bool _MsDown;
		/// <summary>
		/// The box under the last press, null when the press hit empty space; OnPaint leaves it out
		/// of the normal pass and draws it at movingImageX/Y above everything else.
		/// </summary>
		private DiagramObject _MsObject;
		/// <summary>
		/// Cursor saved at the press on a box and put back when the box is dropped.
		/// </summary>
		private System.Windows.Forms.Cursor SaveCursor;
		/// <summary>
		/// Offset of the press from the pressed box's origin, so the box keeps its grip point while
		/// following the pointer.
		/// </summary>
		private int diffx;
		private int diffy;
		/// <summary>
		/// End of the line drawn so far: the stub end after StartDrawingLine, then each bend added
		/// by DrawLinePart; StopDrawingLine routes from here to the target stub.
		/// </summary>
		private System.Drawing.Point LastDrawPoint;

		/// <summary>
		/// The line being built or rerouted; Connect2Objects, ConnectVertically,
		/// ConnectHorizontally and the Rout methods append their segments to it, so it must be set
		/// before they are called.
		/// </summary>
		private Line DrawLine;

		#endregion Reference Values
		#region constructors and destructor
		public SimpleDiag()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Allows drag-and-drop onto the control; the shown code handles no drag events itself.
			this.AllowDrop = true;
			Audible = true;
		}
		#endregion
		#region event functions & handlers
		#region public event functions
		/// <summary>
		/// Adds a line to be displayed.
		/// </summary>
		/// <param name="line">A line to be visualized</param>
		public void AddLine(Line line)
		{
			// Appends the line as given: it is not routed, not repainted and raises no
			// LineConnected.
			_lines.Add(line);
		}
		/// <summary>
		/// Gets or sets whether the control is audible.
		/// </summary>
		public bool Audible { get; set; }
		#endregion public event functions

		#region private event functions
		/// <summary>
		/// Tests the point against the cached hit boxes, so it reflects object positions as of the
		/// last CalculateSnapRectangles call.
		/// </summary>
		private bool IsAboveSnapPoint(Point p)
		{
			foreach (Rectangle r in _snapRectangles)
				if (InsideRectangle(p, r)) return true;

			return false;
		}

		/// <summary>
		/// Turns each object's origin-relative snap points into control coordinates and stores a
		/// box around each one. Must run again after any object is added, removed or moved, or snap
		/// hits use stale positions.
		/// </summary>
		private void CalculateSnapRectangles()
		{
			_snapRectangles.Clear();
			foreach (DiagramObject obj in _objects)
				foreach (Point p in obj.SnapPoints)
				{
					Point realSnapPoint = new Point(obj.Origin.X+p.X,
						obj.Origin.Y+p.Y);
					// A 4x4 Rectangle tested with the inclusive InsideRectangle covers five pixels
					// each way: a snap point at (100,50) accepts X 98..102 and Y 48..52.
					Rectangle rect = new Rectangle(realSnapPoint.X-2,
						realSnapPoint.Y-2,4,4);
					_snapRectangles.Add(rect);
				}
		}

		/// <summary>
		/// Finds which edge of its object the snap point near (x,y) lies on; the checks run in
		/// order, so a snap point at the top-left corner counts as Left.
		/// </summary>
		private Direction GetSnapDirection(int x, int y)
		{
			Point realSnapPoint = GetRealSnapPoint(x,y);
			DiagramObject obj = GetObjectAtPoint(realSnapPoint);

			if (obj.Origin.X == realSnapPoint.X)
				return Direction.Left;

			if (obj.Origin.Y == realSnapPoint.Y)
				return Direction.Up;

			// Right means the last pixel column of the object: for origin X 10 and width 80 that
			// is X 89. A point on neither the left, top nor right edge is taken to be on the
			// bottom.
			if (obj.Origin.X + obj.Dimensions.Width - 1 == realSnapPoint.X)
				return Direction.Right;

			return Direction.Down;
		}

		/// <summary>
		/// Computes snap positions from the current object origins instead of the cached boxes,
		/// using the same five-pixel tolerance, and returns the first match in list order.
		/// </summary>
		private Point GetRealSnapPoint(int x, int y)
		{
			foreach (DiagramObject obj in _objects)
				foreach (Point p in obj.SnapPoints)
				{
					Point realSnapPoint = new Point(obj.Origin.X+p.X,
						obj.Origin.Y+p.Y);
					Rectangle rect = new Rectangle(realSnapPoint.X-2,
						realSnapPoint.Y-2,4,4);
					if (InsideRectangle(new Point(x,y),rect)) 
						return realSnapPoint;
				}
			// (0,0) is returned when no snap point is near (x,y).
			return new Point(0,0);
		}

		/// <summary>
		/// Finds the largest right and bottom extent over all objects and over every endpoint of
		/// every line segment.
		/// </summary>
		private Point GetMaxFillPoint()
		{
			int maxx = -1;
			int maxy = -1;

			foreach (DiagramObject obj in _objects)
			{
				if (obj.Origin.X + obj.Dimensions.Width > maxx)
					maxx = obj.Origin.X + obj.Dimensions.Width;
				if (obj.Origin.Y + obj.Dimensions.Height > maxy)
					maxy = obj.Origin.Y + obj.Dimensions.Height;
			}
			foreach (Line l in _lines)
			{
				foreach (LineSegment ls in l.segments)
				{
					if (ls.p1.X > maxx) maxx = ls.p1.X;
					if (ls.p2.X > maxx) maxx = ls.p2.X;
					if (ls.p1.Y > maxy) maxy = ls.p1.Y;
					if (ls.p2.Y > maxy) maxy = ls.p2.Y;
				}
			}
			// -1 only remains when nothing was found, so an empty diagram gives (0,0).
			if (maxx == -1) maxx = 0;
			if (maxy == -1) maxy = 0;

			return new Point(maxx,maxy);
		}

		/// <summary>
		/// Asks the host to resize the scroll area: the wanted size is the content extent plus 500
		/// pixels each way. If content reaches (300,200) and AutoScrollMinSize is not already
		/// 800x700, AreaChanged carries 800 and 700. The control does not set AutoScrollMinSize
		/// itself here.
		/// </summary>
		private void UpdateMiniSize()
		{
			Point max = GetMaxFillPoint();
			// Comparing with the current AutoScrollMinSize keeps the event from firing while the
			// wanted size is unchanged.
			if (max.X+500 != this.AutoScrollMinSize.Width || max.Y+500 != this.AutoScrollMinSize.Height)
			{
				if (changedHandler != null)
					changedHandler(this,new AreaChangedEventArgs(max.X+500,max.Y+500));
			}
		}

		/// <summary>
		/// Length of the straight stub leaving a snap point: 11 pixels plus 3 for every snap point
		/// on the same edge listed before it in obj.SnapPoints. For the third left-edge snap point,
		/// with two earlier ones on the left, the stub is 11+3+3 = 17, so lines from neighbouring
		/// snap points leave at different distances.
		/// </summary>
		private int GetConnectionLength(DiagramObject obj, Point snapPoint)
		{
			int length = 11;
			Direction dir = GetSnapDirection(snapPoint.X,snapPoint.Y);
			foreach (Point p in obj.SnapPoints)
			{
				if (SamePoint(new Point(obj.Origin.X + p.X, obj.Origin.Y+p.Y),snapPoint))
					return length;
				// Snap points that come after snapPoint in the list are never reached, since the
				// loop returns on the match.
				if (GetSnapDirection(obj.Origin.X + p.X,obj.Origin.Y+p.Y) ==
					dir) length+=3;
			}
			return length;
		}

		private bool SamePoint(Point p, Point q)
		{
			return p.X == q.X && p.Y == q.Y;
		}

		/// <summary>
		/// The event reports each end as a snap point relative to its object's origin: the line's
		/// first point minus object1's origin and its last point minus object2's origin.
		/// </summary>
		private void RaiseLineConnect(Line l)
		{
			if (connectedHandler != null)
			{
				Point snapPoint1 = new Point(l.FirstSegment.p1.X - l.connectedObject1.Origin.X,
					l.FirstSegment.p1.Y - l.connectedObject1.Origin.Y);
				Point snapPoint2 = new Point(l.LastSegment.p2.X - l.connectedObject2.Origin.X,
					l.LastSegment.p2.Y - l.connectedObject2.Origin.Y);
				connectedHandler(this,new LineConnectedEventArgs(l.connectedObject1,snapPoint1,l.connectedObject2,snapPoint2));
			}
		}
        
		/// <summary>
		/// Same conversion as RaiseLineConnect, reported before the caller removes the line.
		/// </summary>
		private void RaiseLineDisconnect(Line l)
		{
			if (disconnectedHandler != null)
			{
				Point snapPoint1 = new Point(l.FirstSegment.p1.X - l.connectedObject1.Origin.X,
					l.FirstSegment.p1.Y - l.connectedObject1.Origin.Y);
				Point snapPoint2 = new Point(l.LastSegment.p2.X - l.connectedObject2.Origin.X,
					l.LastSegment.p2.Y - l.connectedObject2.Origin.Y);
				disconnectedHandler(this,new LineDisconnectedEventArgs(l.connectedObject1,snapPoint1,l.connectedObject2,snapPoint2));
			}
		}
		/// <summary>
		/// Adds a DiagramObject to be rendered.
		/// </summary>
		/// <param name="obj">A DiagramObject</param>
		public void AddObject(DiagramObject obj)
		{
			// The new object goes to the end of the list, which is the bottom of the stacking
			// order.
			_objects.Add(obj);
			Invalidate(new Rectangle(obj.Origin.X, obj.Origin.Y,
				obj.Dimensions.Width,obj.Dimensions.Height));
			// Refreshes snap hit boxes so the new object's snap points can start or end lines,
			// then updates the suggested scroll size.
			CalculateSnapRectangles();
			UpdateMiniSize();
		}
		/// <summary>
		/// Removes an object from the collection to be rendered.
		/// </summary>
		/// <param name="obj">The DiagramObject to be removed.</param>
		public void RemoveObject(DiagramObject obj)
		{
			// Removes every line touching obj, raising LineDisconnected for each, then removes the
			// object and raises ObjectDeleted. Removing from a List inside foreach would break the
			// enumeration, so each pass removes one line, breaks out and starts again; the loop
			// stops after a pass that finds none.
			bool end;
			//first remove all the associated lines
			do{
				end = false;
				foreach (Line l in _lines)
					if (l.connectedObject1 == obj)
					{
						RaiseLineDisconnect(l);
						_lines.Remove(l);
						end = true;
						break;
					}
					else if (l.connectedObject2 == obj)
					{
						RaiseLineDisconnect(l);
						_lines.Remove(l);
						end = true;
						break;
					}
			}while(end);
			//then remove the object
			_objects.Remove(obj);
			// The whole control is invalidated because removed lines may lie anywhere, not just
			// inside the object's bounds.
			Invalidate();
			CalculateSnapRectangles();
			UpdateMiniSize();
			// ObjectDeleted is raised last, after the object, its lines and the snap boxes are
			// already gone.
			if (deleteHandler != null)
			{
				deleteHandler(this,new ObjectDeletedEventArgs(obj));
			}
		}
		#endregion private event functions

		#region overridden event functions & handlers
		/// <summary>
		/// Paints in three layers: all lines, then all objects except the pressed one from bottom
		/// to top, then the pressed one at its moving position. Lines therefore run under boxes,
		/// and a dragged box floats above all others.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			#region draw lines
			foreach (Line l in _lines)
				l.Draw(e.Graphics);
			#endregion draw lines

			#region draw objects
			/* Objects must be drawn in reverse order because the first item in the list
			 * should be interpreted as the topmost */
			Stack<DiagramObject> stack = new Stack<DiagramObject>();
			// Pushing in list order and popping reverses it, so index 0, the topmost, is drawn
			// last.
			foreach (DiagramObject obj in _objects)
				if (obj != _MsObject) stack.Push(obj);

			while (stack.Count != 0) stack.Pop().Draw(e.Graphics);
			#endregion
			
			#region draw MsObject
			// Before the pointer moves the moving position equals the origin, so a pressed but
			// unmoved box is simply drawn on top in place.
			if (_MsObject != null)
			{
				_MsObject.DrawMoving(e.Graphics, movingImageX, movingImageY);
			}
			#endregion draw MsObject
		}

		/// <summary>
		/// Inclusive on all four sides; Rectangle.Right and Bottom are one past the last pixel, so
		/// a point one pixel beyond an object's width still counts as inside.
		/// </summary>
		private bool InsideRectangle(Point p, Rectangle r)
		{
			return p.X >= r.Left && p.X <= r.Right && p.Y >= r.Top && p.Y <= r.Bottom;
		}
		
		/// <summary>
		/// Returns the first object in list order whose bounds contain the point, which is the
		/// topmost; null when none does.
		/// </summary>
		private DiagramObject GetObjectAtPoint(Point p)
		{
			foreach (DiagramObject obj in _objects)
			{
				Rectangle rect = new Rectangle(obj.Origin.X,obj.Origin.Y,obj.Dimensions.Width,obj.Dimensions.Height);
				if (InsideRectangle(p, rect))
					return obj;
			}
			return null;
		}
			
		/// <summary>
		/// Returns the first line in list order for which Line.ContaintsPoint is true, or null.
		/// </summary>
		private Line GetLineAtPoint(Point p)
		{
			foreach (Line l in _lines)
			{
				if (l.ContaintsPoint(p))
					return l;
			}
			return null;
		}

		/// <summary>
		/// Moves obj to index 0 so it is drawn last and hit first.
		/// </summary>
		private void BringToFront(DiagramObject obj)
		{
			_objects.Remove(obj);
			_objects.Insert(0, obj);
		}

		/// <summary>
		/// Bounding-box test using Rectangle.IntersectsWith, where edges that only touch do not
		/// count as intersecting.
		/// </summary>
		private bool Intersects(DiagramObject obj1, DiagramObject obj2)
		{
			Rectangle rect1 = new Rectangle(obj1.Origin.X,obj1.Origin.Y,obj1.Dimensions.Width,obj1.Dimensions.Height);
			Rectangle rect2 = new Rectangle(obj2.Origin.X,obj2.Origin.Y,obj2.Dimensions.Width,obj2.Dimensions.Height);
			return rect1.IntersectsWith(rect2);
		}

		/// <summary>
		/// True when some object earlier in the list, i.e. above obj, overlaps it; the walk stops
		/// at obj, since anything after it lies underneath.
		/// </summary>
		private bool IsUnderneath(DiagramObject obj)
		{
			foreach (DiagramObject o in _objects)
			{
				if (o == obj) return false;
				if (Intersects(o, obj)) return true;
			}
			return false;
		}

		/// <summary>
		/// Deselects all objects.
		/// </summary>
		public void Deselect()
		{
			// Clears the flag on every object and line and repaints the whole control.
			foreach (DiagramObject obj in _objects)
				obj.Selected = false;
			foreach (Line line in _lines)
				line.Selected = false;
			Invalidate();
		}
		/// <summary>
		/// Selects an element, deselects all others.
		/// </summary>
		/// <param name="e">An Element</param>
		public void Select(Element e)
		{
			// Deselect already queued a repaint, and painting happens later, so the new selection
			// set here is what gets drawn.
			Deselect();
			e.Selected = true;
		}
		/// <summary>
		/// Returns the selected element. Returns null if none is selected.
		/// </summary>
		/// <returns>An element, null if none is selected.</returns>
		public Element GetSelected()
		{
			// Objects are searched before lines, so when both hold a selection the object is
			// returned.
			DiagramObject obj = GetSelectedObject();
			if (obj == null) return GetSelectedLine();
			return obj;
		}
		/// <summary>
		/// Returns the selected diagramobject. Returns null if none is selected.
		/// </summary>
		/// <returns>A diagramobject, null if none is selected.</returns>
		public DiagramObject GetSelectedObject()
		{
			foreach (DiagramObject obj in _objects)
				if (obj.Selected) return obj;
			return null;
		}
		/// <summary>
		/// Returns the selected line. Returns null if none is selected.
		/// </summary>
		/// <returns>A line, null if none is selected.</returns>
		public Line GetSelectedLine()
		{
			foreach (Line line in _lines)
				if (line.Selected) return line;
			return null;
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// The double-click ends the press: a window the handler opens may take the mouse-up,
			// and the box must not move when the press is released there.
			_MsDown = false;
			_MsObject = null;
			if (doubleClickHandler != null)
			{
				DiagramObject obj = GetObjectAtPoint(new Point(e.X,e.Y));
				if (obj != null)
				{
					doubleClickHandler(this, new DoubleClickedEventArgs(obj));
				}
			}
			base.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// WinForms raises Click after MouseDown and MouseUp, so the Stopped flags set there tell
		/// this handler that the press just ended a line or dropped a box.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) //select objects
			{
				DiagramObject obj = GetObjectAtPoint(new Point(e.X,e.Y));
				if (obj != null)
				{
					// A click on a covered object raises it to the top before any selection
					// change.
					if (IsUnderneath(obj))
					{
						BringToFront(obj);
					}
					// Selection is skipped when the click only finished a line or a drag, so those
					// gestures do not select the box they ended on.
					if (!(DrawingLine || StoppedDrawingLine) && !StoppedMovingObject) 
						Select(obj);
					Invalidate();
				}
				else
				{
					// In empty space a plain click selects a line under the pointer or clears the
					// selection; after a finished line or drag it always clears it.
					if (!(DrawingLine || StoppedDrawingLine) && !StoppedMovingObject) 
					{
						Line l = GetLineAtPoint(new Point(e.X,e.Y));
						if (l != null) Select(l);
						else Deselect();
					}
					else 
					{
						Deselect();
					}
					Invalidate();
				}
			}
			else if (e.Button == MouseButtons.Right) //diagram object right-clicked
			{
				// Right-click raises ObjectRightClicked only over an object, passing the pointer
				// position in control coordinates.
				if (rightClickHandler != null)
				{
					DiagramObject obj = GetObjectAtPoint(new Point(e.X,e.Y));
					if (obj != null)
					{
						rightClickHandler(this, new RightClickedEventArgs(obj,new Point(e.X,e.Y)));
					}
				}
			}
			base.OnMouseClick(e);
			// The flags affect only the one Click that follows their gesture, so they are cleared
			// here for the next press.
			StoppedDrawingLine = false;
			StoppedMovingObject = false;
		}

		/// <summary>
		/// Records the press, picks up any box under it for dragging, and drives line drawing: a
		/// press on a snap point starts or finishes a line, and any other press adds a bend to a
		/// line in progress.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{	//remember point
			_MsDownX = e.X;
			_MsDownY = e.Y;
			_MsDown = true;

			// Null when the press is on empty space; OnMouseMove and OnMouseUp drag only when this
			// is set.
			_MsObject = GetObjectAtPoint(new Point(_MsDownX,_MsDownY));

			if (_MsObject != null)
			{
				SaveCursor = this.Cursor;				
				// Grab offset: pressing at (120,80) on a box at (100,60) gives (20,20).
				diffx = _MsDownX - _MsObject.Origin.X;
				diffy = _MsDownY - _MsObject.Origin.Y;
				// Until the pointer moves, the pressed box is drawn where it stands.
				movingImageX = _MsObject.Origin.X;
				movingImageY = _MsObject.Origin.Y;

				// A press on a box body away from any snap point cancels a line in progress: the
				// last line in the list, which StartDrawingLine appended, is discarded.
				if (DrawingLine && !IsAboveSnapPoint(new Point(e.X, e.Y)))
				{
					Line l = null;
					// The loop only leaves l holding the final list entry.
					foreach (Line line in _lines)
						l = line;
					_lines.Remove(l);
					DrawingLine = false;
					this.Cursor = Cursors.Arrow;
				}
			}

			// A snap point hit finishes the current line, or starts a new one when none is in
			// progress.
			if (IsAboveSnapPoint(new Point(e.X, e.Y)))
			{
				if (DrawingLine)
				{
					StopDrawingLine(e.X,e.Y);
					StoppedDrawingLine = true;
				}
				else
				{
					StartDrawingLine(e.X,e.Y);
				}
			}
			else  
			{
				// Off a snap point and off any box, the press becomes a bend point of the line in
				// progress.
				if (DrawingLine)
				{
					DrawLinePart(e.X,e.Y);
				}
			}

			base.OnMouseDown(e);
		}

		/// <summary>
		/// Moves the pressed box's image with the pointer, or sets the cursor to a cross over a
		/// snap point and an arrow elsewhere.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			
			if (_MsDown && _MsObject != null)
			{
				// Starting to drag a box cancels a line in progress, removing it as Escape does.
				if (DrawingLine)
				{
					Line l = null;
					foreach (Line line in _lines)
						l = line;
					_lines.Remove(l);
					DrawingLine = false;
					this.Cursor = Cursors.Arrow;
					Invalidate();
				}
                
				this.Cursor = Cursors.Hand;
				// Moving position = pointer minus grab offset; with offset (20,20) and pointer at
				// (200,150) the box image is drawn at (180,130).
				movingImageX = e.X-diffx;
				movingImageY = e.Y-diffy;
				// prevX at -10000 means no earlier frame of this drag, so the stale area to erase
				// is the box at its origin; afterwards it is the previous moving position.
				if (prevX != -10000)
				{
					this.Invalidate(new Rectangle(prevX,prevY,
						_MsObject.Dimensions.Width,_MsObject.Dimensions.Height));
				}
				else
				{
					this.Invalidate(new Rectangle(
						_MsObject.Origin.X,
						_MsObject.Origin.Y,
						_MsObject.Dimensions.Width,
						_MsObject.Dimensions.Height));
				}
				// Repaints the new position too; only these two box-sized areas are invalidated
				// for each move.
				this.Invalidate(new Rectangle(movingImageX, movingImageY,
					_MsObject.Dimensions.Width, _MsObject.Dimensions.Height));
				prevX = movingImageX;
				prevY = movingImageY;
			}
			else 
			{
				
				if (IsAboveSnapPoint(new Point(e.X,e.Y)))
				{
					this.Cursor = Cursors.Cross;
				}
				else
				{
					if (DrawingLine) this.Cursor = Cursors.Arrow;
					else this.Cursor = Cursors.Arrow;
				}
			}
			base.OnMouseMove(e);
		}
		/// <summary>
		/// Last position the moving image was drawn at; -10000 marks no previous frame and is put
		/// back when a drag ends.
		/// </summary>
		private int prevX = -10000;
		private int prevY = -10000;

		/// <summary>
		/// Drops a dragged box and ends the press. The box is moved only when the release point
		/// differs from the press point, so a plain click never shifts it.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_MsDownX != e.X || _MsDownY != e.Y)
			{
				/*Move only if the mouse is moved,
				to get correct execution sequence for events when the mouse is clicked
				and not when it is moved */
				if (_MsObject != null)
				{
					{
						// Recomputes the grab offset from the press point; the new origin keeps
						// the grab point under the release position, e.g. release at (200,150)
						// with offset (20,20) gives origin (180,130).
						int x = _MsDownX-_MsObject.Origin.X;
						int y = _MsDownY-_MsObject.Origin.Y;

						Point oldOrigin = _MsObject.Origin;
						
						//change origin to match mouse position
						_MsObject.Origin = new Point(e.X-x,e.Y-y);
						Invalidate();
						this.Cursor = SaveCursor;
						prevX = -10000;
						// Tells the Click that follows not to change the selection.
						StoppedMovingObject = true;
						// The new origin must already be set here, because rerouting looks up snap
						// points from current object positions; the old origin lets it work out
						// where each attached end sat on the box.
						ReconnectLines(_MsObject,oldOrigin);	
					}
				}
			}

			// Ends the press whether or not anything moved.
			_MsDown = false;
			_MsObject = null;
			// Snap hit boxes are rebuilt after every release, since a drag may have moved an
			// object's snap points.
			CalculateSnapRectangles();
			UpdateMiniSize();
			base.OnMouseUp(e);
		}
		/// <summary>
		/// Removes the selected element.
		/// </summary>
		public void RemoveSelected()
		{
			// A selected object takes precedence and is removed along with its lines; otherwise a
			// selected line alone is removed after its LineDisconnected event.
			DiagramObject obj = GetSelectedObject();
			if (obj != null) RemoveObject(obj);
			else 
			{
				Line l = GetSelectedLine();
				if (l != null)
				{
					RaiseLineDisconnect(l);
					_lines.Remove(l);
				}
			}

			Invalidate();
			
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape cancels a line in progress, removing the unfinished last line; with no line
			// in progress it clears the selection.
			if (e.KeyCode == Keys.Escape)
			{
				if (DrawingLine)
				{
					Line l = null;
					foreach (Line line in _lines)
						l = line;
					_lines.Remove(l);
					DrawingLine = false;
					this.Cursor = Cursors.Arrow;
					Invalidate();
				}
				else Deselect();
			}
			else if (e.KeyCode == Keys.Delete)
			{
				// A line in progress is dropped first, as Escape does; it connects nothing yet.
				if (DrawingLine) OnKeyDown(new KeyEventArgs(Keys.Escape));
				RemoveSelected();
			}
			else if (e.KeyCode == Keys.Return)
			{
				// Enter raises ObjectEnterPressed for the selected object; a selected line gets no
				// event.
				DiagramObject obj = GetSelectedObject();
				if (obj != null)
				{
					if (enterPressedHandler != null)
					{
						enterPressedHandler(this, new EnterPressedEventArgs(obj));
					}
				}
			}
			else if (e.KeyCode == Keys.F5) //hotkey for refresh
			{
				// F5 only repaints the whole control.
				Invalidate();
			}
			
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Begins a line at the snap point near (x,y): the first segment is a stub leaving the box
		/// outward, perpendicular to its edge, and later bends continue from the stub's end. For a
		/// left-edge snap point at (100,50) with stub length 11, the stub runs to (89,50).
		/// </summary>
		private void StartDrawingLine(int x, int y)
		{
			Point realSnapPoint = GetRealSnapPoint(x,y);
			Point startPoint = new Point(0,0);
			
			DrawLine = new Line();
			DrawLine.connectedObject1 = GetObjectAtPoint(realSnapPoint);
			Direction dir = GetSnapDirection(x,y);
			LineSegment l = new LineSegment();
			// Stub length depends on the snap point's position among others on the same edge, so
			// neighbouring lines do not share a stub.
			int connLength = GetConnectionLength(DrawLine.connectedObject1,realSnapPoint);
			switch (dir)
			{
				case Direction.Left:
					startPoint = new Point(realSnapPoint.X - connLength, realSnapPoint.Y);
					break;
				case Direction.Right:
					startPoint = new Point(realSnapPoint.X + connLength, realSnapPoint.Y);
					break;
				case Direction.Up:
					startPoint = new Point(realSnapPoint.X, realSnapPoint.Y - connLength);
					break;
				case Direction.Down:
					startPoint = new Point(realSnapPoint.X, realSnapPoint.Y + connLength);
					break;
			}
			this.Cursor = Cursors.Arrow;
			DrawingLine = true;
			LastDrawPoint = startPoint;
			// The line is added to _lines at once so it paints while being drawn; because it is
			// last, the cancel paths can find and remove it.
			_lines.Add(DrawLine);
			l.p1 = realSnapPoint;
			l.p2 = startPoint;
			DrawLine.Add(l);
		}

		/// <summary>
		/// Tests whether the axis-aligned segment p1-p2 touches obj. Either endpoint inside the
		/// bounds counts; otherwise a vertical segment counts when its X lies within the object's
		/// width and the object's top edge lies within its Y range, and a horizontal one likewise
		/// with the left edge and the X range.
		/// </summary>
		private bool CrossesLine(DiagramObject obj, Point p1, Point p2)
		{
			if (InsideRectangle(p1, new Rectangle(obj.Origin, obj.Dimensions)) ||
				InsideRectangle(p2, new Rectangle(obj.Origin, obj.Dimensions)))
				return true;
			// Same X means a vertical segment; any other pair of points is treated as horizontal.
			if (p1.X == p2.X)
			{
				int y1;
				int y2;
				if (p1.Y < p2.Y) 
				{
					y1 = p1.Y;
					y2 = p2.Y;
				}
				else 
				{
					y2 = p1.Y;
					y1 = p2.Y;
				}
				// Example: a box at (100,60) size 50x40 and a vertical segment at X 120 from Y 0
				// to Y 200: X 120 is within 100..150 and top 60 is within 0..200, so it crosses.
				if (obj.Origin.X <= p1.X && p1.X <= obj.Origin.X+obj.Dimensions.Width)
				{
					return (obj.Origin.Y >= y1 && obj.Origin.Y <= y2);
				}
			}
			else
			{
				int x1;
				int x2;
				if (p1.X < p2.X) 
				{
					x1 = p1.X;
					x2 = p2.X;
				}
				else 
				{
					x2 = p1.X;
					x1 = p2.X;
				}
				if (obj.Origin.Y <= p1.Y && p1.Y <= obj.Origin.Y+obj.Dimensions.Height)
				{
					return (obj.Origin.X >= x1 && obj.Origin.X <= x2);
				}
			}
			return false;
		}

		/// <summary>
		/// Adds a detour around obj through a horizontal lane: up or down from LastDrawPoint to the
		/// lane, across to x, then to y. The lane is 10 pixels beyond the box plus the value taken
		/// from NumberIterator.Next.
		/// </summary>
		private void RoutHorizontal(int x, int y, DiagramObject obj)
		{
			LineSegment ls;
			int middleY;
			int iteration = NumberIterator.Next;
			// When the target y is below the last point, the lane runs above the box's top;
			// otherwise below its bottom.
			if (LastDrawPoint.Y < y) // LastDrawPoint is above snappoint
			{
				middleY = obj.Origin.Y-10-iteration;
			}
			else 
			{
				middleY = obj.Origin.Y+obj.Dimensions.Height+10+iteration;
			}
			ls = new LineSegment();
			ls.p1 = LastDrawPoint;
			ls.p2 = new Point(LastDrawPoint.X,middleY);
			DrawLine.Add(ls);
			ls = new LineSegment();
			ls.p1 = new Point(LastDrawPoint.X, middleY);
			ls.p2 = new Point(x, middleY);
			DrawLine.Add(ls);
			ls = new LineSegment();
			ls.p1 = new Point(x, middleY);
			ls.p2 = new Point(x,y);
			DrawLine.Add(ls);
		}

		/// <summary>
		/// Mirror of RoutHorizontal with a vertical lane placed left or right of obj; the three
		/// segments go across to the lane, along it to y, then across to x.
		/// </summary>
		private void RoutVertical(int x, int y, DiagramObject obj)
		{
			LineSegment ls;
			int middleX;
			int iteration = NumberIterator.Next;
			// When the target x lies right of the last point the lane runs left of the box,
			// otherwise right of it.
			if (LastDrawPoint.X < x) // LastDrawPoint is left of snappoint
			{
				middleX = obj.Origin.X-10-iteration;
			}
			else 
			{
				middleX = obj.Origin.X+obj.Dimensions.Width+10+iteration;
			}
			ls = new LineSegment();
			ls.p1 = LastDrawPoint;
			ls.p2 = new Point(middleX,LastDrawPoint.Y);
			DrawLine.Add(ls);
			ls = new LineSegment();
			ls.p1 = new Point(middleX, LastDrawPoint.Y);
			ls.p2 = new Point(middleX, y);
			DrawLine.Add(ls);
			ls = new LineSegment();
			ls.p1 = new Point(middleX, y);
			ls.p2 = new Point(x,y);
			DrawLine.Add(ls);
		}

		/// <summary>
		/// Extends the line in progress from LastDrawPoint to the bend (x,y) with right-angled
		/// segments, checking only the start object. It first tries going vertical then horizontal,
		/// then horizontal then vertical, and falls back to a three-segment detour around the box
		/// when both elbows cross it.
		/// </summary>
		private void DrawLinePart(int x, int y)
		{
			LineSegment ls;

			// First choice: the elbow through the corner (LastDrawPoint.X, y).
			if (CrossesLine(DrawLine.connectedObject1, LastDrawPoint, new Point(LastDrawPoint.X, y)) ||
				CrossesLine(DrawLine.connectedObject1, new Point(LastDrawPoint.X,y), new Point(x,y)))
			{
				// Second choice: the elbow through the corner (x, LastDrawPoint.Y).
				if (CrossesLine(DrawLine.connectedObject1, LastDrawPoint, new Point(x, LastDrawPoint.Y)) ||
					CrossesLine(DrawLine.connectedObject1, new Point(x,LastDrawPoint.Y), new Point(x,y)))
				{
					// Both elbows cross the box: when both ends are at or right of its left edge
					// the detour uses a vertical lane, otherwise a horizontal lane.
					if (x >= DrawLine.connectedObject1.Origin.X &&
						LastDrawPoint.X >= DrawLine.connectedObject1.Origin.X)
					{
						RoutVertical(x,y,DrawLine.connectedObject1);
					}
					else 
					{
						RoutHorizontal(x,y,DrawLine.connectedObject1);
						
					}
				}
				else
				{
					ls = new LineSegment();
					ls.p1 = LastDrawPoint;
					ls.p2 = new Point(x,LastDrawPoint.Y);
					DrawLine.Add(ls);
					ls = new LineSegment();
					ls.p1 = new Point(x,LastDrawPoint.Y);
					ls.p2 = new Point(x,y);
					DrawLine.Add(ls);
				}
			}
			else
			{
				ls = new LineSegment();
				ls.p1 = LastDrawPoint;
				ls.p2 = new Point(LastDrawPoint.X,y);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(LastDrawPoint.X,y);
				ls.p2 = new Point(x,y);
				DrawLine.Add(ls);
			}
			
			// The bend becomes the starting point for the next bend or for the final routing in
			// StopDrawingLine.
			LastDrawPoint = new Point(x,y);
			Invalidate();
		}

		/// <summary>
		/// True when the two boxes share some horizontal range, that is, one's left edge falls
		/// inside the other's span [X, X+Width). Boxes at X 10 width 100 and at X 60 share columns;
		/// a box at X 110 does not.
		/// </summary>
		private bool ObjectsOnTop(DiagramObject obj1, DiagramObject obj2)
		{
			if (obj1.Origin.X >= obj2.Origin.X && obj1.Origin.X < obj2.Origin.X+obj2.Dimensions.Width ||
				obj2.Origin.X >= obj1.Origin.X && obj2.Origin.X < obj1.Origin.X+obj1.Dimensions.Width)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Routes between boxes that share columns with three segments. When p.Y lies outside both
		/// boxes' vertical spans, the route takes a vertical lane 10 pixels beyond the outer left
		/// or right side of both boxes, whichever is nearer to p.X, shifted further out by
		/// NumberIterator.Next. Otherwise it takes a horizontal lane between the boxes.
		/// </summary>
		private void ConnectVertically(DiagramObject object1, DiagramObject object2, Point p, Point q)
		{
			// Inclusive test of p.Y against each box's vertical span.
			bool ybetweenobjects = p.Y >= object1.Origin.Y && p.Y <= object1.Origin.Y+object1.Dimensions.Height || 
				p.Y >= object2.Origin.Y && p.Y <= object2.Origin.Y+object2.Dimensions.Height;
			
			LineSegment ls;
			int xpos, posx1, posx2,ypos,distanceToPoint1, distanceToPoint2, height;
			if (!ybetweenobjects)
			{
				// find the position of the side of the wall that is nearest to the snappoint 
				posx1 = object1.Origin.X;
				// posx1 becomes the leftmost left edge of the two boxes and posx2 the rightmost
				// right edge, each then moved 10 pixels outward.
				if (posx1 > object2.Origin.X) posx1 = object2.Origin.X;
				posx1 = posx1-10;
				posx2 = object1.Origin.X+object1.Dimensions.Width;
				if (posx2 < object2.Origin.X+object2.Dimensions.Width) 
					posx2 = object2.Origin.X+object2.Dimensions.Width;
				posx2 = posx2+10;
				distanceToPoint1 = Math.Abs(posx1-p.X);
				distanceToPoint2 = Math.Abs(posx2-p.X);
				if (distanceToPoint1 < distanceToPoint2)
				{
					xpos = posx1-NumberIterator.Next;
				}
				else 
				{
					xpos = posx2+NumberIterator.Next;
				}
				//first point to just over the first object first
				ls = new LineSegment();
				// Segments run p to the lane, along the lane to q's Y, then to q.
				ls.p1 = p;
				ls.p2 = new Point(xpos, p.Y);
				DrawLine.Add(ls);
				// draw over the objects
				ls = new LineSegment();
				ls.p1 = new Point(xpos, p.Y);
				ls.p2 = new Point(xpos, q.Y);
				DrawLine.Add(ls);
				// last bit to the second object
				ls = new LineSegment();
				ls.p1 = new Point(xpos, q.Y);
				ls.p2 = q;
				DrawLine.Add(ls);
			}
			else
			{
				// object1.Y is above object2.Y
				if (object1.Origin.Y < object2.Origin.Y)
				{
					// Lane Y from the boxes' tops: object1 at Y 0 with height 50 and object2 at Y
					// 200 give height 250 and ypos = 200 - 125 - n, where n is the value from
					// NumberIterator.Next.
					height = object2.Origin.Y - object1.Origin.Y + object1.Dimensions.Height;
					ypos = object2.Origin.Y - height/2 - NumberIterator.Next;
				}
				else // object2.Y is over object1.Y
				{
					height = object1.Origin.Y - object2.Origin.Y + object2.Dimensions.Height;
					ypos = object1.Origin.Y - height/2 + NumberIterator.Next;
				}
				
				// With a gap above 10 the route goes vertically from p to the lane, across to q.X,
				// then down or up to q.
				if (height > 10)
				{
					ls = new LineSegment();
					ls.p1 = p;
					ls.p2 = new Point(p.X,ypos);
					DrawLine.Add(ls);
					ls = new LineSegment();
					ls.p1 = new Point(p.X, ypos);
					ls.p2 = new Point(q.X,ypos);
					DrawLine.Add(ls);
					ls = new LineSegment();
					ls.p1 = new Point(q.X, ypos);
					ls.p2 = new Point(q.X,q.Y);
					DrawLine.Add(ls);
				}
				else
				{
					// For a small gap the lane sits 10 pixels above object1's top, used only when
					// object1 is the higher box.
					if (object1.Origin.Y < object2.Origin.Y)
					{
						ls = new LineSegment();
						ls.p1 = p;
						ls.p2 = new Point(p.X, object1.Origin.Y-10);
						DrawLine.Add(ls);
						ls = new LineSegment();
						ls.p1 = new Point(p.X,object1.Origin.Y-10);
						ls.p2 = new Point(q.X,object1.Origin.Y-10);
						DrawLine.Add(ls);
						ls = new LineSegment();
						ls.p1 = new Point(q.X,object1.Origin.Y-10);
						ls.p2 = q;
						DrawLine.Add(ls);
					}
				}
			}
		}

		/// <summary>
		/// Routes between boxes that do not share columns with three segments, choosing between a
		/// vertical lane (when p.Y lies outside both boxes' vertical spans) and a horizontal lane.
		/// Both lane positions come from the boxes' origins and one shared NumberIterator.Next
		/// value read at entry.
		/// </summary>
		private void ConnectHorizontally(DiagramObject object1, DiagramObject object2, Point p, Point q)
		{
			LineSegment ls;
			int iteration = NumberIterator.Next;
			// Despite its name this tests p.Y, inclusively, against each box's vertical span.
			bool xbetweenobjects = p.Y >= object1.Origin.Y && p.Y <= object1.Origin.Y+object1.Dimensions.Height ||
				p.Y >= object2.Origin.Y && p.Y <= object2.Origin.Y+object2.Dimensions.Height;
			
			int xpos, height, posy1, posy2, ypos,distanceToPoint1, distanceToPoint2, width;
			if (!xbetweenobjects)
			{
				// Vertical lane X: object1 at X 100 with width 50 and object2 at X 300 give width
				// 250 and xpos = 300 - 125 - n.
				if (object1.Origin.X < object2.Origin.X)
				{
					width = object2.Origin.X - object1.Origin.X + object1.Dimensions.Width;
					xpos = object2.Origin.X - width/2 - iteration;
				}
				else // object2.X is to the left of object1.X
				{
					width = object1.Origin.X - object2.Origin.X + object2.Dimensions.Width;
					xpos = object1.Origin.X - width/2 - iteration;
				}
				#region draw around the object on the side nearest to the snap point
				// When that width is below 10 the lane moves outside both boxes, 10 pixels beyond
				// the outer left or right side.
				if (width < 10)
				{
					posy1 = object1.Origin.X;
					if (posy1 > object2.Origin.X) posy1 = object2.Origin.X;
					posy2 = object1.Origin.X+object1.Dimensions.Width;
					if (posy2 < object2.Origin.X+object2.Dimensions.Width) 
						posy2 = object2.Origin.X+object2.Dimensions.Width;
					posy1 = posy1-10;
					posy2 = posy2+10;
					distanceToPoint1 = Math.Abs(posy2-p.X);
					distanceToPoint2 = Math.Abs(posy1-p.X);
					// The left lane is used when p.X is at least as close to the right lane as to
					// the left one and the left lane lies at X 10 or more; otherwise the right
					// lane.
					if (distanceToPoint1 <= distanceToPoint2 && posy1 >= 10)
					{
						xpos = posy1-iteration;
					}
					else 
					{
						xpos = posy2+iteration;
					}
				}
				#endregion draw around the object
				ls = new LineSegment();
				ls.p1 = p;
				ls.p2 = new Point(xpos,p.Y);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(xpos, p.Y);
				ls.p2 = new Point(xpos, q.Y);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(xpos, q.Y);
				ls.p2 = new Point(q.X, q.Y);
				DrawLine.Add(ls);
			}
			else
			{
				// Horizontal lane Y from the boxes' tops, computed as in ConnectVertically but
				// always subtracting the iteration value.
				if (object1.Origin.Y < object2.Origin.Y)
				{
					height = object2.Origin.Y - object1.Origin.Y + object1.Dimensions.Height;
					ypos = object2.Origin.Y - height/2 - iteration;
				}
				else // object2.Y is above object1.Y
				{
					height = object1.Origin.Y - object2.Origin.Y + object2.Dimensions.Height;
					ypos = object1.Origin.Y - height/2 - iteration;
				}
				#region draw around object if distance is too small
				// Only a height below 2 moves the lane outside both boxes, with the same
				// left/right-style choice applied to Y.
				if (height < 2)
				{
					posy1 = object1.Origin.Y;
					if (posy1 > object2.Origin.Y) posy1 = object2.Origin.Y;
					posy2 = object1.Origin.Y+object1.Dimensions.Height;
					if (posy2 < object2.Origin.Y+object2.Dimensions.Height) 
						posy2 = object2.Origin.Y+object2.Dimensions.Height;
					posy1 = posy1-10;
					posy2 = posy2+10;
					distanceToPoint1 = Math.Abs(posy2-p.Y);
					distanceToPoint2 = Math.Abs(posy1-p.Y);
					// Lane choice mirrors the vertical case: the upper lane when p.Y is at least
					// as close to the lower lane and the upper lane lies at Y 10 or more.
					if (distanceToPoint1 <= distanceToPoint2 && posy1 >= 10)
					{
						ypos = posy1-iteration;
					}
					else 
					{
						ypos = posy2+iteration;
					}
				}
				#endregion draw around object if distance is too small
				ls = new LineSegment();
				ls.p1 = p;
				ls.p2 = new Point(p.X,ypos);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(p.X, ypos);
				ls.p2 = new Point(q.X,ypos);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(q.X,ypos);
				ls.p2 = new Point(q.X,q.Y);
				DrawLine.Add(ls);
			}
		}

		/// <summary>
		/// Joins stub end p (on object1's side) to stub end q (on object2's side) by appending to
		/// DrawLine, which the caller must point at the right line first. A two-segment elbow is
		/// preferred, through (p.X,q.Y) and then through (q.X,p.Y), each only if none of its
		/// segments crosses either box; otherwise a three-segment route is chosen.
		/// </summary>
		public void Connect2Objects(Point p, Point q, DiagramObject object1, DiagramObject object2)
		{
			LineSegment ls;
			// All four tests must pass: both segments of the elbow against both boxes.
			if (!CrossesLine(object1, p, new Point(p.X,q.Y)) &&
				!CrossesLine(object2, p ,new Point(p.X,q.Y)) &&
				!CrossesLine(object1, new Point(p.X,q.Y),q) &&
				!CrossesLine(object2, new Point(p.X,q.Y),q))
			{
				ls = new LineSegment();
				ls.p1 = p;
				ls.p2 = new Point(p.X,q.Y);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(p.X,q.Y);
				ls.p2 = q;
				DrawLine.Add(ls);
			}
			else if (!CrossesLine(object1, p, new Point(q.X,p.Y)) &&
				!CrossesLine(object2, p, new Point(q.X,p.Y)) &&
				!CrossesLine(object1, new Point(q.X,p.Y),q) &&
				!CrossesLine(object2, new Point(q.X,p.Y),q))
			{
				ls = new LineSegment();
				ls.p1 = p;
				ls.p2 = new Point(q.X,p.Y);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(q.X,p.Y);
				ls.p2 = q;
				DrawLine.Add(ls);
			}
			else
			{
				// Boxes sharing columns get a vertical route; otherwise ConnectHorizontally is
				// called, with the boxes and points swapped in the second branch so that object2
				// and q are passed first.
				if (ObjectsOnTop(object1, object2))
				{
					ConnectVertically(object1,object2,p,q);
				}
				else if (object1.Origin.Y < object2.Origin.Y+object2.Dimensions.Height)
					ConnectHorizontally(object1,object2,p,q);
				else if (object2.Origin.Y < object1.Origin.Y+object1.Dimensions.Height)
					ConnectHorizontally(object2,object1,q,p);
				else //objects are completely seperated so q.X==p.X
				{
					ConnectHorizontally(object1,object2,p,q);
				}
			}
		}

		/// <summary>
		/// Tests whether any corner pixel of either box lies inside the other, each corner taken at
		/// Width-1 and Height-1 and checked with the inclusive InsideRectangle.
		/// </summary>
		private bool ObjectsOverlap(DiagramObject obj1, DiagramObject obj2)
		{
			Rectangle r1 = new Rectangle(obj1.Origin, obj1.Dimensions);
			Rectangle r2 = new Rectangle(obj2.Origin, obj2.Dimensions);
			// Corners of obj1 against obj2, then corners of obj2 against obj1, so a box fully
			// inside the other is caught either way.
			if (InsideRectangle(obj1.Origin, r2)) return true;
			if (InsideRectangle(new Point(obj1.Origin.X+obj1.Dimensions.Width-1,obj1.Origin.Y),r2)) return true;
			if (InsideRectangle(new Point(obj1.Origin.X+obj1.Dimensions.Width-1,obj1.Origin.Y+obj1.Dimensions.Height-1),r2)) return true;
			if (InsideRectangle(new Point(obj1.Origin.X,obj1.Origin.Y+obj1.Dimensions.Height-1),r2)) return true;
			if (InsideRectangle(obj2.Origin, r1)) return true;
			if (InsideRectangle(new Point(obj2.Origin.X+obj2.Dimensions.Width-1,obj2.Origin.Y),r1)) return true;
			if (InsideRectangle(new Point(obj2.Origin.X+obj2.Dimensions.Width-1,obj2.Origin.Y+obj2.Dimensions.Height-1),r1)) return true;
			if (InsideRectangle(new Point(obj2.Origin.X,obj2.Origin.Y+obj2.Dimensions.Height-1),r1)) return true;
			return false;
		}

		/// <summary>
		/// A snap point counts as used when any line starts or ends exactly on it. The line in
		/// progress is in _lines, so its own starting snap point also counts as used.
		/// </summary>
		private bool SnapPointAlreadyUsed(Point snapPoint)
		{
			foreach (Line l in _lines)
			{
				LineSegment ls = l.FirstSegment;
				if (SamePoint(ls.p1, snapPoint))
					return true;
				ls = l.LastSegment;
				if (SamePoint(ls.p2, snapPoint))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Finishes the line in progress at the snap point near (x,y): adds the stub for the target
		/// box, routes from LastDrawPoint to that stub, adds the stub-to-snap segment, merges
		/// collinear runs and raises LineConnected.
		/// </summary>
		private void StopDrawingLine(int x, int y)
		{
			Point realSnapPoint = GetRealSnapPoint(x,y);
			// On a used snap point the control beeps and returns with the line still in progress,
			// so the user can pick another snap point.
			if (SnapPointAlreadyUsed(realSnapPoint))
			{
				SystemSounds.Beep.Play();
				return;
			}
			Point startPoint = new Point(0,0);
			LineSegment ls;
			
			// Although named startPoint below, that point is the end of the target box's stub.
			DrawLine.connectedObject2 = GetObjectAtPoint(realSnapPoint);
			int connLength = GetConnectionLength(DrawLine.connectedObject2,realSnapPoint);
			// Same stub rule as StartDrawingLine: the snap point's edge sets the direction and
			// GetConnectionLength sets the distance.
			switch (GetSnapDirection(x,y))
			{
				case Direction.Left:
					startPoint = new Point(realSnapPoint.X - connLength, realSnapPoint.Y);
					break;
				case Direction.Right:
					startPoint = new Point(realSnapPoint.X + connLength, realSnapPoint.Y);
					break;
				case Direction.Up:
					startPoint = new Point(realSnapPoint.X, realSnapPoint.Y - connLength);
					break;
				case Direction.Down:
					startPoint = new Point(realSnapPoint.X, realSnapPoint.Y + connLength);
					break;
			}
			//if ObjectsOverlap don't draw as you would normaly
			if (ObjectsOverlap(DrawLine.connectedObject1, DrawLine.connectedObject2))
			{
				// Overlapping boxes skip Connect2Objects and join with a plain elbow: vertical to
				// the stub's Y, then horizontal to the stub.
				ls = new LineSegment();
				ls.p1 = LastDrawPoint;
				ls.p2 = new Point(LastDrawPoint.X, startPoint.Y);
				DrawLine.Add(ls);
				ls = new LineSegment();
				ls.p1 = new Point(LastDrawPoint.X,startPoint.Y); 
				ls.p2 = new Point(startPoint.X, startPoint.Y);
				DrawLine.Add(ls);
			}
			else
			{
				// The start box here is the line's source box even when LastDrawPoint is a later
				// bend.
				Connect2Objects(LastDrawPoint, startPoint, DrawLine.connectedObject1, DrawLine.connectedObject2);
			}
          
			// The line always ends exactly on the target snap point, which SnapPointAlreadyUsed
			// and the event arguments rely on.
			ls = new LineSegment();
			ls.p1 = startPoint;
			ls.p2 = realSnapPoint;
			DrawLine.Add(ls);
			// Merging runs before the event so handlers see the final segment list.
			FilterSpikes(DrawLine);
			this.Cursor = Cursors.Arrow;
			Invalidate();
			UpdateMiniSize();
			// Cleared before raising the event so that a handler sees no line in progress.
			DrawingLine = false;

			RaiseLineConnect(DrawLine);
		}

		/// <summary>
		/// Rebuilds each line attached to obj after obj moved from origin. The moved end keeps its
		/// offset from the box's origin, gets a new stub, and is routed by Connect2Objects to the
		/// fixed end's last bend, then merged by FilterSpikes.
		/// </summary>
		private void ReconnectLines(DiagramObject obj, Point origin)
		{
			LineSegment ls1, ls2, ls3;
			Point start, end;
			Point startPoint = new Point(0,0);
			Point endPoint = new Point(0,0);
			int connLength;
			Direction dir;
			int diffx, diffy;

			//look for all lines connected to obj and recalculate them

			foreach (Line l in _lines)
			{
				//try connectedOject1;
				if (l.connectedObject1 == obj)
				{
					// A line whose both ends are on obj takes only this branch, so its far end
					// keeps its stored coordinates.
					ls1 = l.FirstSegment;
					ls2 = l.LastSegment;
					// Offset of the start from the old origin: old origin (100,60) and start
					// (100,80) give (0,20), so a new origin of (180,130) puts the start at
					// (180,150).
					diffx = ls1.p1.X-origin.X;
					diffy = ls1.p1.Y-origin.Y;
					start = new Point(obj.Origin.X + diffx, obj.Origin.Y+diffy);
					end = ls2.p2;
					dir = GetSnapDirection(start.X,start.Y);
					connLength = GetConnectionLength(l.connectedObject1,start);
					switch(dir)
					{
						case Direction.Left:
							startPoint = new Point(start.X - connLength, start.Y);
							break;
						case Direction.Right:
							startPoint = new Point(start.X + connLength, start.Y);
							break;
						case Direction.Up:
							startPoint = new Point(start.X, start.Y - connLength);
							break;
						case Direction.Down:
							startPoint = new Point(start.X, start.Y + connLength);
							break;
					}
                   
					// The fixed end keeps its last segment: the route now ends where that segment
					// started and the last segment is reused unchanged.
					endPoint = ls2.p1;
                  
					// Connect2Objects appends to DrawLine, so the field is pointed at this line
					// and its segments are cleared before rebuilding.
					DrawLine = l;
					DrawLine.segments.Clear();
					ls3 = new LineSegment();
					ls3.p1 = start;
					ls3.p2 = startPoint;
					DrawLine.segments.Add(ls3);
					Connect2Objects(startPoint,endPoint,l.connectedObject1,
						l.connectedObject2);
					ls3 = new LineSegment();
					ls3.p1 = endPoint;
					ls3.p2 = end;
					DrawLine.segments.Add(ls3);
					FilterSpikes(DrawLine);
				}
				else if (l.connectedObject2 == obj)
				{
					// Mirror of the branch above for the line's end: the end is shifted with the
					// box, the start and its first segment are kept.
					ls1 = l.FirstSegment;
					ls2 = l.LastSegment;
					diffx = ls2.p2.X-origin.X;
					diffy = ls2.p2.Y-origin.Y;
					end = new Point(obj.Origin.X + diffx, obj.Origin.Y+diffy);
					start = ls1.p1;
					dir = GetSnapDirection(end.X,end.Y);
					connLength = GetConnectionLength(l.connectedObject2,end);
					switch(dir)
					{
						case Direction.Left:
							endPoint = new Point(end.X - connLength, end.Y);
							break;
						case Direction.Right:
							endPoint = new Point(end.X + connLength, end.Y);
							break;
						case Direction.Up:
							endPoint = new Point(end.X, end.Y - connLength);
							break;
						case Direction.Down:
							endPoint = new Point(end.X, end.Y + connLength);
							break;
					}
                   
					startPoint = ls1.p2;
                  
					DrawLine = l;
					DrawLine.segments.Clear();
					ls3 = new LineSegment();
					ls3.p1 = start;
					ls3.p2 = startPoint;
					DrawLine.segments.Add(ls3);
					Connect2Objects(startPoint,endPoint,l.connectedObject1,
						l.connectedObject2);
					ls3 = new LineSegment();
					ls3.p1 = endPoint;
					ls3.p2 = end;
					DrawLine.segments.Add(ls3);
					FilterSpikes(DrawLine);
				}
				// Runs for every line, attached or not, so the suggested scroll size reflects each
				// rerouted line.
				UpdateMiniSize();
			}
			return;
		}

		/// <summary>
		/// Invalidates an object, causes it to be repainted.
		/// </summary>
		/// <param name="obj">The object to repaint.</param>
		public void InvalidateObject(DiagramObject obj)
		{
			// Repaints only the object's bounds; lines attached to it are not included.
			this.Invalidate(new Rectangle(obj.Origin,obj.Dimensions));
		}

		/// <summary>
		/// Gets returns the line from a snappoint.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="snapPoint">The snappoint on the object from which the line originates.</param>
		/// <returns>The line if a line originated from that point, null if there is no such line.</returns>
		public Line GetLineFromSnapPoint(DiagramObject obj, Point snapPoint)
		{
			// snapPoint must be in control coordinates, since it is compared with stored segment
			// endpoints, not the object-relative points that LineConnected carries.
			foreach (Line l in _lines)
			{
				// The first line in list order that starts on object1 at snapPoint, or ends on
				// object2 at snapPoint, is returned.
				if (l.connectedObject1 == obj && SamePoint(l.FirstSegment.p1, snapPoint))
				{
					return l;
				}
				else if (l.connectedObject2 == obj && SamePoint(l.LastSegment.p2, snapPoint))
				{
					return l;
				}
			}
			return null;
		}
		/// <summary>
		/// Removes all diagram objects and lines.
		/// </summary>
		public void Clear()
		{
			// A line in progress is dropped first, as Escape does.
			if (DrawingLine)
			{
				Line l = null;
				foreach (Line line in _lines)
					l = line;
				_lines.Remove(l);
				DrawingLine = false;
				this.Cursor = Cursors.Arrow;
				Invalidate();
			}
			Deselect();
			_MsObject = null;
			// Objects and lines are dropped without raising LineDisconnected or ObjectDeleted, and
			// the suggested scroll size is not updated.
			_objects.Clear();
			_lines.Clear();
			CalculateSnapRectangles();
		}
		/// <summary>
		/// Returns whether any of the objects contained by this diagram
		/// has a specific text.
		/// </summary>
		/// <param name="text">A string.</param>
		/// <returns>True if any object has text, false otherwise.</returns>
		public bool HasObjectWitText(string text)
		{
			// Uses string equality, so the match is exact and case-sensitive.
			foreach (DiagramObject obj in _objects)
				if (obj.Text == text) return true;
			return false;
		}
		#endregion overridden event functions & method
		#endregion event functions & handlers

		/// <summary>
		/// Merges each run of consecutive segments with the same orientation into one segment from
		/// the run's first start to its last end. Vertical then vertical back, (0,0)-(0,10)
		/// followed by (0,10)-(0,4), becomes (0,0)-(0,4), removing the spike. A segment whose
		/// endpoints share X, including one of zero length, counts as vertical.
		/// </summary>
		private void FilterSpikes(Line l)
		{
			Orientation lastOrientation, newOrientation;
			List<LineSegment> newSegments = new List<LineSegment>();
			LineSegment lastSegment;
			// The first segment seeds the current run; the loop starts at index 1.
			lastOrientation = (l.FirstSegment.p1.X == l.FirstSegment.p2.X) ?
				Orientation.Vertical : Orientation.Horizontal;
			lastSegment = l.FirstSegment;
			for (int i = 1; i < l.segments.Count; i++)
			{
				newOrientation = (l.segments[i].p1.X == l.segments[i].p2.X) ?
			    	Orientation.Vertical : Orientation.Horizontal;
				// Same orientation extends the current run to this segment's end; a change closes
				// the run and starts a new one.
				if (lastOrientation == newOrientation)
				{
					lastSegment.p2 = l.segments[i].p2;
				}
				else 
				{
					newSegments.Add(lastSegment);
					lastSegment = l.segments[i];
				}
					
				lastOrientation = newOrientation;
			}
			// The last open run is not added inside the loop, so it is added here before the list
			// is replaced.
			newSegments.Add(lastSegment);
			l.segments = newSegments;
			
        }
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
