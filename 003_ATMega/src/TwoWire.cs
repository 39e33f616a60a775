using System;
using System.Windows.Forms;
using System.Collections.Generic;
using emulare;
#pragma warning disable CS0162 // Unreachable code detected

namespace ATMega
{
	/// <summary>
	/// Emulated two-wire bus unit. Firmware reaches it through the bound registers, and the
	/// per-mode state machines advance it on each CPU clock tick while TWINT is clear.
	/// </summary>
	public class TwoWire : ClockedAVRDevice
	{
		// Bits TWCR
		internal const int TWINT = 7;
		internal const int TWEA = 6;
		internal const int TWSTA = 5;
		internal const int TWSTO = 4;
		internal const int TWWC = 3;
		internal const int TWEN = 2;
		internal const int TWIE = 0;

		// Bits TWSR
		internal const int TWS7 = 7;
		internal const int TWS6 = 6;
		internal const int TWS5 = 5;
		internal const int TWS4 = 4;
		internal const int TWS3 = 3;
		internal const int TWPS1 = 1;
		internal const int TWPS0 = 0;

		// Bits TWAR
		internal const int TWA6 = 7;
		internal const int TWA5 = 6;
		internal const int TWA4 = 5;
		internal const int TWA3 = 4;
		internal const int TWA2 = 3;
		internal const int TWA1 = 2;
		internal const int TWA0 = 1;
		internal const int TWGCE = 0;

		// Bits PRR
		private const int PRTWI = 7;

		/// <summary>
		/// Possible modes of operation the TWI (I2C) interface can be in
		/// </summary>
		internal enum TWIMode { IDLE = 0, MASTER_TRANSMIT, MASTER_RECEIVE, SLAVE_TRANSMIT, SLAVE_RECEIVE };

		// Internal registers
		internal byte TWBR;
		internal byte TWCR;
		internal byte TWSR = 0xf8;
		internal byte TWDR = 0xff;
		internal byte TWAR = 0xfe;
		internal byte TWAMR;
		private byte PRR;

		#region TWI modes
		/// <summary>
		/// Available TWI modes
		/// </summary>
		TwoWireMode[] _modes = new TwoWireMode[5];

		/// <summary>
		/// Current TWI mode we are in
		/// </summary>
		private TWIMode currentMode = TwoWire.TWIMode.IDLE;
		#endregion

		#region Query and Response Queues
		/// <summary>
		/// When a master query has been made this is true
		/// </summary>
		internal bool MasterQueryInitiated { get; set; } = false;

		/// <summary>
		/// Emulated slave address of this device
		/// </summary>
		internal byte interfaceSlaveAddress = 0x00;

		/// <summary>
		/// Queue containing 2-wire interface master query we are sending
		/// </summary>
		private Queue<byte> MasterQuery = new Queue<byte>();

		/// <summary>
		/// Queue with response we receive as TWI-Master
		/// </summary>
		private Queue<byte> MasterResponse = new Queue<byte>();

		/// <summary>
		/// Queue with response we return as TWI-Slave
		/// </summary>
		private Queue<byte> SlaveResponse = new Queue<byte>();

		/// <summary>
		/// Queue with bytes the Slave sended to us
		/// </summary>
		private Queue<byte> SlaveSent = new Queue<byte>();

		/// <summary>
		/// Initiate a Two-Wire interface query, this will be transmitted byte-wise
		/// </summary>
		/// <param name="query">String containing query</param>
		public void InitiateTWIQuery(string query)
		{
			// Put each character in queue
			for (int i = 0; i < query.Length; ++i)
			{
				// Each char is truncated to its low byte, so characters above 0xFF lose their high
				// bits.
				MasterQuery.Enqueue((byte)query[i]);
			}

			// Signal query is ready
			MasterQueryInitiated = true;
		}

		internal bool IsEmptyMasterQuery()
		{
			return MasterQuery.Count == 0;
		}

		public void GetMasterQuery(out byte result, out bool waiting)
		{
			// If the queue is empty, waiting is false and result is 0x00, so a real zero byte must
			// be told apart by waiting. The other Get methods work the same way.
			waiting = MasterQuery.Count > 0;
			result = 0x00;

			if (waiting)
			{
				result = MasterQuery.Dequeue();
			}
		}

		public void GetMasterResponse(out byte result, out bool waiting)
		{
			waiting = MasterResponse.Count > 0;
			result = 0x00;

			if (waiting)
			{
				result = MasterResponse.Dequeue();
			}
		}

