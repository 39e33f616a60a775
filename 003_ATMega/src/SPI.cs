/*
 * Emulates an SPI port as three private registers wired into the register file through read and
 * write delegates, plus two byte queues that carry traffic to and from the outside. A master write
 * to SPDR swaps bytes at once through MasterSend, and InterfaceClock does the same swap when
 * driven from outside. Reading SPSR and then accessing SPDR clears SPIF and WCOL. Tick, run on
 * each clkIO tick, raises the transfer-complete interrupt while SPIE and SPIF are set.
 */
using System.Collections.Generic;

namespace ATMega
{
    public class SPI : ClockedAVRDevice
    {

        private const int SPIE = 7;
        private const int SPE = 6;
        private const int DORD = 5;
        private const int MSTR = 4;
        private const int CPOL = 3;
        private const int CPHA = 2;
        private const int SPR1 = 1;
        private const int SPR0 = 0;
        private const int SPIF = 7;
        private const int WCOL = 6;
        private const int SPI2X = 1;
        private const int PRSPI = 2;

        private byte SPCR;
        private byte SPSR;
        private byte SPDR;

        /// <summary>
        /// interface_out holds bytes waiting to be loaded into SPDR by a transfer; interface_in
        /// collects each byte shifted out of SPDR.
        /// </summary>
        private Queue<byte> interface_in = new Queue<byte>();
        private Queue<byte> interface_out = new Queue<byte>();

        /// <summary>
        /// Set by an SPSR read while the matching flag is up, and used up by the next SPDR access
        /// to clear that flag.
        /// </summary>
        private bool readWhileSPIFIsSet = false;
        private bool readWhileWCOLIsSet = false;

        /// <summary>
        /// Private copy of just the PRSPI bit of PRR, kept through bit handlers; while it is set,
        /// master writes do not transfer and Tick does nothing.
        /// </summary>
        private byte PRR;

        private InterruptController controller;

        public void AddInterfaceByte(byte b)
        {
            interface_out.Enqueue(b);
        }

        public Queue<byte> GetInterfaceInBytes()
        {
            return interface_in;
        }

        public Queue<byte> GetInterfaceOutBytes()
        {
            return interface_out;
        }

        /// <summary>
        /// Completes a master transfer at once: SPDR already holds the written byte, which moves to
        /// interface_in while the next interface_out byte, or 0 if none, takes its place. With 0x5A
        /// written and interface_out holding 0x11, interface_in gains 0x5A and SPDR then reads
        /// 0x11.
        /// </summary>
        private void MasterSend(byte b)
        {
            byte sent = this.SPDR;

            if (this.interface_out.Count > 0)
            {
                this.SPDR = this.interface_out.Dequeue();
            }
            else
            {
                this.SPDR = 0;
            }

            this.interface_in.Enqueue(sent);

            emulare.BitField.Set(ref this.SPSR, SPIF);
        }

        /// <summary>
        /// Performs one transfer driven from outside and returns true whenever SPIF was clear on
        /// entry, even if SPE is off and nothing moved; with SPIF set it refuses and returns false.
        /// </summary>
        public bool InterfaceClock()
        {
            bool rc = !emulare.BitField.Get(SPSR, SPIF);
            if (rc)
            {
                if (emulare.BitField.Get(SPCR, SPE))
                {
                    byte sent = this.SPDR;
                    // interface_out must hold a byte here, since Queue.Dequeue throws when the
                    // queue is empty.
                    this.SPDR = this.interface_out.Dequeue();
                    // The byte that left SPDR goes to interface_in; the received one stays in SPDR.
                    this.interface_in.Enqueue(sent);
                    emulare.BitField.Set(ref this.SPSR, SPIF);
                }
                else
                {
                    emulare.Logger.Add("SPI not enabled");
                }
            }
            else
            {
                emulare.Logger.Add("SPI transfer while SPIF is set");
            }
            return rc;
        }

        /// <summary>
        /// Empties both queues but leaves SPCR, SPSR, SPDR and the armed-clear flags as they are.
        /// </summary>
        public void Clear()
        {
            this.interface_in.Clear();
            this.interface_out.Clear();
        }

        internal SPI(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource)
        {
            this.deviceManager = deviceManager;

            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];

