/*
 * Builds and owns one instance of every emulated peripheral, kept in an array indexed by the
 * Devices enum and reachable through the indexer. The register file is created first, and most
 * later devices are handed it, read back through the indexer and cast, so they can attach to its
 * registers. The pins and clock source are passed through to the devices that take them. Reset
 * logs a message and then resets every device in array order.
 */
using emulare;

namespace ATMega
{
	public class DeviceManager
	{
		public enum Devices {
			REGISTER_FILE, DATA_MEMORY, PROGRAMMEMORY, INTERRUPTCONTROLLER
			, EXTERNAL_INTERRUPTS, IO_PORTS, EEPROM, GENERALPURPOSEREGISTERS
			, SLEEPMODE, STACKPOINTER, STATUSREGISTER, WDT, CPU, RESETSOURCE
			,ANALOGTODIGITAL, ANALOG_COMPARATOR, 
			TIMERCOUNTER0, TIMERCOUNTER1, TIMERCOUNTER2,
			/// <summary>
			/// NUM_DEVICES is not a device but the count used to size the array, so any new device
			/// must be listed before it.
			/// </summary>
			SPI, USART0, TWI, GENERALPURPOSEIO, NUM_DEVICES
		}

		/// <summary>
		/// One slot per enum value; the slot index is the enum value cast to int.
		/// </summary>
		IAVRDevice[] devices;

		#region Public interface
		public DeviceManager(ClockSource clockSource, ATMegaPins pins)
		{
			devices = new IAVRDevice[(int)Devices.NUM_DEVICES];

			// This must stay first: later lines read the register file back through the indexer,
			// and if it were created later they would be handed null.
			devices[(int)Devices.REGISTER_FILE] = new RegisterFile(this, clockSource);
			devices[(int)Devices.DATA_MEMORY] = new DataMemory(this, clockSource);
			devices[(int)Devices.PROGRAMMEMORY] = new ProgramMemory(this, clockSource);
			devices[(int)Devices.INTERRUPTCONTROLLER] = new InterruptController(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.EXTERNAL_INTERRUPTS] = new ExternalInterrupt(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.IO_PORTS] = new IOPorts(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.EEPROM] = new EEPROM(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.GENERALPURPOSEREGISTERS] = new GeneralPurposeRegisters(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.SLEEPMODE] = new SleepMode(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.STACKPOINTER] = new StackPointer(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.STATUSREGISTER] = new StatusRegister(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.WDT] = new WDT(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			// The CPU is given no register file, unlike most of the peripherals.
			devices[(int)Devices.CPU] = new CPU(this, clockSource);
			devices[(int)Devices.RESETSOURCE] = new ResetSource(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.ANALOGTODIGITAL] = new AnalogDigitalConverter(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.ANALOG_COMPARATOR] = new AnalogComparator(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.TIMERCOUNTER0] = new TimerClock0(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.TIMERCOUNTER1] = new TimerClock1(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.TIMERCOUNTER2] = new TimerClock2(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource, pins);
			devices[(int)Devices.SPI] = new SPI(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.USART0] = new USART0(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.TWI] = new TwoWire(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
			devices[(int)Devices.GENERALPURPOSEIO] = new GeneralPurposeIO(this, (RegisterFile)this[Devices.REGISTER_FILE], clockSource);
		}

		/// <summary>
		/// Only a plain array lookup, so passing NUM_DEVICES throws IndexOutOfRangeException.
		/// </summary>
		public IAVRDevice this[Devices device] {
			get { return devices[(int)device]; }
		}

		public void Reset()
		{
			Logger.Add("Device reset");
			// Devices reset in enum order, starting with REGISTER_FILE; the constructor fills
			// every slot, so none is null here.
			foreach(var device in devices)
			{
				device.Reset();
			}
		}
        #endregion
    }
}
