/*
 * Models one 8-bit I/O register whose value is not stored here but produced and consumed by
 * registered callbacks, in one of two modes. In bit-specific mode each bit has its own read and
 * write handler. Otherwise a single byte handler is used, filtered by read and write masks,
 * optionally with write-one-to-clear flag behaviour. The last registration call decides the mode,
 * so one register should not mix byte handlers and bit handlers.
 */
using emulare;
namespace ATMega
{
	public class Register
	{
		public bool BitSpecific
		{
			get;
			set;
		}
		
		/// <summary>
		/// Two handler kinds per bit: the first receives the bit index, the second takes no
		/// argument; when both exist for a bit, the first wins.
		/// </summary>
		private RegisterBitReadHandler[] readBitHandlers;
		private RegisterBitWriteHandler[] writeBitHandlers;
		
		private RegisterBitReadHandler1[] readBitHandlers1;
		private RegisterBitWriteHandler1[] writeBitHandlers1;
		
		private RegisterReadHandler readHandler;
		private RegisterWriteHandler writeHandler;
		/// <summary>
		/// Zero until a byte handler is registered; byte reads and writes are ANDed with these.
		/// </summary>
		private byte readMask, writeMask;

		private bool isInterruptFlagRegister;

		public Register()
		{
			readBitHandlers = new RegisterBitReadHandler[8];
			writeBitHandlers = new RegisterBitWriteHandler[8];

			readBitHandlers1 = new RegisterBitReadHandler1[8];
			writeBitHandlers1 = new RegisterBitWriteHandler1[8];
			
			readMask = writeMask = 0;
			isInterruptFlagRegister = false;
		}

		public byte content
		{
			get
			{
				// Every bit's read handler is called on each read, so a handler with side effects
				// (such as consuming data) acts whenever the whole register is read. Bits without
				// a handler read as 0.
				if(BitSpecific)
				{
					byte b = 0;
					for(int i = 0; i < 8; i++)
					{
						if(readBitHandlers[i] != null && readBitHandlers[i](i))
						{
							BitField.Set(ref b, i);
						}
						else if(readBitHandlers1[i] != null && readBitHandlers1[i]())
						{
							BitField.Set(ref b, i);
						}
					}
					return(b); 
				}
				else if(readHandler != null) return((byte)(readHandler() & readMask));
				return(0);
			}
			set
			{
				if(BitSpecific)
				{
					byte b = value;
					// Bits are dispatched from bit 0 upward by shifting; a bit with no write
					// handler is ignored.
					for(int i = 0; i < 8; i++)
					{
						if((b & 0x01) == 0x01)
						{
							if(writeBitHandlers[i] != null) writeBitHandlers[i](i, true);
							else if(writeBitHandlers1[i] != null) writeBitHandlers1[i](true);
						}
						else
						{
							if(writeBitHandlers[i] != null) writeBitHandlers[i](i, false);
							else if(writeBitHandlers1[i] != null) writeBitHandlers1[i](false);
						}
						b >>= 1;
					}
				}
				else if(isInterruptFlagRegister)
				{
					// Writing 1 clears that flag; the other flags keep their value.
					byte newVal = readHandler != null ? readHandler() : (byte)0;
					// Example: current value 0b0110, writing 0b0010 with writeMask 0xFF clears bit
					// 1 and passes 0b0100 to the write handler; writing 0 passes the value
					// unchanged.
					byte mask = (byte)((byte)value & writeMask);
					for(int i = 0; i < 8; i++)
					{
						if(BitField.Get(mask, i) && BitField.Get(value, i))
						{
							BitField.Clear(ref newVal, i);
						}
					}
					writeHandler(newVal);
				}
				else if(writeHandler != null)
				{
					// Example: UBRR0H uses mask 0x0F, so writing 0xAB passes 0x0B.
					byte b = (byte)((byte)value & writeMask);
					writeHandler(b);
				}
			}
		}

		public void registerBitReadHandler(int bit, RegisterBitReadHandler handler)
		{
			readBitHandlers[bit] = handler;
			// Any bit registration switches the register to bit-specific mode.
			BitSpecific = true;
		}

		public void registerBitReadHandler(int bit, RegisterBitReadHandler1 handler)
		{
			readBitHandlers1[bit] = handler;
			BitSpecific = true;
		}

		public void registerBitWriteHandler(int bit, RegisterBitWriteHandler handler)
		{
			writeBitHandlers[bit] = handler;
			BitSpecific = true;
		}

		public void registerBitWriteHandler(int bit, RegisterBitWriteHandler1 handler)
		{
			writeBitHandlers1[bit] = handler;
			BitSpecific = true;
		}

		public void registerReadHandler(RegisterReadHandler handler)
		{
			readHandler = handler;
			BitSpecific = false;
			// Switches to byte mode with a full mask; the masked overloads call this first and
			// then narrow the mask, so that order matters.
			readMask = 0xFF;
		}

		public void registerWriteHandler(RegisterWriteHandler handler)
		{
			writeHandler = handler;
			BitSpecific = false;
			writeMask = 0xFF;
		}

		public void registerReadHandler(RegisterReadHandler handler, byte mask)
		{
			registerReadHandler(handler);
			readMask = mask;
		}

		public void registerWriteHandler(RegisterWriteHandler handler, byte mask)
		{
			registerWriteHandler(handler);
			writeMask = mask;
		}

		public void makeReadWriteRegister(RegisterReadHandler readHandler,
											byte readMask,
											RegisterWriteHandler writeHandler,
											byte writeMask)
		{
			registerReadHandler(readHandler, readMask);
			registerWriteHandler(writeHandler, writeMask);
			// Clears the flag mode in case this register was earlier set up as an interrupt flag
			// register.
			isInterruptFlagRegister = false;
		}

		public void makeReadWriteRegister(RegisterReadHandler readHandler,
											RegisterWriteHandler writeHandler)
		{
			registerReadHandler(readHandler);
			registerWriteHandler(writeHandler);
			isInterruptFlagRegister = false;
		}

		public void makeInterruptFlagRegister(RegisterReadHandler readHandler,
											byte readMask,
											RegisterWriteHandler writeHandler,
											byte writeMask)
		{
			makeReadWriteRegister(readHandler, readMask, writeHandler, writeMask);
			// Must come after the call above, which sets the flag back to false.
			isInterruptFlagRegister = true;
		}

		public void makeInterruptFlagRegister(RegisterReadHandler readHandler,
											RegisterWriteHandler writeHandler)
		{
			makeReadWriteRegister(readHandler, writeHandler);
			isInterruptFlagRegister = true;
		}
	}
}
