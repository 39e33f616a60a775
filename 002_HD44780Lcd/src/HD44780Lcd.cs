using emulare_core.API;
using HD44780Lcd.Display.Components;
using System.ComponentModel;
using System.Windows.Forms;

namespace HD44780Lcd
{
    /// <summary>
    /// Emulated character LCD device: it owns the drawing control and an optional separate window,
    /// and keeps the pin mapping tables used while the device runs.
    /// </summary>
    public class HD44780Lcd : Device
    {
        // LCD Display stuff
        private CharacterLcdDisplay screen;
        private HD44780LcdDisplayForm displayForm;
        private bool useExternalDisplay;

        // gpio translation matrix.
        private byte[] gpioTranslated;
        private byte[] gpioCopy;

        // gpio mapping. we retrieve these during device start up.
        private byte[] rs;
        private byte[] rw;
        private byte[] e;
        private byte[][] d;
        private byte[] enabledDataBits;

        /// <summary>
        /// The three strings go to the Device base and are passed through unchanged.
        /// </summary>
        public HD44780Lcd() : base("hd44780_lcd", "console_text", "Text based LCD driver") { }

        [Category("HD44780"), Description("Set whether to use provided LCD, or show in a native Windows Form"), DisplayName("Use External Display")]
        public bool UseExternalDisplay
        {
            get
            {
                return useExternalDisplay;
            }
            set
            {
                // Compare before assigning, so that a change notice goes out only when the value
                // really changes.
                bool changing = useExternalDisplay != value;
                useExternalDisplay = value;

                // Skipped when the same value is set again, so rebinding the property grid does
                // not raise a notice.
                if (changing) NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Read-only in the grid. The value comes from the control and changes only through
        /// SetColumns.
        /// </summary>
        [Category("HD44780"), Description("Number of characters this LCD can display on a single line"), DisplayName(@"LCD Width"), ReadOnly(true)]
        public int LineWidth
        {
            get
            {
                return screen.CharactersX;
            }
        }

        [Category("HD44780"), Description("Number of lines this LCD can display"), DisplayName("LCD Height"), ReadOnly(true)]
        public int LineHeight
        {
            get
            {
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
        /// Marked read-only for the grid, but the setter still works from code. Every write raises
        /// a change notice, even if the value is the same.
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
                screen.BlinkCursor = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Hands over the drawing control only when it is shown inside the host. Otherwise it
        /// returns null, and the control is shown in its own window instead (see OnStart).
        /// </summary>
        public override Panel GetDisplayableDevice()
        {
            if (UseExternalDisplay)
            {
                return screen;
            }
            return null;
        }

        public override void OnSave()
        {
        }

        /// <summary>
        /// Order matters here. The screen must exist before the form is built around it, and before
        /// UseExternalDisplay is set, because the colour and size properties read from it.
        /// </summary>
        public override void OnRegister()
        {
            screen = new CharacterLcdDisplay();

            // assume 16 x 2 LCD until something else is set.
            screen.SetColumns(16);
            screen.SetLines(2);

            // colors to replicate original monochrome display.
            screen.PixelOnColor = System.Drawing.Color.Aquamarine;
            screen.PixelOffColor = System.Drawing.Color.DarkOliveGreen;

            // The form wraps this same screen instance, so the colour and cursor settings apply in
            // both places.
            displayForm = new HD44780LcdDisplayForm(this.screen);
            // Going through the property (not the field) raises a change notice, because the field
            // starts out false.
            UseExternalDisplay = true;
        }

        /// <summary>
        /// ProcessProperties runs first, so that any configured values are in place before the
        /// buffers are sized from gpio.
        /// </summary>
        public override void OnStart()
        {
            ProcessProperties();

            // Both buffers match the gpio length. They are reallocated on every start, so their
            // contents never carry over from one run to the next.
            gpioCopy = new byte[gpio.Length];
            gpioTranslated = new byte[gpio.Length];
            // One slot for each of the eight data lines.
            enabledDataBits = new byte[8];

            // The separate window is shown only when the screen is not shown inside the host.
            // OnStop hides it under the same condition.
            if(!UseExternalDisplay) displayForm.Show();
        }

        /// <summary>
        /// Hides the window without disposing it, so a later OnStart can show the same form again.
        /// </summary>
        public override void OnStop()
        {
            if (!UseExternalDisplay) displayForm.Hide();
        }

        /// <summary>
        /// Both objects can still be null if OnRegister never ran. The form is closed before it is
        /// disposed.
        /// </summary>
        public override void OnUnregister()
        {
            if (displayForm != null)
            {
                displayForm.Close();
                displayForm.Dispose();
            }

            if (screen != null)
                screen.Dispose();
        }
    }
}
