/*
 * Emulates an AVR USART0 by attaching handlers for the UDR0, UCSR0A/B/C, UBRR0L/H and PRR0
 * addresses in the RegisterFile that read and write private byte fields, and links them to a
 * SerialPort. Incoming bytes, from the port's DataReceived event or from AddUserData, wait in a
 * queue and are moved into UDR one at a time when the program reads the data register. Writing
 * UDR0 sends a byte to the port and raises DataSend. On each CPU clock tick, Tick copies frame
 * settings to the port, marks pending USART interrupts and reports changed registers to
 * DataMemory. Queue access takes lock(this), since DataReceived runs on another thread.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using emulare;
namespace ATMega
{
	public class USART0 : ClockedAVRDevice
	{
		private const int RXC0 = 7;
		private const int TXC0 = 6;
		private const int UDRE0 = 5;
		private const int FE0 = 4;
		private const int DOR0 = 3;
		private const int UPE0 = 2;
		private const int U2X0 = 1;
		private const int MPCM0 = 0;

		private const int RXCIE0 = 7;
		private const int TXCIE0 = 6;
		private const int UDRIE0 = 5;
		private const int RXEN0 = 4;
		private const int TXEN0 = 3;
		private const int UCSZ02 = 2;
		private const int RXB80 = 1;
		private const int TXB80 = 0;

		private const int UMSEL01 = 7;
		private const int UMSEL00 = 6;
		private const int UPM01 = 5;
		private const int UPM00 = 4;
		private const int USBS0 = 3;
		private const int UCSZ01 = 2;
		private const int UCSZ00 = 1;
		private const int UCPOL0 = 0;

		private const int PRUSART0 = 1;

		private const int UDR0 = 0xC6;
		private const int UCSR0A_ADDR = 0xC0;
		private const int UCSR0B_ADDR = 0xC1;
		private const int UCSR0C_ADDR = 0xC2;
		private const int UBRR0L_ADDR = 0xC4;
		private const int UBRR0H_ADDR = 0xC5;
		private const int PRR0 = 0x64;
		
		private byte UDR;
		/// <summary>
		/// UDRE0 starts set and nothing here clears it, so the data register always reads as ready
		/// for a new byte.
		/// </summary>
		private byte UCSR0A = 1 << UDRE0;
		private byte UCSR0B;
		/// <summary>
		/// UCSZ01 and UCSZ00 set, which getNumDataBits maps to 8 data bits.
		/// </summary>
		private byte UCSR0C = (1 << UCSZ01) | (1 << UCSZ00);
		private byte UBRR0L;
		private byte UBRR0H;
		private byte PRR;

		public string SerialPortName
		{
			get;
			private set;
		}

		/// <summary>
		/// Received bytes waiting to be moved into UDR; filled by SerialDataReceived and
		/// AddUserData, drained by ReceiveByte, emptied by Reset and by clearing RXEN0.
		/// </summary>
		private Queue<byte> incommingData = new Queue<byte>();
		
		private SerialPort serialport;

		/// <summary>
		/// Indexed by the three UCSZ0 bits with UCSZ02 as the high bit; indexes 4 to 6 give 5 and
		/// index 7 gives 9.
		/// </summary>
		private int[] databitValues = {5, 6, 7, 8, 5, 5, 5, 9};


		/// <summary>
		/// Indexed by the UPM01:UPM00 pair from UCSR0C; index 1 maps to None like index 0.
		/// </summary>
		private Parity[] parities =
		{
			Parity.None, Parity.None, Parity.Even, Parity.Odd
		};

		private StopBits[] stopBits =
		{
			StopBits.One, StopBits.Two
		};
		
		
		public event EventHandler<USARTSendEventArgs> DataSend;

		private InterruptController controller;
		

		private DataMemory memory;
		
		public USART0(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
		{
			this.deviceManager = deviceManager;

			// Both devices are fetched once here, so they must already be registered in the
			// DeviceManager under these keys.
			controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
			memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];

			// UDR0 is a byte register: reads take received data, writes transmit.
			file.getRegister(UDR0).makeReadWriteRegister((ReadDataRegister), (WriteDataRegister));

			// UCSR0A is bit-specific: only TXC0, U2X0 and MPCM0 accept writes, while RXC0, UDRE0
			// and the error bits can only be read by the program.
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(RXC0, ReadRXC0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(TXC0, ReadTXC0);
			file.getRegister(UCSR0A_ADDR).registerBitWriteHandler(TXC0, WriteTXC0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(UDRE0, ReadUDRE0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(FE0, ReadFE0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(DOR0, ReadDOR0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(UPE0, ReadUPE0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(U2X0, ReadU2X0);
			file.getRegister(UCSR0A_ADDR).registerBitWriteHandler(U2X0, WriteU2X0);
			file.getRegister(UCSR0A_ADDR).registerBitReadHandler(MPCM0, ReadMPCM0);
			file.getRegister(UCSR0A_ADDR).registerBitWriteHandler(MPCM0, WriteMPCM0);

			// In UCSR0B, RXB80 has no write handler, so program writes to it are ignored.
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(RXCIE0, ReadRXCIE0);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(RXCIE0, WriteRXCIE0);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(TXCIE0, ReadTXCIE0);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(TXCIE0, WriteTXCIE0);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(UDRIE0, ReadUDRIE0);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(UDRIE0, WriteUDRIE0);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(RXEN0, ReadRXEN0);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(RXEN0, WriteRXEN0);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(TXEN0, ReadTXEN0);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(TXEN0, WriteTXEN0);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(UCSZ02, ReadUCSZ02);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(UCSZ02, WriteUCSZ02);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(RXB80, ReadRXB80);
			file.getRegister(UCSR0B_ADDR).registerBitReadHandler(TXB80, ReadTXB80);
			file.getRegister(UCSR0B_ADDR).registerBitWriteHandler(TXB80, WriteTXB80);

			file.getRegister(UCSR0C_ADDR).makeReadWriteRegister(ReadUCSR0C, WriteUCSR0C);

			file.getRegister(UBRR0L_ADDR).makeReadWriteRegister(ReadUBRR0L, WriteUBRR0L);
			// Only the low four bits of UBRR0H are read or stored.
			file.getRegister(UBRR0H_ADDR).makeReadWriteRegister(ReadUBRR0H, 0x0F, WriteUBRR0H, 0x0F);

			// PRR0 gets a handler only for PRUSART0, which Tick checks to halt the device.
			file.getRegister(PRR0).registerBitReadHandler(PRUSART0, ReadPRUSART0); 
			file.getRegister(PRR0).registerBitWriteHandler(PRUSART0, WritePRUSART0);

			try
			{
				// The port is built with fixed 9600 baud 8N1 settings and left closed; Reset or
				// ChangeSerialPort opens it. If this block throws, the message is logged and
				// construction continues.
				serialport = new SerialPort("COM7", 9600, Parity.None, 8, StopBits.One);
				// One char per byte both ways (the default ASCII turns bytes from 0x80 into '?').
				serialport.Encoding = System.Text.Encoding.GetEncoding(28591);
				
				serialport.DataReceived += SerialDataReceived;
				serialport.Close();
				
				serialport.WriteTimeout = 10; // hopefully this is not a bad idea
			}
			catch (Exception e)
			{
				Logger.Add(e.Message);
			}

			((CPUClock)clockSource.getClock(ClockSource.Clocks.clkCPU)).tickEvent += Tick;
		}

		private int getNumDataBits()
		{
			// Builds a 0-7 index from UCSZ01:UCSZ00 (UCSR0C bits 2:1, shifted down) plus 4 when
			// UCSZ02 is set. Example: UCSR0C = 0x06 gives 3, so 8 bits; with UCSZ02 also set the
			// index is 7, so 9 bits.
			return databitValues[(UCSR0C >> 1 & 3) + (UCSR0B & (1 << UCSZ02))];
		}
		/// <summary>
		/// Runs on every CPU clock tick.
		/// </summary>
		public override void Tick()
		{
			// return early if PRUSART0 is set
			if(BitField.Get(PRR, PRUSART0))
			{
				return;
			}
			
			// Snapshot of the register fields, compared at the end so DataMemory is told only
			// about registers whose value differs.
			byte UDR_old = UDR;
			byte UCSR0A_old = UCSR0A;
			byte UCSR0B_old = UCSR0B;
			byte UCSR0C_old = UCSR0C;
			byte UBRR0L_old = UBRR0L;
			byte UBRR0H_old = UBRR0H;
			
			// set serial params

			if(serialport != null)
			{
			// Each port setting is written only when it differs from the port's current one, so an
			// unchanged configuration costs no setter calls per tick; failures are logged and the
			// tick continues.
			int numDataBits = getNumDataBits();
			if(serialport.DataBits != numDataBits)
			{
				try
				{
					serialport.DataBits = numDataBits;
				}
				catch
				{
					Logger.Add("Serial: could not set number of data bits");
				}
			}

			// UPM01:UPM00 from UCSR0C bits 5:4; for example UCSR0C = 0x20 gives index 2, Even
			// parity.
			Parity parity = parities[(UCSR0C >> 4) & 3];
			if(serialport.Parity != parity)
			{
				try
				{
					serialport.Parity = parity;
				}
				catch
				{
					Logger.Add("Serial: could not set number of data bits");
				}
			}
			
			// USBS0 (bit 3) selects one or two stop bits.
			StopBits sb = stopBits[(UCSR0C >> USBS0) & 1];
			if(serialport.StopBits != sb)
			{
				try
				{
					serialport.StopBits = sb;
				}
				catch
				{
					Logger.Add("Serial: could not set number of stop bits");
				}
			}
			
			// baud rate

			int baudRate = 9600;
			// The port baud rate is held at 9600; UBRR0L and UBRR0H do not affect it.
			if(serialport.BaudRate != baudRate)
			{
				try
				{
					serialport.BaudRate = baudRate;
				}
				catch
				{
					Logger.Add("Serial: could not set baud rate");
				}
			}
			
			
			}

			// Each interrupt is marked pending on every tick while both its enable bit and its
			// flag are set. RXC0 stays set until the queue empties and TXC0 until cleared, and
			// UDRE0 is never cleared, so UDRIE0 alone keeps the UDRE interrupt pending.
			if(BitField.Get(UCSR0B, RXCIE0) && BitField.Get(UCSR0A, RXC0))
			{
				controller.SetPending(InterruptController.InterruptVectors.USART_RX);
			}
			if(BitField.Get(UCSR0B, TXCIE0) && BitField.Get(UCSR0A, TXC0))
			{
				controller.SetPending(InterruptController.InterruptVectors.USART_TX);
				// Entering the TX-complete interrupt clears TXC0.
				controller.setIntVecClearer(InterruptController.InterruptVectors.USART_TX, () => BitField.Clear(ref UCSR0A, TXC0));
			}
			if(BitField.Get(UCSR0B, UDRIE0) && BitField.Get(UCSR0A, UDRE0))
			{
				controller.SetPending(InterruptController.InterruptVectors.USART_UDRE);
			}

			// Reports each register whose field changed, by its I/O address.
			if(UDR != UDR_old)
			{
				memory.IndicateRegisterChange(UDR0);
			}
			if(UCSR0A != UCSR0A_old)
			{
				memory.IndicateRegisterChange(UCSR0A_ADDR);
			}
			if(UCSR0B != UCSR0B_old)
			{
				memory.IndicateRegisterChange(UCSR0B_ADDR);
			}
			if(UCSR0C != UCSR0C_old)
			{
				memory.IndicateRegisterChange(UCSR0C_ADDR);
			}
			if(UBRR0L != UBRR0L_old)
			{
				memory.IndicateRegisterChange(UBRR0L_ADDR);
			}
			if(UBRR0H != UBRR0H_old)
			{
				memory.IndicateRegisterChange(UBRR0H_ADDR);
			}
		}

		/// <summary>
		/// Replaces the port with a new one on the given name at 9600 8N1 and opens it. On any
		/// failure the message is logged and the port is closed, disposed and set to null, so Tick
		/// skips port settings and port writes fail silently; SerialPortName keeps its previous
		/// value.
		/// </summary>
		public void ChangeSerialPort(string port)
		{
			try
			{
				if(serialport != null)
				{
					if(serialport.IsOpen)
					{
						serialport.Close();
					}
					serialport.Dispose();
				}
				
				serialport = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);
				serialport.Encoding = System.Text.Encoding.GetEncoding(28591);
				serialport.DataReceived += SerialDataReceived;

				serialport.Open();
				serialport.WriteTimeout = 10;

				SerialPortName = port;
				Logger.Add("Serial port changed to " + port);
			}
			catch (Exception e)
			{
				Logger.Add(e.Message);
				if(serialport != null)
				{
					if(serialport.IsOpen)
					{
						serialport.Close();
					}
					serialport.Dispose();
					serialport = null;
				}
			}
		}

		public override void Reset()
		{
			// Reopens the port, closing it first if open, so it is open after Reset; errors,
			// including a null port, are swallowed. Queued input is discarded under the lock.
			lock(this)
			{
				try
				{
					if(serialport.IsOpen)
					{
						serialport.Close();
					}
					serialport.Open();
				}
				catch {}
			
				incommingData.Clear();
			}
			
			// Register fields return to their power-on values: UDRE0 set, 8 data bits, everything
			// else clear; UDR and PRR keep their values.
			UCSR0A = (1 << 5);
			UCSR0B = 0;
			UCSR0C = (1 << 2) | (1 << 1);
			UBRR0L = 0;
			UBRR0H = 0;
		}
		
		private void SerialDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// Runs on the port's event thread. With the 28591 encoding each char is one byte from
			// 0 to 255, so the cast keeps the received value. RXC0 is set after the whole chunk is
			// queued.
			lock(this)
			{
				try
				{
					string s = serialport.ReadExisting();
					for(int i = 0; i < s.Length; i++)
					{
						incommingData.Enqueue((byte)s[i]);
					}
					BitField.Set(ref UCSR0A, RXC0);
				}
				catch
				{
					Logger.Add("Problem receiving USART data");
				}
			}
		}
		
		private void ReceiveByte()
		{
			// Moves one byte from the queue into UDR only while the receiver is enabled. RXC0 is
			// cleared only once the queue becomes empty, so it stays set while bytes wait; with an
			// empty queue UDR keeps its last byte.
			if(BitField.Get(UCSR0B, RXEN0))
			{
				lock(this)
				{
					if(incommingData.Count > 0) UDR = incommingData.Dequeue();
					if(incommingData.Count == 0) BitField.Clear(ref UCSR0A, RXC0);
				}
			}
		}

		private void SendByte(byte b)
		{
			// Does nothing unless TXEN0 is set. Write errors, such as the 10 ms timeout, are
			// ignored, yet DataSend is still raised with a null sender and TXC0 is set, which Tick
			// turns into a TX interrupt when TXCIE0 is on.
			if(BitField.Get(UCSR0B, TXEN0))
			{
				try
				{
					serialport.Write((((char)b).ToString()));
				}
				catch{}
				
				if(DataSend != null)
				{
					DataSend(null, new USARTSendEventArgs((((char)b).ToString())));
				}
				BitField.Set(ref UCSR0A, TXC0);
			}
		}

		public void AddUserData(ushort[] s)
		{
			// Queues the low byte of each value; for example 0x0141 becomes 0x41.
			lock(this)
			{
				for(int i = 0; i < s.Length; i++)
				{
					incommingData.Enqueue((byte)s[i]);
				}
				BitField.Set(ref UCSR0A, RXC0);
			}
		}
		private byte ReadDataRegister()
		{
			// In 9-bit mode reading UDR0 does not dequeue; ReadRXB80 does that instead, so the
			// program must read UCSR0B first. Because Register calls every bit handler on a read,
			// any read of UCSR0B in that mode takes the next byte.
			if(getNumDataBits() < 9)
			{
				ReceiveByte();
			}

			return UDR;
		}

		private void WriteDataRegister(byte content)
		{
			SendByte(content);
		}

		private bool ReadRXC0()
		{
			bool b;
			lock(this)
			{
				b = BitField.Get(UCSR0A, RXC0);
			}
			return b;
		}

		private bool ReadTXC0()
		{
			return BitField.Get(UCSR0A, TXC0);
		}

		private void WriteTXC0(bool content)
		{
			// Writing 1 clears TXC0; writing 0 leaves it.
			if(content)
			{
				BitField.Clear(ref UCSR0A, TXC0);
			}
		}

		private bool ReadUDRE0()
		{
			
			return BitField.Get(UCSR0A, UDRE0);
		}

		private bool ReadFE0()
		{
			return BitField.Get(UCSR0A, FE0);
		}

		private bool ReadDOR0()
		{
			return BitField.Get(UCSR0A, DOR0);
		}

		private bool ReadUPE0()
		{
			return BitField.Get(UCSR0A, UPE0);
		}

		private bool ReadU2X0()
		{
			return BitField.Get(UCSR0A, U2X0);
		}

		private void WriteU2X0(bool content)
		{
			BitField.Set(ref UCSR0A, U2X0, content);
		}

		private bool ReadMPCM0()
		{
			return BitField.Get(UCSR0A, MPCM0);
		}

		private void WriteMPCM0(bool content)
		{
			BitField.Set(ref UCSR0A, MPCM0, content);
		}

		private bool ReadRXCIE0()
		{
			return BitField.Get(UCSR0B, RXCIE0);
		}

		private void WriteRXCIE0(bool value)
		{
			BitField.Set(ref UCSR0B, RXCIE0, value);
		}

		private bool ReadTXCIE0()
		{
			return BitField.Get(UCSR0B, TXCIE0);
		}

		private void WriteTXCIE0(bool value)
		{
			BitField.Set(ref UCSR0B, TXCIE0, value);
		}

		private bool ReadUDRIE0()
		{
			return BitField.Get(UCSR0B, UDRIE0);
		}

		private void WriteUDRIE0(bool value)
		{
			BitField.Set(ref UCSR0B, UDRIE0, value);
		}

		private bool ReadRXEN0()
		{
			return BitField.Get(UCSR0B, RXEN0);
		}

		private void WriteRXEN0(bool value)
		{
			BitField.Set(ref UCSR0B, RXEN0, value);
			// Disabling the receiver drops queued bytes and clears RXC0.
			if(!value)
			{
				lock(this)
				{
					BitField.Set(ref UCSR0A, RXC0, false);
					incommingData.Clear();
				}
			}
		}

		private bool ReadTXEN0()
		{
			return BitField.Get(UCSR0B, TXEN0);
		}

		private void WriteTXEN0(bool value)
		{
			// Only setting has effect, so TXEN0 stays set until Reset zeroes UCSR0B.
			if(value) // doesn't get cleared when the stream is dumped
				BitField.Set(ref UCSR0B, TXEN0, value);
		}

		private bool ReadUCSZ02()
		{
			return BitField.Get(UCSR0B, UCSZ02);
		}

		private void WriteUCSZ02(bool value)
		{
			BitField.Set(ref UCSR0B, UCSZ02, value);
		}

		private bool ReadRXB80()
		{
			if(getNumDataBits() == 9)
			{
				ReceiveByte();
			}
			return BitField.Get(UCSR0B, RXB80);
		}

		private bool ReadTXB80()
		{
			return BitField.Get(UCSR0B, TXB80);
		}

		private void WriteTXB80(bool value)
		{
			BitField.Set(ref UCSR0B, TXB80, value);
		}

		private byte ReadUCSR0C()
		{
			return UCSR0C;
		}

		private void WriteUCSR0C(byte content)
		{
			// Stored whole; Tick reads the frame settings from this field.
			UCSR0C = content;
		}

		private byte ReadUBRR0L()
		{
			return UBRR0L;
		}

		private void WriteUBRR0L(byte content)
		{
			UBRR0L = content;
		}

		private byte ReadUBRR0H()
		{
			return UBRR0H;
		}

		private void WriteUBRR0H(byte content)
		{
			UBRR0H = content;
		}

		private bool ReadPRUSART0()
		{
			return BitField.Get(PRR, PRUSART0);
		}

		private void WritePRUSART0(bool content)
		{
			// Setting PRUSART0 makes Tick return at once, stopping interrupts and change reports,
			// while register reads and writes still reach these handlers.
			BitField.Set(ref PRR, PRUSART0, content);
		}
	}
}
