/*
 * Declares data types for diagram events: a two-point line segment, a static counter that cycles
 * through even numbers, and EventArgs subclasses that hand the affected DiagramObject to handlers.
 * Right-click arguments add a point, and line connect and disconnect arguments carry two objects,
 * each paired with its snap point. Every argument class takes its values in the constructor and
 * has private setters, so handlers can read the values but not change them.
 */
using System;
using System.Drawing;

namespace SimpleDiag
{
    //Structures

    public struct LineSegment
    {
        /// <summary>
        /// Backing fields for p1 and p2; a default LineSegment has both at Point.Empty (0,0).
        /// </summary>
        Point u, v;

        public Point p1
        { get { return u; } set { u = value; } }
        public Point p2
        { get { return v; } set { v = value; } }

    }

    //Classes

    class NumberIterator
    {
        /// <summary>
        /// Static, so one sequence is shared by every caller in the process.
        /// </summary>
        static int next = 0;

        public static int Next 
        {
            // Adds 2 before returning and resets at 10, so reads starting from 0 give 2, 4, 6, 8,
            // 0, 2 and so on; 10 is never returned.
            get { next += 2; if (next == 10) next = 0; return next; }
        }
    }

    public class DoubleClickedEventArgs : EventArgs
    {
        public DiagramObject _object { get; private set; }

        public DoubleClickedEventArgs(DiagramObject _object)
        {
            this._object = _object;
        }
    }

    public class EnterPressedEventArgs : EventArgs
    {
        public DiagramObject _object { get; private set; }

        public EnterPressedEventArgs(DiagramObject _object)
        {
            this._object = _object;
        }
    }

    public class RightClickedEventArgs : EventArgs
    {
        public DiagramObject _object { get; private set; }

        /// <summary>
        /// Point passed in by whoever raised the right click, stored as given.
        /// </summary>
        public Point Place { get; private set; }

        public RightClickedEventArgs(DiagramObject _object, Point Place)
        {
            this._object = _object;
            this.Place = Place;
        }
    }

    public class ObjectDeletedEventArgs : EventArgs
    {
        public DiagramObject _object { get; private set; }

        public ObjectDeletedEventArgs(DiagramObject _object)
        {
            this._object = _object;
        }
    }

    public class LineConnectedEventArgs : EventArgs
    {
        private DiagramObject object1;
        private DiagramObject object2;
        private Point snapPoint1;
        private Point snapPoint2;

        public DiagramObject Object1
        {
            get { return object1; }
            private set { object1 = value; }
        }

        public DiagramObject Object2
        {
            get { return object2; }
            private set { object2 = value; }
        }

        public Point SnapPoint1
        {
            get { return snapPoint1; }
            private set { snapPoint1 = value; }
        }

        public Point SnapPoint2
        {
            get { return snapPoint2; }
            private set { snapPoint2 = value; }
        }

        /// <summary>
        /// Arguments alternate object and snap point: object1 goes with snapPoint1 and object2 with
        /// snapPoint2, and the properties keep them as these two pairs.
        /// </summary>
        public LineConnectedEventArgs(DiagramObject object1, Point snapPoint1, DiagramObject object2, Point snapPoint2)
        {
            this.Object1 = object1;
            this.Object2 = object2;
            this.SnapPoint1 = snapPoint1;
            this.SnapPoint2 = snapPoint2;
        }
    }

    public class LineDisconnectedEventArgs : EventArgs
    {
        private DiagramObject object1;
        private DiagramObject object2;
        private Point snapPoint1;
        private Point snapPoint2;

        public DiagramObject Object1
        {
            get { return object1; }
            private set { object1 = value; }
        }

        public DiagramObject Object2
        {
            get { return object2; }
            private set { object2 = value; }
        }

        public Point SnapPoint1
        {
            get { return snapPoint1; }
            private set { snapPoint1 = value; }
        }

        public Point SnapPoint2
        {
            get { return snapPoint2; }
            private set { snapPoint2 = value; }
        }

        /// <summary>
        /// Same pairing as LineConnectedEventArgs: each object stays matched with the snap point
        /// passed after it.
        /// </summary>
        public LineDisconnectedEventArgs(DiagramObject object1, Point snapPoint1, DiagramObject object2, Point snapPoint2)
        {
            this.Object1 = object1;
            this.Object2 = object2;
            this.SnapPoint1 = snapPoint1;
            this.SnapPoint2 = snapPoint2;
        }
    }
}
