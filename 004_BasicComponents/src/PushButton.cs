/*
 * A two-pin button that, when closed, passes the higher of its two pin voltages to the other pin,
 * and when open drives the second pin to 0.0. IsOpen is the shared state and starts true.
 * ShowDialog hands this instance to a PushButtonDialog, the image getters choose open or closed
 * bitmaps from IsOpen, and Tick repaints on changes and moves voltages according to it. Pin
 * voltages come from values cached by the PinChanged handlers.
 */
using emulare;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class PushButton : ElectronicComponent
    {
        Pin Connection1 = new Pin();
        Pin Connection2 = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        /// <summary>
        /// The setter is internal, so code in this assembly can open or close the button. The image
        /// getters read it directly, and Tick requests the repaint for a change.
        /// </summary>
        internal bool IsOpen { get; set; }
        /// <summary>
        /// State last drawn. Starts true to match IsOpen, so the first Tick requests no repaint.
        /// </summary>
        bool bOpenDrawn = true;

        Image selectedOpenImage;
        Image selectedClosedImage;
        Image normalOpenImage;
        Image normalClosedImage;

        /// <summary>
        /// Last voltages reported by each pin's PinChanged event. Both start at 0.0.
        /// </summary>
        private double voltage1;
        private double voltage2;

        public PushButton()
        {
            pins = new List<Pin>();
            pins.Add(Connection1);
            pins.Add(Connection2);
            Connection1.Name = "c1";
            Connection2.Name = "c2";

            snapPoints = new List<Point>();
            snapPoints.Add(new Point(0 + 12 * 2, 0));
            snapPoints.Add(new Point(0 + 12 * 2, 24 + 24 + 1));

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
            // The dialog receives this instance. Nothing here waits for it to close.
            new Display.PushButtonDialog(this).Show();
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

            // Requests a repaint only when IsOpen differs from the state last drawn.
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
                    // Compares cached values. With voltage1 5.0 and voltage2 0.0, Connection2 is
                    // set to 5.0. Equal voltages write neither pin.
                    if (voltage1 > voltage2)
                        Connection2.Voltage = voltage1;
                    if (voltage2 > voltage1)
                        Connection1.Voltage = voltage2;
                }
                else
                {
                    // While open only the second pin is reset, and Connection1 keeps its voltage.
                    Connection2.Voltage = 0.0;
                }
            }
        }
    }
}