		public byte GetEmulatedSlaveAddress()
		{
			// Strip bit 0 this will be used for the RW bit
			return (byte)(TWAR >> 1);
		}

		internal void AddInterfaceMasterResponse(byte b)
		{
			MasterResponse.Enqueue(b);
		}

		public void SetInterfaceSlaveAddress(byte address)
		{
			interfaceSlaveAddress = address;
		}


		public void SetSlaveResponse(string response)
		{
			// Delete previous response
			SlaveResponse.Clear();

			// Put each character in queue
			for (int i = 0; i < response.Length; ++i)
			{
				SlaveResponse.Enqueue((byte)response[i]);
			}
		}

		public void GetSlaveResponse(out byte result, out bool waiting)
		{
			waiting = SlaveResponse.Count > 0;
			result = 0x00;

			if (waiting)
			{
				result = SlaveResponse.Dequeue();
			}
		}

		public void AddInterfaceSlaveSent(byte b)
		{
			SlaveSent.Enqueue(b);
		}

		public void GetSlaveSent(out byte result, out bool waiting)
		{
			waiting = SlaveSent.Count > 0;
			result = 0x00;

			if (waiting)
			{
				result = SlaveSent.Dequeue();
			}
		}
		#endregion

		#region Two-Wire interface helper functions
		/// <summary>
		/// Get status of TWI interface
		/// </summary>
		/// <returns>Status code of TWI interface</returns>
		public byte GetStatus()
		{
			// Masks off the prescaler bits so status codes compare the same whatever the prescaler
			// is.
			return (byte)(TWSR & 0xfc);
		}

		/// <summary>
		/// Set the status of the TWI interface, this keeps the prescaler bits
		/// </summary>
		/// <param name="status">6 MSB bits used as status</param>
		public void SetStatus(byte status)
		{
			// Keeps the two prescaler bits and replaces the upper six, e.g. TWSR 0xF9 with status
			// 0xA8 gives 0xA9.
			TWSR = (byte)((TWSR & 0x03) + (status & 0xfc));
		}
		#endregion

		private InterruptController controller;
		private DataMemory memory;

