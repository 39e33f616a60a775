using System;
using System.IO;
using System.Globalization;

namespace ATMega
{
    /// <summary>
    /// Thrown for a line without a leading colon or with a nonzero checksum.
    /// </summary>
    public sealed class InvalidHexException : System.ApplicationException
    {
        public InvalidHexException() {}
    }

    /// <summary>
    /// Thrown for a nonzero extended segment and for any record type other than data, end of file
    /// or extended segment.
    /// </summary>
    public sealed class UnsupportedHexTypeException : System.ApplicationException
    {
        public UnsupportedHexTypeException() { }
    }

    public class ProgramMemory : AVRDevice
    {
        // general constants
        //
        public const int MEMORY_SIZE = 32768;        // 16384 words

        // main data structure
        //
        private byte[] Memory;

        // have we loaded?
        //
        private bool loaded;

        // record types for .hex files
        //
        private enum RECTYP { DATA_RECORD, 
                              END_OF_FILE, 
                              EXTENDED_SEGMENT, 
                              START_SEGMENT, 
                              EXTENDED_LINEAR_ADDRESS, 
                              START_LINEAR_ADDRESS
        };

        public string FileName { get; private set; }

        public ProgramMemory(DeviceManager deviceManager, ClockSource clockSource)
        {
            // create memory structure
            //
            Memory = new byte[MEMORY_SIZE];

            // clear public memory
            //
            for (int i = 0; i < MEMORY_SIZE; i++ )
                Memory[i] = 0xFF;

            this.deviceManager = deviceManager;
        }

        public bool isLoaded()
        {
            return loaded;
        }

        // load a binary file
        //
        private void LoadBinary(String filename)
        {
            System.Console.WriteLine("emulare: Loading binary image {0}", filename);

            FileInfo f = new FileInfo(filename);

            System.IO.Stream s;
            long size = f.Length;
            s = f.OpenRead();

            BinaryReader strm = new BinaryReader(s);
            // The image is copied into the erased memory, so a short file leaves the rest 0xFF.
            byte[] image = strm.ReadBytes((int)Math.Min(size, MEMORY_SIZE));
            for (int i = 0; i < MEMORY_SIZE; i++)
                Memory[i] = i < image.Length ? image[i] : (byte)0xFF;

            s.Close();
            s.Dispose();        
        }

        // load a .hex file
        //
        private void LoadHex(String filename)
        {
            bool finished = false;
            byte checksum, reclen;
            ushort offset, jumpSegment;
            RECTYP type;

            System.Console.WriteLine("emulare: Loading hex image {0}", filename);
            string line;
            // Disposed however the load ends, a bad record included.
            using StreamReader sr = new StreamReader(filename);

            line = sr.ReadLine();

            // process all lines in the hex file
            // as long as the type isn't the EOF marker
            //
            while (!finished && line != null)
            {
                int i;

                // each line must begin with :
                if (line[0] != ':')
                    throw new InvalidHexException();

                // calculate the checksum by adding up all
                // decodable components
                checksum = 0;
                // Every hex byte pair after the colon, checksum byte included, is summed into a
                // byte that wraps on overflow; a valid record sums to 0 mod 256.
                for (i = 1; i < line.Length; i += 2)
                {
                    byte block = byte.Parse(line.Substring(i, 2), NumberStyles.AllowHexSpecifier);
                    checksum += block;
                }
                
                // if the checksum doesn't end up 0, the line is bad
                if (checksum != 0)
                    throw new InvalidHexException();

                // read values of length, offset, and type
                reclen = byte.Parse(line.Substring(1, 2), NumberStyles.AllowHexSpecifier);
                
                offset = ushort.Parse(line.Substring(3,4), NumberStyles.AllowHexSpecifier);
                type = (RECTYP) byte.Parse(line.Substring(7, 2), NumberStyles.AllowHexSpecifier);
                
                switch (type)
                {
                    // data record: copy values to memory
                    //
                    case RECTYP.DATA_RECORD:
                        for (i = 0; i < reclen; i++)
                        {
                            byte content = byte.Parse(line.Substring(9 + i * 2, 2), NumberStyles.AllowHexSpecifier);
                            // Offsets are 16-bit and are not checked against the array size.
                            Memory[offset + i] = content;
                        }
                        break;

                    // EOF: done
                    //
                    case RECTYP.END_OF_FILE:
                        finished = true;
                        break;

                    // extended segment: only a zero segment is supported
                    //
                    case RECTYP.EXTENDED_SEGMENT:
                        jumpSegment = ushort.Parse(line.Substring(9, 4), NumberStyles.AllowHexSpecifier);
                        if (jumpSegment != 0)
                            throw new UnsupportedHexTypeException();
                        break;

                    default:
                        throw new UnsupportedHexTypeException();
                }
                line = sr.ReadLine();
            }
        }

