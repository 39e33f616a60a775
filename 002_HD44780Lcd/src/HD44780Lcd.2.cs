/*
 * Presents the LCD as a part for the emulare host: it hands out the pins, snap points, category
 * and two embedded bitmaps, and shows the display window on request. The constructor links the
 * pins to an HD44780LcdController, which feeds a CharacterLcdController that draws on screen.
 * Dispose undoes the registration done in the constructor.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using emulare;
using HD44780Lcd.Display;
using HD44780Lcd.Controller;


namespace HD44780Lcd {
    public partial class HD44780Lcd : ElectronicComponent {        
        private HD44780Pins pins = new HD44780Pins();
        /// <summary>
        /// Holds 11 points, as many as the pins GetPins returns; GetSnapPoints hands out this list
        /// itself, so all callers share one instance.
        /// </summary>
        private List<Point> snapPoints = new List<Point>();
        
        public HD44780Lcd() {
            this.snapPoints.Add(new Point(175, 89));
            this.snapPoints.Add(new Point(185, 89));
            this.snapPoints.Add(new Point(195, 89));

            this.snapPoints.Add(new Point(11, 89));
            this.snapPoints.Add(new Point(22, 89));
            this.snapPoints.Add(new Point(31, 89));
            this.snapPoints.Add(new Point(42, 89));
            this.snapPoints.Add(new Point(52, 89));
            this.snapPoints.Add(new Point(62, 89));
            this.snapPoints.Add(new Point(72, 89));
            this.snapPoints.Add(new Point(82, 89));

            // The screen, its window and the decoding chain are built once for the part's life.
            OnRegister();
            // The controller is not stored: the handlers it attaches to the pins' PinChanged
            // events reference it, so it stays reachable as long as those pins are.
            new HD44780LcdController(new CharacterLcdController(screen), pins);
        }

        public override void Dispose() {
            OnUnregister();
        }

        /// <summary>
        /// Shows the part's one window, which keeps what was written while it was hidden.
        /// </summary>
        public override void ShowDialog() {
            displayForm.Show();
            displayForm.Activate();
        }
        
        public override List<Pin> GetPins() {
            return pins.GetList();
        }

        public override string GetCategory() {
            return "Displays";
        }

        public override Image GetNormalImage() {
            // The name must match the assembly's embedded resource name; each call decodes a new
            // Image.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HD44780Lcd.Bitmaps.HD44780.png");
            return Image.FromStream(stream);
        }

        public override Image GetSelectedImage() {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HD44780Lcd.Bitmaps.HD44780_selected.png");
            return Image.FromStream(stream);
        }

        public override List<Point> GetSnapPoints() {
            return snapPoints;
        }
    }
}
