/*
 * Holds a component painting delegate and a four-way direction enum.
 */
using System.Drawing;

namespace SimpleDiag
{
    public delegate void ComponentPainter(Graphics g, bool selected);

    public enum Direction { Left, Right, Up, Down };
}
