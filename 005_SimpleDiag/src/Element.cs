using System;
using System.Windows.Forms;

namespace SimpleDiag
{
  /// <summary>
  /// Base of everything on the diagram. Selected is virtual, and both subclasses override it with a
  /// field of their own.
  /// </summary>
  public abstract class Element 
  {

    #region Elementeigenschaften

    /// <summary>
    /// Hilfsdaten, frei für die Applikation verwendbar
    /// </summary>
    public Object Tag;

    private bool b_selected;

    /// <summary>
    /// Objekt selektiert?
    /// </summary>
    public virtual bool Selected 
    { 
      get
      { 
        return b_selected;
      } 
      set
      {
        b_selected = value;
      }
    }

    #endregion
  }
}