		public TwoWire(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
		{
			this.deviceManager = deviceManager;

			// Get reference to interrupt controller and memory
			controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
			memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];

			// TWBR
			file.getRegister(0xb8).makeReadWriteRegister(() =>
			{
				return TWBR;
			},
			(content) =>
			{
				TWBR = content;
			});

			/// TWCR
			#region Getters and Setters
			bool TWCRRead(int bit) { return (TWCR & (1 << bit)) != 0; }
			// Writing a one clears the bit and writing a zero leaves it alone, so firmware clears
			// TWINT by writing 1 and a tick can only set it again.
			void TWCRWrite(int bit, bool value) { if (value) { TWCR &= (byte)~(1 << bit); } }
			#endregion
			file.getRegister(0xbc).registerBitReadHandler(TWINT, x => TWCRRead(x));
			file.getRegister(0xbc).registerBitWriteHandler(TWINT, (x,value) => TWCRWrite(x, value));
			file.getRegister(0xbc).registerBitReadHandler(TWEA, x => TWCRRead(x));
			file.getRegister(0xbc).registerBitWriteHandler(TWEA, (x, value) => BitField.Set(ref TWCR, x,value));
			file.getRegister(0xbc).registerBitReadHandler(TWSTA, x => TWCRRead(x));
			file.getRegister(0xbc).registerBitWriteHandler(TWSTA, (x, value) => BitField.Set(ref TWCR, x,value));
			file.getRegister(0xbc).registerBitReadHandler(TWSTO, x => TWCRRead(x));
			file.getRegister(0xbc).registerBitWriteHandler(TWSTO, (x, value) => BitField.Set(ref TWCR, x,value));
			// TWWC has no write handler, so firmware can only read it; the TWDR setter is what
			// changes it.
			file.getRegister(0xbc).registerBitReadHandler(TWWC, x => BitField.Get(TWCR, x));
			file.getRegister(0xbc).registerBitReadHandler(TWEN, x => TWCRRead(x));
			file.getRegister(0xbc).registerBitWriteHandler(TWEN, (x, value) => BitField.Set(ref TWCR, x, value));
			file.getRegister(0xbc).registerBitReadHandler(TWIE, x => TWCRRead(x));
			file.getRegister(0xbc).registerBitWriteHandler(TWIE, (x, value) => BitField.Set(ref TWCR, x, value));

			// TWSR
			#region Getters and Setters
			bool TWSRRead(int bit) { return (TWSR & (1 << bit)) != 0; }
			// Only the prescaler bits get write handlers, so the status bits can only be changed
			// through SetStatus.
			void TWSRWrite(int bit, bool value) { if (value) { TWSR |= (byte)(1 << bit); } else { TWSR &= (byte)~(1 << bit); } }
			#endregion
			file.getRegister(0xb9).registerBitReadHandler(TWS7, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitReadHandler(TWS6, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitReadHandler(TWS5, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitReadHandler(TWS4, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitReadHandler(TWS3, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitReadHandler(TWPS1, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitWriteHandler(TWPS1, (x, value) => TWSRWrite(x, value));
			file.getRegister(0xb9).registerBitReadHandler(TWPS0, x => TWSRRead(x));
			file.getRegister(0xb9).registerBitWriteHandler(TWPS0, (x, value) => TWSRWrite(x, value));

			// TWDR
			file.getRegister(0xbb).makeReadWriteRegister(() =>
			{
				return TWDR;
			},
			(content) =>
			{
				// A TWDR write while TWINT is clear sets TWWC and is ignored, so the byte in
				// transfer stays.
				if (!BitField.Get(TWCR, TWINT))
				{
					BitField.Set(ref TWCR, TWWC);
				}
				else
				{
					BitField.Clear(ref TWCR, TWWC);

					TWDR = content;
				}
			});

			// TWAR
			file.getRegister(0xba).makeReadWriteRegister(() =>
			{
				return TWAR;
			},
			(content) =>
			{
				TWAR = content;
			});

			// TWAMR
			file.getRegister(0xbd).makeReadWriteRegister(
			() =>
			{
				return TWAMR;
			},
			0xfe,
			(content) =>
			{
				TWAMR = content;
			},
			0xfe);

			/// PRR
			#region Getters and Setters
			bool PRRRead(int bit) { return (PRR & (1 << bit)) != 0; }
			void PRRWrite(int bit, bool value) { if (value) { PRR |= (byte)(1 << bit); } else { PRR &= (byte)~(1 << bit); } }
			#endregion
			file.getRegister(0x64).registerBitReadHandler(PRTWI, () => PRRRead(PRTWI));
			file.getRegister(0x64).registerBitWriteHandler(PRTWI, (value) => PRRWrite(PRTWI, value));

			// Store modes
			_modes[0] = new TWIIdleMode(this);
			_modes[1] = new TWIMasterTransmitMode(this);
			_modes[2] = new TWIMasterReceiveMode(this);
			_modes[3] = new TWISlaveTransmitMode(this);
			_modes[4] = new TWISlaveReceiveMode(this);

			// Receive tick events from CPU clock
			((CPUClock)clockSource.getClock(ClockSource.Clocks.clkCPU)).tickEvent += Tick;
		}

		public override void Tick()
		{
			// Setting the power reduction bit stops the unit completely, with no state advance and
			// no interrupt.
			if (BitField.Get(PRR, PRTWI)) return;

			if (!BitField.Get(TWCR, TWEN)) return;
			
			// Snapshots are taken before the mode tick so that any register a mode changes is
			// reported to memory afterwards.
			var twbr_old = TWBR;
			var twcr_old = TWCR;
			var twsr_old = TWSR;
			var twdr_old = TWDR;
			var twar_old = TWAR;
			var twamr_old = TWAMR;

			// We are idling when TWINT is cleared
			if (!BitField.Get(TWCR, TWINT)) currentMode = _modes[(int)currentMode].Tick();

			// Raise interrupt if TWINT and TWIE are set
			if (BitField.Get(TWCR, TWINT) && BitField.Get(TWCR, TWIE)) controller.SetPending(InterruptController.InterruptVectors.TWI);

			// Indicate memory changes
			if (twbr_old != TWBR) memory.IndicateRegisterChange(0xB8); 
			if (twcr_old != TWCR) memory.IndicateRegisterChange(0xBC);
			if (twsr_old != TWSR) memory.IndicateRegisterChange(0xB9);
			if (twdr_old != TWDR) memory.IndicateRegisterChange(0xBB);
			if (twar_old != TWAR) memory.IndicateRegisterChange(0xBA);
			if (twamr_old != TWAMR) memory.IndicateRegisterChange(0xBD);
		}

		public override void Reset()
		{
			TWBR = 0;
			TWCR = 0;
			TWSR = 0xf8;
			TWDR = 0xff;
			TWAR = 0xfe;
			TWAMR = 0x00;
			// The query and response queues are not emptied here, so queued bytes outlive a reset.
			currentMode = TWIMode.IDLE;
		}
	}
}
