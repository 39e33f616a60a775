/*
 * Emulates a 1024-byte EEPROM that is driven through four I/O registers and can be mirrored byte
 * by byte into a file. A program puts the address in EEARH:EEARL and the data in EEDR, then sets
 * bits in EECR. The constructor binds these registers to fields and hooks Tick to the flash clock.
 * Each Tick counts down the EEMPE window, does a pending write and then a pending read, raises the
 * ready interrupt if it is enabled, and reports register changes to data memory. ReadAddress and
 * WriteAddress are the only paths to storage, and both Tick and the public indexer use them.
 */
using System;
using emulare;
using System.IO;

namespace ATMega
{
    public class EEPROM : ClockedAVRDevice
    {
        private enum ProgrammingMode
        {
            ERASE_AND_WRITE = 0,
            ERASE_ONLY = 1,
            WRITE_ONLY = 2,
            UNDEFINED = 3
        }

        private const int EEPM1 = 5;
        private const int EEPM0 = 4;
        private const int EERIE = 3;
        private const int EEMPE = 2;
        private const int EEPE = 1;
        private const int EERE = 0;

        public const int MEMORY_SIZE = 1024;
        /// <summary>
        /// Cache of the contents. When EepromFile is set, ReadAddress reads the file on each call,
        /// and this array only holds the last value seen.
        /// </summary>
        private byte[] Memory;

        /* Registers */
        private byte EEARH;
        private byte EEARL;
        private byte EEDR;
        private byte EECR;

        /* helper values */
        private int masterWriteTick;

        /* attributes from other modules */
        private InterruptController controller;

        private string _eepromFile;

        /* helper functions */
        private ProgrammingMode getMode()
        {
            // Shifts the two mode bits down. For example, EECR 0x26 gives (0x26 >> 4) & 3 = 2,
            // which is WRITE_ONLY.
            return (ProgrammingMode)((EECR >> 4) & 3);
        }

        /// <summary>
        /// Tick is driven by the flash clock, which SleepMode halts in every sleep mode, so EEPROM
        /// operations pause while the device sleeps.
        /// </summary>
        public EEPROM(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
        {
            this.deviceManager = deviceManager;
            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];

            Memory = new byte[MEMORY_SIZE];

            /* register the registers */
            file.getRegister(0x42).makeReadWriteRegister(delegate() { return EEARH; }, 3, delegate(byte content) { EEARH = content; }, 3);
            file.getRegister(0x41).makeReadWriteRegister(delegate() { return EEARL; }, delegate(byte content) { EEARL = content; });
            file.getRegister(0x40).makeReadWriteRegister(delegate() { return EEDR; }, delegate(byte content) { EEDR = content; });
            file.getRegister(0x3f).makeReadWriteRegister(delegate() { return EECR; }, 63, delegate(byte content) { writeEECR(content); }, 0x3f);
            (((FlashClock)(clockSource.getClock(ClockSource.Clocks.clkFLASH)))).tickEvent += new AbstractClock.Tick(Tick);
        }

        private void writeEECR(byte content)
        {
            // EECR is replaced as a whole, so a later write that leaves out EEMPE clears it at
            // once, and setting EEMPE again restarts the countdown at 4. Tick decrements before it
            // clears the bit, so EEPE must be seen on one of the next three ticks; on the fourth
            // tick EEMPE is already gone.
            EECR = content;

            /* the master write enable stays set for four clock cycles */
            if (BitField.Get(EECR, EEMPE)) masterWriteTick = 4;
        }

        public String EepromFile
        {
            get { return _eepromFile; }
            set { _eepromFile = value; Logger.Add("EEPROM uses file " + value); }
        }

        /// <summary>
        /// Wraps the address modulo 1024. With a file set, it refreshes the cached byte from the
        /// file: offsets past the end of the file, or a missing file, read as 0xff, and other I/O
        /// errors leave the cached value in place.
        /// </summary>
        private byte ReadAddress(int address)
        {
            address %= MEMORY_SIZE;

            if (EepromFile != null)
            {
                try
                {
                    FileInfo fi = new FileInfo(EepromFile);                                       

                    if (address < fi.Length)
                    {
                        FileStream fs = File.OpenRead(EepromFile);
                        fs.Seek(address, SeekOrigin.Begin);
                        Memory[address] = (byte) fs.ReadByte();
                        fs.Close();
                    }
                    else
                    {
                        Memory[address] = 0xff;
                    }
                }
                catch (FileNotFoundException)
                {
                    Memory[address] = 0xff;
                }
                catch
                {
                    Console.Error.WriteLine("Could not read byte from addres {0} in EEPROM!", address);
                }
            }

            return Memory[address];
        }

