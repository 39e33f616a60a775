/*
 * A two-pin vertical resistor that copies the voltage from its driven pin to its floating pin.
 * WireTristated on a pin marks that side floating, and PinChanged marks it driven. Tick acts only
 * when exactly one side is flagged floating. Apart from its bitmaps and its snap points at (12, 0)
 * and (12, 49), it works like HResistor.
 */
using emulare;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class VResistor : ElectronicComponent
    {
        Pin connection1 = new Pin();
        Pin connection2 = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        Image selectedImage;
        Image normalImage;

        /// <summary>
        /// Both start false, so Tick writes nothing until a wire reports tristate.
        /// </summary>
        private bool tristate1;
        private bool tristate2;

        public VResistor()
        {
            pins = new List<Pin>();
            pins.Add(connection1);
            pins.Add(connection2);
            connection1.Name = "c1";
            connection2.Name = "c2";

            snapPoints = new List<Point>();
            snapPoints.Add(new Point(12, 0));
            // Integer arithmetic gives (12, 49), in line with the first point at (12, 0).
            snapPoints.Add(new Point(12, 12 * 4 + 1));

            var resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.VResistor.png");
            normalImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.VResistor_Selected.png");
            selectedImage = Image.FromStream(resourceStream);

            connection1.PinChanged += PinChanged1;
            connection2.PinChanged += PinChanged2;

            connection1.WireTristated += WireTristated1;
            connection2.WireTristated += WireTristated2;
        }

        public void PinChanged1(object sender, PinChangedEventArgs e)
        {
            // Any reported change on connection1 counts as it being driven again, whatever the
            // voltage.
            tristate1 = false;
        }

        public void PinChanged2(object sender, PinChangedEventArgs e)
        {
            tristate2 = false;
        }

        public void WireTristated1(object sender, EventArgs e)
        {
            // Stays set until connection1 next raises PinChanged.
            tristate1 = true;
        }

        public void WireTristated2(object sender, EventArgs e)
        {
            tristate2 = true;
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
            return "Basic Components"; ;
        }

        public override void Tick()
        {
            // When one side is floating and the other driven, the driven pin's current Voltage is
            // written to the floating one. Any other combination leaves both pins untouched.
            if (tristate1 && !tristate2)
            {
                connection1.Voltage = connection2.Voltage;
            }
            if (!tristate1 && tristate2)
            {
                connection2.Voltage = connection1.Voltage;
            }
        }
    }
}