            // RegisterFile.Locations.SPCR
            f.getRegister(76).makeReadWriteRegister(
                delegate()
                {
                    // Any SPCR access drops a pending SPSR read, so the clear sequence must be an
                    // SPSR read then an SPDR access with no SPCR access between.
                    this.readWhileSPIFIsSet = false;
                    this.readWhileWCOLIsSet = false;
                    return this.SPCR;
                },
                delegate(byte content)
                {
                    this.readWhileSPIFIsSet = false;
                    this.readWhileWCOLIsSet = false;
                    this.SPCR = content;
                }
            );

            // RegisterFile.Locations.SPSR
            f.getRegister(77).makeReadWriteRegister(
                delegate()
                {
                    // Arms the clear only for flags set at the time of this read; a flag raised
                    // later needs another SPSR read.
                    if (emulare.BitField.Get(this.SPSR, SPIF))
                    {
                        this.readWhileSPIFIsSet = true;
                    }
                    if (emulare.BitField.Get(this.SPSR, WCOL))
                    {
                        this.readWhileWCOLIsSet = true;
                    }
                    return this.SPSR;
                },
                delegate(byte content)
                {
                    // silently discard write of SPIF and WCOL, they are read only
                    // do not discard the SPI2X bit
                    emulare.BitField.Set(ref this.SPSR, SPI2X, emulare.BitField.Get(content, SPI2X));
                }
            );

            // RegisterFile.Locations.SPDR
            f.getRegister(78).makeReadWriteRegister(
                delegate()
                {
                    // Each status read clears its flag once.
                    if (this.readWhileSPIFIsSet)
                    {
                        emulare.BitField.Clear(ref this.SPSR, SPIF);
                        this.readWhileSPIFIsSet = false;
                    }
                    if (this.readWhileWCOLIsSet)
                    {
                        emulare.BitField.Clear(ref this.SPSR, WCOL);
                        this.readWhileWCOLIsSet = false;
                    }
                    return this.SPDR;
                },
                delegate(byte content)
                {
                    if (readWhileSPIFIsSet)
                    {
                        emulare.BitField.Clear(ref this.SPSR, SPIF);
                        readWhileSPIFIsSet = false;
                    }
                    if (readWhileWCOLIsSet)
                    {
                        emulare.BitField.Clear(ref this.SPSR, WCOL);
                        readWhileWCOLIsSet = false;
                    }
                    // Stored before the transfer check because MasterSend takes the outgoing byte
                    // from SPDR, not from its argument.
                    SPDR = content;

                    // A transfer starts only with power reduction off, SPI enabled and master mode
                    // selected; otherwise the byte just stays in SPDR.
                    if (!emulare.BitField.Get(this.PRR, PRSPI) && emulare.BitField.Get(this.SPCR, SPE) && emulare.BitField.Get(this.SPCR, MSTR))
                    {
                        this.MasterSend(content);
                    }
                }
            );

            // RegisterFile.Locations.PRR
            f.getRegister(100).registerBitReadHandler(PRSPI,
                delegate()
                {
                    return emulare.BitField.Get(PRR, PRSPI);
                }
            );
            f.getRegister(100).registerBitWriteHandler(PRSPI,
                delegate(bool content)
                {
                    emulare.BitField.Set(ref PRR, PRSPI, content);
                }
            );

            ((IOClock)clockSource.getClock(ClockSource.Clocks.clkIO)).tickEvent += new AbstractClock.Tick(Tick);
        }

        public override void Tick()
        {
            // Returns early while PRSPI is set or SPE is clear, so a powered-down or disabled port
            // raises no interrupt.
            if (emulare.BitField.Get(this.PRR, PRSPI))
            {
                return;
            }

            // Must be enabled
            if (!emulare.BitField.Get(this.SPCR, SPE))
            {
                return;
            }

            // Transfer complete?
            if (emulare.BitField.Get(this.SPCR, SPIE) && emulare.BitField.Get(this.SPSR, SPIF))
            {
                // Runs on every tick while SPIE and SPIF are both set; the clearer registered next
                // clears SPIF when run, and once SPIF is clear this branch stops firing.
                controller.SetPending(InterruptController.InterruptVectors.SPI_STC);
                controller.setIntVecClearer(InterruptController.InterruptVectors.SPI_STC,
                    delegate()
                    {
                        emulare.BitField.Clear(ref this.SPSR, SPIF);
                    }
                );
            }
        }

        public override void Reset()
        {
            // Clears the three registers only; the queues, PRR and the armed-clear flags keep
            // their values.
            this.SPCR = 0;
            this.SPSR = 0;
            this.SPDR = 0;
        }

    }
}
