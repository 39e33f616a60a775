/*
 * A two-pin LED that lights when the voltage on its plus pin exceeds the minus pin by more than
 * 0.7. PinChanged handlers cache each pin's voltage, IsOn compares the cached pair, and the image
 * getters pick the on or off bitmap from that result. Tick requests a repaint only when the lit
 * state differs from the one last drawn. While lit, it then sets the minus pin 0.7 below the plus
 * pin.
 */
using emulare;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class Led : ElectronicComponent
    {
        Pin plus = new Pin();
        Pin min = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        Image selectedOffImage;
        Image selectedOnImage;
        Image normalOffImage;
        Image normalOnImage;

        /// <summary>
        /// Lit state as of the last repaint request. Starts false to match the initial off reading.
        /// </summary>
        bool bOnDrawn;

        /// <summary>
        /// Cached from PinChanged events rather than read from the pins, so IsOn reflects the last
        /// reported voltages.
        /// </summary>
        private double voltagePlus;
        private double voltageMinus;

        public Led()
        {
            pins = new List<Pin>();
            pins.Add(plus);
            pins.Add(min);
            plus.Name = "+";
            min.Name = "-";

            snapPoints = new List<Point>();
            snapPoints.Add(new Point(0 + 12 * 2 - 1, 0));
            // Integer arithmetic gives (23, 49), directly below the plus point at (23, 0).
            snapPoints.Add(new Point(0 + 12 * 2 - 1, 24 + 24 + 1));

            var resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.led_off.png");
            normalOffImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.led_on.png");
            normalOnImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.led_on_selected.png");
            selectedOnImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.led_off_selected.png");
            selectedOffImage = Image.FromStream(resourceStream);

            plus.PinChanged += PlusChanged;
            min.PinChanged += MinChanged;
        }

        public void PlusChanged(object sender, PinChangedEventArgs e)
        {
            this.voltagePlus = e.Voltage;
        }

        public void MinChanged(object sender, PinChangedEventArgs e)
        {
            this.voltageMinus = e.Voltage;
        }

        private bool IsOn()
        {
            // The comparison is strictly greater. A 5.0 to 0.0 difference is on, a difference of
            // exactly 0.7 is off, and reversed polarity gives a negative difference, which is
            // always off.
            return (voltagePlus - voltageMinus) > 0.7;
        }

        public override Image GetNormalImage()
        {
            if (IsOn())
                return normalOnImage;
            return normalOffImage;
        }

        public override Image GetSelectedImage()
        {
            if (IsOn())
                return selectedOnImage;
            return selectedOffImage;
        }

        public override void ShowDialog()
        {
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
            return "Basic Components";
        }

        public override void Tick()
        {
            // Comparing with bOnDrawn limits repaints to state changes instead of every tick.
            if (bOnDrawn && !IsOn())
            {
                DiagramInvalidator.Repaint(this);
                bOnDrawn = false;
                DiagramInvalidator.Repaint(this);
            }
            else if (!bOnDrawn && IsOn())
            {
                bOnDrawn = true;
                DiagramInvalidator.Repaint(this);
            }

            if (plus != null && min != null && IsOn())
            {
                // With plus at 5.0 this writes 4.3 to the minus pin. It reads plus.Voltage
                // directly rather than the cached voltagePlus.
                min.Voltage = plus.Voltage - 0.7;
            }
        }
    }
}
