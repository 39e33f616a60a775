/*
 * Wraps a CharacterLcdDisplay as a device. OnRegister creates the control as a 16 by 2 grid with
 * its own colours, and wraps it in a display form. OnUnregister closes and disposes both. The
 * public properties forward to the control and raise PropertyChanged so a bound property view can
 * refresh. Every property except UseExternalDisplay reads the control, so OnRegister must run
 * before them.
 */
using HD44780Lcd.Display;
using HD44780Lcd.Display.Components;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace HD44780Lcd
{
    /// <summary>
    /// Emulated character LCD device: it owns the drawing control and its window, and offers the
    /// LCD's settings as properties.
    /// </summary>
    public partial class HD44780Lcd : INotifyPropertyChanged
    {
        // LCD Display stuff
        private CharacterLcdDisplay screen;
        /// <summary>
        /// Form built around the same screen instance in OnRegister and closed in OnUnregister.
        /// </summary>
        private HD44780LcdDisplayForm displayForm;
        /// <summary>
        /// Backing field for UseExternalDisplay. It is false until OnRegister sets the property to
        /// true.
        /// </summary>
        private bool useExternalDisplay;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so a call from the TextColor
        /// setter raises the event with "TextColor".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Checks for subscribers first, because invoking a null event delegate would throw
            // NullReferenceException.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [Category("HD44780"), Description("Set whether to use provided LCD, or show in a native Windows Form"), DisplayName("Use External Display")]
        public bool UseExternalDisplay
        {
            get
            {
                return useExternalDisplay;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so setting the same value twice
                // notifies once. The colour and cursor setters below notify on every set.
                bool changing = useExternalDisplay != value;
                useExternalDisplay = value;

                if (changing) NotifyPropertyChanged();
            }
        }

        [Category("HD44780"), Description("Number of characters this LCD can display on a single line"), DisplayName(@"LCD Width"), ReadOnly(true)]
        public int LineWidth
        {
            get
            {
                // Reads through to the control, so it throws NullReferenceException before
                // OnRegister creates screen. After OnRegister it reports 16.
                return screen.CharactersX;
            }
        }

        [Category("HD44780"), Description("Number of lines this LCD can display"), DisplayName("LCD Height"), ReadOnly(true)]
        public int LineHeight
        {
            get
            {
                // Same dependency on screen; it reports 2 after OnRegister.
                return screen.CharactersY;
            }
        }

        [Category("HD44780"), Description("Color of LCD text pixels"), DisplayName("Text Color")]
        public System.Drawing.Color TextColor
        {
            get
            {
                return screen.PixelOnColor;
            }
            set
            {
                // The control's colour property does not repaint, so the new colour appears at the
                // screen's next paint.
                screen.PixelOnColor = value;
                NotifyPropertyChanged();
            }
        }

        [Category("HD44780"), Description("Color of LCD background pixels"), DisplayName("Accent Color")]
        public System.Drawing.Color AccentColor
        {
            get
            {
                return screen.PixelOffColor;
            }
            set
            {
                screen.PixelOffColor = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// ReadOnly(true) only blocks editing in a property grid; code can still call this setter.
        /// </summary>
        [Category("HD44780"), Description("Draw the LCD cursor"), DisplayName("Show Cursor"), ReadOnly(true)]
        public bool ShowCursor
        {
            get
            {
                return screen.ShowCursor;
            }
            set
            {
                screen.ShowCursor = value;
                NotifyPropertyChanged();
            }
        }

        [Category("HD44780"), Description("Blink the LCD cursor"), DisplayName("Blinking Cursor"), ReadOnly(true)]
        public bool BlinkCursor
        {
            get
            {
                return screen.BlinkCursor;
            }
            set
            {
                // The control's timer reads this on its next tick, so blinking begins within 500
                // ms.
                screen.BlinkCursor = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Hands over the drawing control only when it is shown inside the host. Otherwise it
        /// returns null; the part's own window shows it either way (see ShowDialog).
        /// </summary>
        public UserControl GetDisplayableDevice()
        {
            if (UseExternalDisplay)
            {
                return screen;
            }
            return null;
        }

        public void OnRegister()
        {
            // A new control starts as 20 by 1 with DisplayOn false; the calls below resize and
            // recolour it.
            screen = new CharacterLcdDisplay();

            // assume 16 x 2 LCD until something else is set.
            screen.SetColumns(16);
            // SetColumns already reallocated the grid with one line; this second allocation
            // produces the final, empty 2 by 16 grid.
            screen.SetLines(2);

            // colors to replicate original monochrome display.
            screen.PixelOnColor = System.Drawing.Color.Aquamarine;
            // These replace the control's constructor defaults for the lit and unlit dot colours.
            screen.PixelOffColor = System.Drawing.Color.DarkOliveGreen;

            // The form gets the same screen instance, so property changes made here show in the
            // form.
            displayForm = new HD44780LcdDisplayForm(this.screen);
            // Changing the field from its default false to true raises PropertyChanged once.
            UseExternalDisplay = true;
        }

        public void OnUnregister()
        {
            // Guards the case where OnUnregister runs without OnRegister, when both fields are
            // still null.
            if (displayForm != null)
            {
                // The form is closed and disposed first. Disposing the screen afterwards also
                // disposes its blink timer through the control's Disposed handler.
                displayForm.Close();
                displayForm.Dispose();
            }

            if (screen != null)
                screen.Dispose();
        }
    }
}
