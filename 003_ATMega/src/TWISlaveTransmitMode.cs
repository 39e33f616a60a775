using emulare;

namespace ATMega
{
	/// <summary>
	/// Two-wire interface Slave Transmit Mode
	/// </summary>
	class TWISlaveTransmitMode : TwoWireMode
	{
		internal TWISlaveTransmitMode(TwoWire device) : base(device) {}

		/// <summary>
		/// Emulate a tick in SLAVE TRANSMIT mode
		/// </summary>
		/// <returns>Next mode we should be in</returns>
		internal override TwoWire.TWIMode Tick()
		{
			// Slave Transmitter
			switch (_device.GetStatus())
			{
				// Own SLA+R has been received; ACK has been returned
				case 0xA8:
				case 0xB0:
				case 0xB8:
					// Setting TWINT stops further mode ticks until firmware clears it again.
					BitField.Set(ref _device.TWCR, TwoWire.TWINT);
					// The byte is handed to the emulated master at once, with no bus timing.
					_device.AddInterfaceMasterResponse(_device.TWDR);
					if (BitField.Get(_device.TWCR, TwoWire.TWEA))
					{
						// TWEA chooses whether more bytes follow (0xB8) or this was the last one
						// (0xC8).
						_device.SetStatus(0xB8);
					}
					else
					{
						_device.SetStatus(0xC8);
					}
					break;

				// Data byte in TWDR has been transmitted; NOT ACK has been received
				// Last data byte in TWDR has been transmitted (TWEA = “0”); ACK has been received
				case 0xC0:
				case 0xC8:
					BitField.Set(ref _device.TWCR, TwoWire.TWINT);
					// In every flag combination the mode returns to IDLE; TWSTA only decides
					// whether the status becomes 0x08 or 0xF8.
					if (!BitField.Get(_device.TWCR, TwoWire.TWSTA) &&
						!BitField.Get(_device.TWCR, TwoWire.TWSTO) &&
						!BitField.Get(_device.TWCR, TwoWire.TWEA))
					{
						_device.SetStatus(0xF8);
						return TwoWire.TWIMode.IDLE;
					}
					if (!BitField.Get(_device.TWCR, TwoWire.TWSTA) &&
						!BitField.Get(_device.TWCR, TwoWire.TWSTO) &&
						BitField.Get(_device.TWCR, TwoWire.TWEA))
					{
						_device.SetStatus(0xF8);
						return TwoWire.TWIMode.IDLE;
					}
					if (BitField.Get(_device.TWCR, TwoWire.TWSTA) &&
						!BitField.Get(_device.TWCR, TwoWire.TWSTO) &&
						!BitField.Get(_device.TWCR, TwoWire.TWEA))
					{
						_device.SetStatus(0x08);
						return TwoWire.TWIMode.IDLE;
					}
					if (BitField.Get(_device.TWCR, TwoWire.TWSTA) &&
						!BitField.Get(_device.TWCR, TwoWire.TWSTO) &&
						BitField.Get(_device.TWCR, TwoWire.TWEA))
					{
						_device.SetStatus(0x08);
						return TwoWire.TWIMode.IDLE;
					}
					// If TWSTO is set, no branch matches and the mode stays in slave transmit.
					break;
			}

			// Any other status leaves the mode unchanged.
			return TwoWire.TWIMode.SLAVE_TRANSMIT;
		}
	}
}
