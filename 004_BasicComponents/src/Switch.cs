/*
 * A two-pin toggle switch that behaves like the push button, except that opening its dialog flips
 * it between open and closed. IsOpen starts true and is the shared state. ShowDialog inverts it,
 * the image getters choose between the pushbutton bitmaps by it, and Tick repaints on changes and
 * moves voltages by it. When closed, the higher cached pin voltage goes to the other pin. When
 * open, the second pin is driven to 0.0.
 */
using emulare;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class Switch : ElectronicComponent
    {
        Pin Connection1 = new Pin();
        Pin Connection2 = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        internal bool IsOpen { get; set; }
        /// <summary>
        /// Starts true to match IsOpen, so the first Tick requests no repaint.
        /// </summary>
        bool bOpenDrawn = true;

        Image selectedOpenImage;
        Image selectedClosedImage;
        Image normalOpenImage;
        Image normalClosedImage;

        /// <summary>
        /// Cached from PinChanged events. Both start at 0.0.
        /// </summary>
        private double voltage1;
        private double voltage2;

        public Switch()
        {
            pins = new List<Pin>();
            pins.Add(Connection1);
            pins.Add(Connection2);
            Connection1.Name = "c1";
            Connection2.Name = "c2";

            snapPoints = new List<Point>();
            snapPoints.Add(new Point(0 + 12 * 2, 0));
            // Integer arithmetic gives (24, 49), directly below the first point at (24, 0).
            snapPoints.Add(new Point(0 + 12 * 2, 24 + 24 + 1));

            // Loads the same pushbutton bitmap resources as PushButton.
            var resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.pushbutton_open.png");               
            normalOpenImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.pushbutton_closed.png");
            normalClosedImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.pushbutton_open_selected.png");
            selectedOpenImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.pushbutton_closed_selected.png");
            selectedClosedImage = Image.FromStream(resourceStream);

            Connection1.PinChanged += PinChanged1;
            Connection2.PinChanged += PinChanged2;

            IsOpen = true;
        }

        private void PinChanged1(object sender, PinChangedEventArgs e)
        {
            voltage1 = e.Voltage;
        }

        private void PinChanged2(object sender, PinChangedEventArgs e)
        {
            voltage2 = e.Voltage;
        }

        public override Image GetNormalImage()
        {
            if (IsOpen)
                return normalOpenImage;
            return normalClosedImage;

        }

        public override Image GetSelectedImage()
        {
            if (IsOpen)
                return selectedOpenImage;
            return selectedClosedImage;
        }

        public override void ShowDialog()
        {
            // Each call toggles the switch. The new picture is requested by the next Tick, which
            // sees IsOpen differ from bOpenDrawn.
            IsOpen = !IsOpen;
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

            // A repaint is requested only on a change between the drawn state and IsOpen.
            if (bOpenDrawn && !IsOpen)
            {
                DiagramInvalidator.Repaint(this);
                bOpenDrawn = false;
                DiagramInvalidator.Repaint(this);
            }
            else if (!bOpenDrawn && IsOpen)
            {
                bOpenDrawn = true;
                DiagramInvalidator.Repaint(this);
            }

            if (Connection1 != null && Connection2 != null)
            {
                if (!IsOpen)
                {
                    // With voltage1 0.0 and voltage2 3.3, only Connection1 is written, to 3.3.
                    // Equal values write neither pin.
                    if (voltage1 > voltage2)
                        Connection2.Voltage = voltage1;
                    if (voltage2 > voltage1)
                        Connection1.Voltage = voltage2;
                }
                else
                {
                    // While open only Connection2 is forced to 0.0, and Connection1 is left as it
                    // is.
                    Connection2.Voltage = 0.0;
                }
            }
        }
    }
}
