using System;
using System.Collections.Generic;
using System.Drawing;

namespace SimpleDiag
{
  /// <summary>
  /// Grafisches Objekt eines Diagramms
  /// </summary>
  public class DiagramObject : Element 
  {
    #region Methoden

    /// <summary>
    /// Konstruktor, setzt grundlegende Eigenschaften
    /// </summary>
    public DiagramObject()
    {
      // Initialise.
      Selected = false;
      SnapPoints = new List<Point>();
      font = new System.Drawing.Font("System", 6, FontStyle.Regular);
      brush = new SolidBrush(Color.Black);
    }

    /// <summary>
    /// Objekt zeichnen
    /// </summary>
    /// <param name="g">Grafikobjekt</param>
    public void Draw(Graphics g)
    {
      // Dimensions must be set before drawing, because only its setter creates the buffer. Painter
      // must also be set.
      Graphics backGraphics = Graphics.FromImage(backBuffer);
      // Clearing to white each time drops the previous painting, so the whole Dimensions rectangle
      // covers the surface as white.
      backGraphics.Clear(Color.White);

      // The painter draws in buffer coordinates starting at (0,0), and gets the selection flag so
      // it can mark selected boxes.
      Painter(backGraphics, Selected);

      g.DrawImage(backBuffer, Origin);

      //Komponente zuletzt, damit ueberlappendes vom Text wieder "geradegezogen" wird, ist wichtig bei selektierten Komponenten
      if (Text != null)
      {
        // The caption sits 10 pixels above the top-left corner. For example, Origin (50,40) puts
        // it at (50,30).
        g.DrawString(Text, font, brush, new Point(Origin.X, Origin.Y - 10));
      }
      backGraphics.Dispose();
    }

    /// <summary>
    /// Zeichne wenn Element gezogen wird
    /// </summary>
    /// <param name="g">aktuelles Graphics-Objekt</param>
    /// <param name="x">X Koordinate der Oberflaeche</param>
    /// <param name="y">Y Koordinate der Oberflaeche</param>
    public void DrawMoving(Graphics g, int x, int y)
    {
      Graphics backGraphics = Graphics.FromImage(backBuffer);
      backGraphics.Clear(Color.White); 

      Painter(backGraphics, Selected);

      // The buffer and its caption are drawn at (x, y). Origin itself is left unchanged while
      // dragging.
      g.DrawImage(backBuffer, x, y);

      //Text immer horizontal verschieben (rechteckige Komponenten)
      if (Text != null)
      {
        g.DrawString(Text, font, brush, new Point(x, y - 10));
      }
      backGraphics.Dispose();
    }
    #endregion

    #region Attribute

    private string m_strText;
    /// <summary>
    /// Text der Komponente (z.B. Name)
    /// </summary>
    public string Text
    {
      get
      {
        return m_strText;
      }
      set
      {
        m_strText = value;
      }
    }

    private Point m_Origin;
    /// <summary>
    /// Linke obere Ecke
    /// </summary>
    public Point Origin
    {
      get
      {
        return m_Origin;
      }
      set
      {
        m_Origin = value;
      }
    }

    private Size _dimensions = new Size();
    /// <summary>
    /// Dimensionen der Komponente
    /// </summary>
    public Size Dimensions
    {
      get
      {
        return _dimensions;
      }
      set
      {
        _dimensions = value;
        // Every new size replaces the buffer, so the painter always gets a bitmap of exactly Width
        // x Height. A zero or negative size makes Bitmap throw.
        backBuffer?.Dispose();
        backBuffer = new Bitmap(_dimensions.Width, _dimensions.Height);
      }
    }

    private List<Point> m_SnapPoints;
    /// <summary>
    /// Liste der SnapPoints, an denen eine Linie angesetzt werden kann
    /// </summary>
    public List<Point> SnapPoints
    {
      get
      {
        return m_SnapPoints;
      }
      set
      {
        m_SnapPoints = value;
      }
    }

    /// <summary>
    /// This keeps its own field, so the flag stored in Element is never used for diagram objects.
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

    private bool m_Selected;

    private ComponentPainter m_Painter;
    /// <summary>
    /// Delegat zum Zeichnen der Komponente
    /// </summary>
    public ComponentPainter Painter
    {
      get
      {
        return m_Painter;
      }
      set
      {
        m_Painter = value;
      }
    }
    Image backBuffer = null;
    Font font;
    Brush brush;

    #endregion
  }
}