        /// <summary>
        /// Updates the cache first, so the in-memory value changes even if the file write fails.
        /// The file is opened and closed for each byte.
        /// </summary>
        private void WriteAddress(int address, byte x)
        {
            address %= MEMORY_SIZE;

            Memory[address] = x;
            if (EepromFile != null)
            {
                try
                {
                    FileInfo fi = new FileInfo(EepromFile);

                    FileStream fs = File.OpenWrite(EepromFile);

                    // Pads a short file so that the byte lands at its offset. For example, a
                    // 10-byte file and address 20 get 0xff at offsets 10..19 and x at offset 20.
                    if (fi.Length < address)
                    {
                        /* fill with 0xff */
                        fs.Seek(fi.Length, SeekOrigin.Begin);
                        for (int i = (int) fi.Length; i < address; ++i) fs.WriteByte(0xff);
                    }

                    fs.Seek(address, SeekOrigin.Begin);
                    fs.WriteByte(x);
                    fs.Close();       
                }
                catch
                {
                    Console.Error.WriteLine("Could not write byte to addres {0} in EEPROM!", address);
                }
            }
        }

        /// <summary>
        /// Keeps only the bits that are 1 in both values, which amounts to orig &amp; newval. For
        /// example, 0xF0 and 0x3C give 0x30, so this mode can only clear bits.
        /// </summary>
        private byte WriteOnlyValue(byte orig, byte newval)
        {
            byte val = 0;

            for (int i = 0; i < 8; i++)
            {
                if (BitField.Get(orig, i))
                {
                    BitField.Set(ref val, i, BitField.Get(newval, i));
                }
            }

            return val;
        }

        public override void Tick()
        {
            /* used for deciding if memory updates are necessary */
            byte origEECR = EECR;
            byte origEEDR = EEDR;

            int addr;

            if (masterWriteTick > 0) masterWriteTick--;

            if (masterWriteTick == 0) BitField.Clear(ref EECR, EEMPE);

            /* EEPROM write logic */
            if (BitField.Get(EECR, EEPE))
            {
                /* write only while the master write enable is set */
                if (BitField.Get(EECR, EEMPE))
                {
                    byte write = 0;
                    // Bits 1..0 of EEARH are used, giving a 10-bit address 0..1023; e.g. EEARH 2,
                    // EEARL 0x20 gives 0x220.
                    int address = ((EEARH & 0x3) << 8) + EEARL;

                    switch (getMode())
                    {
                        case ProgrammingMode.ERASE_AND_WRITE:
                            write = EEDR;
                            break;
                        case ProgrammingMode.ERASE_ONLY:
                            write = 0xff;
                            break;
                        case ProgrammingMode.WRITE_ONLY:
                            // Reads the current byte through ReadAddress, so with a file set the
                            // old value comes from the file.
                            write = WriteOnlyValue(ReadAddress(address), EEDR);
                            break;
                        case ProgrammingMode.UNDEFINED:
                            break;
                    }

                    WriteAddress(address, write);
                }

                // EEPE is cleared whether or not the write happened, so a strobe without EEMPE is
                // dropped rather than kept for a later tick.
                BitField.Clear(ref EECR, EEPE);
            }

            /* EEPROM read */
            if (BitField.Get(EECR, EERE))
            {
                // The read comes after the write in the same tick, so with both EEPE and EERE set,
                // EEDR receives the byte that was just written.
                addr = ((EEARH & 0x3) << 8) + EEARL;

                EEDR = ReadAddress(addr);

                BitField.Clear(ref EECR, EERE);
            }           

            /* interrupt */
            if (BitField.Get(EECR, EERIE))
            {
                /* setting the interrupt is all it takes */
                controller.SetPending(InterruptController.InterruptVectors.EE_READY);
            }

            /* tell the data memory manager that something changed, because it cannot know ourselves */
            DataMemory dataMemory = (DataMemory) deviceManager[DeviceManager.Devices.DATA_MEMORY];
            if (origEECR != EECR) dataMemory.IndicateRegisterChange(0x3f);
            if (origEEDR != EEDR) dataMemory.IndicateRegisterChange(0x40);
        }

        /// <summary>
        /// Both directions use the same wrapping and file handling as register-driven access, so
        /// indexing skips the EEMPE timing entirely.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                return ReadAddress(index);
            }
            set
            {
                WriteAddress(index, value);
            }
        }

        /// <summary>
        /// Builds the copy through the indexer, so with a file set it reopens the file for each of
        /// the 1024 bytes and refreshes the cache as it goes.
        /// </summary>
        public byte[] GetMemoryClone()
        {
            byte[] clone = new byte[MEMORY_SIZE];

            for (int i = 0; i < MEMORY_SIZE; ++i)
            {
                clone[i] = this[i];
            }

            return clone;
        }

        /// <summary>
        /// Clears only the registers and the EEMPE countdown; the stored bytes and the file setting
        /// survive a reset.
        /// </summary>
        public override void Reset()
        {
            EEARH = 0;
            EEARL = 0;
            EEDR = 0;
            EECR = 0;
            masterWriteTick = 0;
        }
    }
}
