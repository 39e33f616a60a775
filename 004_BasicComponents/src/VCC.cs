/*
 * A single-pin supply that drives its pin to the VCC level on every tick. It logs once when its
 * pin is reported at a ground-level voltage. PinChanged classifies each reported voltage with
 * VoltageReference and latches bInShortage after the first low reading, so later readings are
 * ignored.
 */
using emulare;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace BasicComponents
{
    public class VCC : ElectronicComponent
    {
        Pin connection = new Pin();
        List<Pin> pins;
        List<Point> snapPoints;

        Image selectedImage;
        Image normalImage;

        /// <summary>
        /// Once set it is never cleared here, so the log message is written at most once per
        /// instance.
        /// </summary>
        private bool bInShortage;

        public VCC()
        {
            pins = new List<Pin>();
            pins.Add(connection);
            connection.Name = "Vcc";

            snapPoints = new List<Point>();
            // Integer arithmetic gives (17, 24).
            snapPoints.Add(new Point(0 + 12 + 12/2 - 1, 24));

            var resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.VCC.png");
            normalImage = Image.FromStream(resourceStream);
            resourceStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("BasicComponents.Bitmaps.VCC_selected.png");
            selectedImage = Image.FromStream(resourceStream);

            connection.PinChanged += PinChanged;
        }

        private void PinChanged(object sender, PinChangedEventArgs e)
        {
            if (bInShortage)
                return;

            // Only readings that VoltageReference maps to GND count. Any other level leaves the
            // flag unchanged.
            if (VoltageReference.GetLevel(e.Voltage) == PowerLevel.GND)
            {
                Logger.Add("VCC detected low voltage");
                bInShortage = true;
            }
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
            return "Power";
        }

        public override void Tick()
        {
            // Set again on each tick, so the pin returns to the VCC level whatever was written to
            // it in between.
            connection.Level = PowerLevel.VCC;
        }
    }
}
