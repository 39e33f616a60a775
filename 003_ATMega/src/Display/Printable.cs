/*
 * Converts byte or ushort values into display strings. Characters found in the printable list
 * appear as themselves, and any other byte becomes a four-hex-digit escape. Text mode lets
 * carriage return, line feed and space through first, and bit mode masks and pads hex digits.
 * BitDefinition pairs a name with a read-only flag.
 */
using System;

namespace ATMega.Display
{
    class BitDefinition
    {
        internal BitDefinition(string s)
        {
            this.name = s;
            this.readOnly = false;
        }

        public string name { get; set; }

        internal BitDefinition(string s, bool readOnly)
        {
            this.name = s;
            this.readOnly = readOnly;
        }

        public bool readOnly { get; set; }
    }

    class Printable
    {
        public static string printable = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789&|é@\"#\'(§è!ç{à})-_^¨[$*]%ù´£µ`><\\?,.;/:+=~";

        public static string MkPrintable(byte b)
        {
            if (printable.IndexOf((char)b) != -1)
                return ((char)b).ToString();

            if (b < 16)
                return "\\u000" + b.ToString("x");
            return "\\u00" + b.ToString("x");

        }

        public static string MkTextPrintable(ushort b)
        {
            if (b == 13)
                return "\r";
            if (b == 10)
                return "\n";
            if (b == 32)
                return " ";

            // The cast drops the high byte, so 0x0141 is printed as 0x41, which is 'A'.
            return MkPrintable((byte)b);
        }

        public static string MkBitPrintable(ushort b, int bits)
        {
            string result;
            // Widths other than 5, 6, 7 and 9 are neither masked nor padded.
            switch (bits)
            {
                case 5:
                    b &= 0x1f;
                    break;
                case 6:
                    b &= 0x3f;
                    break;
                case 7:
                    b &= 0x7f;
                    break;
                case 9:
                    b &= 0x1ff;
                    break;
            }

            result = b.ToString("x");

            // Padding keeps the digit count fixed: 9 bits of 0x2a5 mask to 0xa5 and print as
            // "0a5".
            switch (bits)
            {
                case 5:
                case 6:
                case 7:
                    result = result.PadLeft(2, '0');
                    break;
                case 9:
                    result = result.PadLeft(3, '0');
                    break;
            }

            return result;
        }
    }
}
