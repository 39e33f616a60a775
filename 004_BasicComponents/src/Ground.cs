/*
 * A single-pin power component that pulls its pin to ground level on every simulation tick and has
 * no settings of its own.
 */
using emulare;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class Ground : ElectronicComponent
    {
        Pin connection = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        Image selectedImage;
        Image normalImage;

        public Ground()
        {
            pins = new List<Pin>();
            pins.Add(connection);

            snapPoints = new List<Point>();
            // Integer arithmetic gives (17, 0): 12 + 6 - 1.
            snapPoints.Add(new Point(0 + 12 + 12/2 - 1, 0));
            connection.Name = "GND";

            var resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.Ground.png");
            normalImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.Ground_Selected.png");
            selectedImage = Image.FromStream(resourceStream);
        }

        public override Image GetNormalImage()
        {
            return normalImage;
        }

        public override Image GetSelectedImage()
        {
            return selectedImage;
        }

        /// <summary>
        /// Left empty, so opening this component shows nothing.
        /// </summary>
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
            return "Power";
        }

        public override void Tick()
        {
            // The level is set again on each tick rather than once. Whatever changed the pin since
            // the last tick, it is put back to GND.
            connection.Level = PowerLevel.GND;
        }
    }
}
