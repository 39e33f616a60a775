using System;
using System.Collections.Generic;
using System.Drawing;

namespace SimpleDiag
{
  /// <summary>
  /// Linie, bestehend aus Segmenten
  /// </summary>
  public class Line : Element 
  {
    /// <summary>
    /// Konstruktor
    /// legt einige Eigenschaften fest
    /// </summary>
    public Line()
    {
      // The segment list is public and can be changed directly. Add and Remove only forward to it.
      segments = new List<LineSegment>();
      Selected = false;
      SelectedColor = Color.Red;
      NormalColor = Color.Blue;
    }

    #region Attribute

    public List<LineSegment> segments;  //Die Liste der Segmente

    public Color SelectedColor;     //Farbe, wenn Linie selektiert ist
    public Color NormalColor;		    //Farbe, wenn Linie nicht selektiert ist

    private bool m_Selected;

    /// <summary>
    /// Linien koennen mit diesen Objekten verbunden sein
    /// </summary>
    public DiagramObject connectedObject1, connectedObject2;

    /// <summary>
    /// Linie wurde selektiert
    /// </summary>
    public override bool Selected
    {
      get
      {
        return m_Selected;
      }
      set
      {
        m_Selected = value;
      }
    }

    /// <summary>
    /// Erstes Segment der Linie zurueckliefern
    /// </summary>
    public LineSegment FirstSegment
    {
      get
      {
        // With no segments this returns a freshly constructed LineSegment, never null.
        LineSegment ret = new LineSegment();
        foreach (LineSegment l in segments)
        {
          ret = l;
          break;
        }
        return ret;
      }
    }

    /// <summary>
    /// Letztes Segment der Linie zurueckliefern
    /// </summary>
    public LineSegment LastSegment
    {
      get
      {
        // Walks the whole list to reach the last segment in list order. An empty list gives a
        // fresh LineSegment.
        LineSegment ret = new LineSegment();
        foreach (LineSegment l in segments)
        {
          ret = l;
        }
        return ret;
      }
    }


    #endregion
    #region Methoden

    /// <summary>
    /// Neues Segment hinzufuegen
    /// </summary>
    /// <param name="segment">LineSegment</param>
    public void Add(LineSegment segment)
    {
      segments.Add(segment);
    }

    /// <summary>
    /// Segment entfernen
    /// </summary>
    /// <param name="segment">zu entfernendes Segment</param>
    public void Remove(LineSegment segment)
    {
      segments.Remove(segment);
    }

    /// <summary>
    /// Enthaelt die Linie den Punkt?
    /// </summary>
    /// <param name="p">zu aeberpruefender Punkt</param>
    /// <returns>True wenn enthalten, False wenn nicht</returns>
    public bool ContaintsPoint(Point p)
    {
      foreach (LineSegment seg in segments)
      {
        // A segment with equal Y values counts as horizontal. Every other segment is tested as
        // vertical, using p1.X only.
        if (seg.p1.Y == seg.p2.Y)
        {
          // The hit tolerance is 3 pixels across the segment, inclusive. A segment at Y=100
          // matches points with Y from 97 to 103, but there is no tolerance along its length.
          if ((seg.p1.Y >= (p.Y - 3) && seg.p1.Y <= (p.Y + 3) ))
          {
            int x1 = seg.p1.X;
            int x2 = seg.p2.X;

            // Endpoints may be stored in either order, so they are sorted before the range test.
            if (x1 > x2)
            {
              int tmp = x1;
              x1 = x2;
              x2 = tmp;
            }

            if (p.X >= x1 && p.X <= x2)
            {
              return true;
            }
          }
        }
        else
        {
          if ((seg.p1.X >= (p.X - 3) && seg.p1.X <= (p.X + 3)))
          {
            int y1 = seg.p1.Y;
            int y2 = seg.p2.Y;

            if (y1 > y2)
            {
              int tmp = y1;
              y1 = y2;
              y2 = tmp;
            }

            if (p.Y >= y1 && p.Y <= y2)
            {
              return true;
            }
          }
        }
      }

      return false;
    }
 
    /// <summary>
    /// Linie zeichnen
    /// </summary>
    /// <param name="g">Grafikobjekt</param>
    public void Draw(Graphics g)
    {
      foreach (LineSegment segment in segments)
      {
        // The colour is picked from Selected on every draw, so toggling selection only needs a
        // redraw.
        using (SolidBrush b = new SolidBrush(this.Selected ? this.SelectedColor : this.NormalColor))
        using (Pen p = new Pen(b))
          g.DrawLine(p, segment.p1, segment.p2);
      }
    }
    #endregion
  }
}
