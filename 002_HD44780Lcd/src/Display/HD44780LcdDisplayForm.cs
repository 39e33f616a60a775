using System.Windows.Forms;
using HD44780Lcd.Display.Components;

namespace HD44780Lcd.Display
{
    /// <summary>
    /// The LCD's window around the part's screen. Closing it only hides it, so the text stays
    /// for the next time it is shown.
    /// </summary>
    public class HD44780LcdDisplayForm : Form
    {
        public HD44780LcdDisplayForm(CharacterLcdDisplay screen)
        {
            Text = "HD44780 LCD";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new System.Drawing.Size(290, 90);
            screen.Dock = DockStyle.Fill;
            Controls.Add(screen);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
