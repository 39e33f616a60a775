/*
 * Carries a width and height as event data; the private setters mean both values are fixed once
 * the constructor sets them.
 */
using System;

namespace SimpleDiag
{
  public class AreaChangedEventArgs : EventArgs
  {
    #region PublicMembersAndMethods

    public int Width
    {
      get
      {
        return m_Width;
      }
      private set
      {
        m_Width = value;
      }
    }

    public int Height
    {
      get
      {
        return m_Height;
      }
      private set
      {
        m_Height = value;
      }
    }
    #endregion

    #region Consturctor

    /// <summary>
    /// The values are stored without checks, so zero or negative sizes reach handlers unchanged.
    /// </summary>
    public AreaChangedEventArgs(int width, int height)
    {
      Width = width;
      Height = height;
    }
    #endregion

    #region PrivateMembers

    int m_Width;
    int m_Height;

    #endregion
  }
}
