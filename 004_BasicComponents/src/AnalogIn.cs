/*
 * A single-pin input component that holds a user-set voltage and drives it onto its pin. The
 * Voltage property is the shared state. Setting it requests a repaint, the painter shows its value
 * centred on the bitmap, and each Tick copies it to the pin. ShowDialog opens an AnalogInDialog
 * with this instance.
 */
using emulare;
using SimpleDiag;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class AnalogIn : ElectronicComponent
    {
        Pin connection = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        double _voltage;
        internal double Voltage
        {
            get => _voltage; set
            {
                _voltage = value;
                DiagramInvalidator.Repaint(this);
            }
        }

        Image selectedImage;
        Image normalImage;

        public AnalogIn()
        {
            pins = new List<Pin>();
            pins.Add(connection);

            snapPoints = new List<Point>();
            // Integer arithmetic gives (66, 12): 12/2 is 6, so x is 60 + 6.
            snapPoints.Add(new Point(0 + 12 * 5 + 12 / 2, 0 + 12));

            connection.Name = "c";

            var resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.AnalogIn.png");
            normalImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.AnalogIn_selected.png");
            selectedImage = Image.FromStream(resourceStream);

            // Assigning through the property rather than _voltage also asks the diagram for a
            // repaint.
            Voltage = 0.0;
        }

        public override ComponentPainter GetPainter()
        {
            return delegate (Graphics g, bool selected)
            {
                Image img;
                if (selected)
                    img = GetSelectedImage();
                else
                    img = GetNormalImage();

                g.DrawImage(img, new Point(0, 0));

                // A new font is created on each paint and disposed at the end of the delegate.
                Font f = new Font("System", 10, FontStyle.Regular);
                // Default ToString follows the current culture, so 3.3 shows as "3.3 V" or "3,3
                // V".
                string text = Voltage.ToString() + " V";
                SizeF sz = g.MeasureString(text, f);
                // Centres the text. A 100-pixel-wide image and a 40-pixel-wide string give x = 50
                // - 20 = 30, and the float half-width is truncated to an int.
                int x = img.Width / 2 - (int)(sz.Width / 2);
                int y = img.Height / 2 - (int)(sz.Height / 2);
                g.DrawString(text, f, Brushes.Black, x, y);
                f.Dispose();
            };
        }

        public override Image GetNormalImage()
        {
            return normalImage;
        }

        public override Image GetSelectedImage()
        {
            return selectedImage;
        }

        public override void ShowDialog()
        {
            new Display.AnalogInDialog(this).Show();
        }

        public override List<Pin> GetPins()
        {
            return pins;
        }

        public override List<Point> GetSnapPoints()
        {
            return snapPoints;
        }

        public override string GetCategory()
        {
            return "Input";
        }

        public override void Tick()
        {
            // Drives the stored voltage onto the pin on each tick, so a value set between ticks
            // reaches the circuit on the next tick.
            connection.Voltage = Voltage;
        }
    }
}