        // load a file
        //
        // it will determine file type by looking at the first line
        //
        public void Load(string filename)
        {
            string line;
            int reclen;

           
            using StreamReader sr = new StreamReader(filename);

            line = sr.ReadLine();

            // A file counts as Intel HEX only if its first line starts with a colon and is exactly
            // 11 + 2*reclen characters long, for example 43 characters for a 16-byte record;
            // anything else, an empty file or first line included, loads as raw binary.
            if (line != null && line.StartsWith(":"))
            {
                reclen = int.Parse(line.Substring(1, 2), NumberStyles.AllowHexSpecifier);

                if (line.Length == 11 + 2 * reclen)
                {
                    sr.Dispose();
                    LoadHex(filename);
                }
                else
                {
                    sr.Dispose();
                    LoadBinary(filename);
                }
            }
            else
            {
                sr.Dispose();
                LoadBinary(filename);
            }

            emulare.Logger.Add("Program " + filename + " loaded");
            
            FileName = filename;
            CPU cpu = (CPU)deviceManager[DeviceManager.Devices.CPU];
            // The CPU cache is cleared after new code is loaded, so no old decoded instructions
            // are reused.
            cpu.clearCache();
            loaded = true;
        }

        public ushort this[int index]
        {
            get
            {
                // make sure we don't index anything out of range
                index %= (MEMORY_SIZE / 2);

                // return word
                return (ushort)((Memory[index * 2 + 1] << 8) + Memory[index * 2]);
            }

            set
            {
                index %= (MEMORY_SIZE / 2);
                Memory[index * 2 + 1] = (byte)(value >> 8);
                Memory[index * 2] = (byte)(value & 0xFF);
            }
        }

        // write a byte of program memory
        //
        public void write(int address, byte value)
        {
            Memory[address] = value;
        }

        // read a byte of program memory
        //
        public byte read(int address)
        {
            return Memory[address];
        }

        // returns a copy of the program memory as characters
        //
        public char[] kksd()
        {
            int i;
            char[] value = new char[MEMORY_SIZE];
            for (i = 0; i < MEMORY_SIZE; i++)
                value[i] = (char)Memory[i];

            return value;
        }

        public static ushort GetBootStart()
        {
            // The names are swapped relative to the fuses they read; the checks below use these
            // local names.
            bool BOOTSZ1 = FuseBits.IsFuseProgrammed(FuseBits.Bits.BOOTSZ0);
            bool BOOTSZ0 = FuseBits.IsFuseProgrammed(FuseBits.Bits.BOOTSZ1);

            // Returned values are word addresses; with neither fuse programmed the boot section
            // starts at 0x3f00.
            if (!BOOTSZ0 && !BOOTSZ1)
                return 0x3f00;

            if (!BOOTSZ0)
            {
                if (BOOTSZ1)
                    return 0x3e00;
            }

            if (BOOTSZ0 && !BOOTSZ1)
                return 0x3c00;

            return 0x3800;
        }

        public override void Reset() { }

    }
}
