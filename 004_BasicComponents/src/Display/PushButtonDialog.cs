using System.Drawing;
using System.Windows.Forms;

namespace BasicComponents.Display
{
    /// <summary>
    /// Holds the push button closed while the mouse button is down on "Press".
    /// </summary>
    public class PushButtonDialog : Form
    {
        public PushButtonDialog(PushButton pushButton)
        {
            Text = pushButton.GetTitle();
            ClientSize = new Size(200, 80);
            Button press = new Button();
            press.Text = "Press";
            press.Dock = DockStyle.Fill;
            press.MouseDown += delegate { pushButton.IsOpen = false; };
            press.MouseUp += delegate { pushButton.IsOpen = true; };
            Controls.Add(press);
        }
    }
}
