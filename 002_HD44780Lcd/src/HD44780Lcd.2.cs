using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using emulare;
using HD44780Lcd.Display;


namespace HD44780Lcd {
    public class HD44780Lcd : ElectronicComponent {        
        private HD44780Pins pins = new HD44780Pins();
        private List<Point> snapPoints = new List<Point>();
        
        public HD44780Lcd() {
            // The first three snap points belong to E, RS and RW and the next eight to DATA0 to
            // DATA7, matching the order of the pin list.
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
        }

        /// <summary>
        /// Each call opens a new window that shares the same pin set.
        /// </summary>
        public override void ShowDialog() {
            new global::HD44780Lcd.Display.CharacterLcd(pins).Show();
        }
        
        public override List<Pin> GetPins() {
            return pins.GetList();
        }

        public override string GetCategory() {
            return "Displays";
        }

        public override Image GetNormalImage() {
            // The resource name must match the embedded bitmap's namespace and file name, or the
            // stream is null.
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
