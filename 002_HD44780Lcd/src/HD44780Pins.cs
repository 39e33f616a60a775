/*
 * Creates the part's eleven pins and names them: E, RS and RW with indexes 1 to 3, then DATA0 to
 * DATA7 with indexes 4 to 11. The part and the decoding controller receive the same HD44780Pins
 * object. The pins the host wires up are therefore the same ones whose events the controller
 * watches.
 */
using System.Collections.Generic;

namespace HD44780Lcd {
    public class HD44780Pins {
        private emulare.Pin _pinE = new emulare.Pin();
        private emulare.Pin _pinRS = new emulare.Pin();
        private emulare.Pin _pinRW = new emulare.Pin();
        private emulare.Pin[] _pinData = new emulare.Pin[8];

        public emulare.Pin PinE { get { return _pinE; } }
        public emulare.Pin PinRS { get { return _pinRS; } }
        public emulare.Pin PinRW { get { return _pinRW; } }
        /// <summary>
        /// Returns the array itself, in order DATA0..DATA7, which the controller reads as bits 7..0
        /// in 8-bit mode.
        /// </summary>
        public emulare.Pin[] PinData { get { return _pinData; } }

        public HD44780Pins() {
            _pinE.Name = "E";
            _pinE.PinIndex = 1;

            _pinRS.Name = "RS";
            _pinRS.PinIndex = 2;

            _pinRW.Name = "RW";
            _pinRW.PinIndex = 3;

            for(int i=0; i<_pinData.Length; i++) 
                _pinData[i] = new emulare.Pin();

            _pinData[0].Name = "DATA0"; _pinData[0].PinIndex = 4;
            _pinData[1].Name = "DATA1"; _pinData[1].PinIndex = 5;
            _pinData[2].Name = "DATA2"; _pinData[2].PinIndex = 6;
            _pinData[3].Name = "DATA3"; _pinData[3].PinIndex = 7;
            _pinData[4].Name = "DATA4"; _pinData[4].PinIndex = 8;
            _pinData[5].Name = "DATA5"; _pinData[5].PinIndex = 9;
            _pinData[6].Name = "DATA6"; _pinData[6].PinIndex = 10;
            _pinData[7].Name = "DATA7"; _pinData[7].PinIndex = 11;
        }

        public List<emulare.Pin> GetList() {
            // Builds a new list on each call, in pin-index order.
            List<emulare.Pin> list = new List<emulare.Pin>();
            list.Add(_pinE);
            list.Add(_pinRS);
            list.Add(_pinRW);
            for(int i=0; i<8; i++) 
                list.Add(_pinData[i]);
            return list;
        }
    }
}
