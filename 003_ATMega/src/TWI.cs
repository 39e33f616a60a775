namespace ATMega
{
    using emulare;

    /*
     * The Two-wire Serial Interface (TWI) is ideally suited for typical microcontroller applications.
     * The TWI protocol allows the systems designer to interconnect up to 128 different devices using
     * only two bi-directional bus lines, one for clock (SCL) and one for data (SDA).
     */
    internal abstract class TwoWireMode
    {
        /// <summary>
        /// Every mode reads and writes registers on this shared device, so state carries over
        /// between modes through TWCR, TWDR and the status register.
        /// </summary>
        protected TwoWire _device;

        /// <summary>
        /// Runs one step and returns the mode to use on the next tick; returning the current mode
        /// keeps the same state.
        /// </summary>
        internal abstract TwoWire.TWIMode Tick();

        internal TwoWireMode(TwoWire device)
        {
            _device = device;
        }
    }

    internal class TWIIdleMode : TwoWireMode
    {
        internal TWIIdleMode(TwoWire device)
            : base(device)
        {
        }

        /// <summary>
        /// Handles the status left by a START, and on 0xF8 either answers a pending master query or
        /// starts a transfer.
        /// </summary>
        internal override TwoWire.TWIMode Tick()
        {
            byte status = _device.GetStatus();

            switch (status) {
                case 0x08:    // START condition transmitted
                case 0x10:    // REPEATED START condition transmitted
                    // Bit 7 of TWCR is set on every handled status, as every mode here does.
                    BitField.Set(ref _device.TWCR, 7);
                    // Bit 0 of TWDR (R/W) picks read or write; either way the mode is entered,
                    // with the status telling whether the address matched.
                    if (BitField.Get(_device.TWDR, 0))
                    {
                        // mask out the last (read/write) bit
                        if (((_device.TWDR & 0xFE) >> 1) == _device.interfaceSlaveAddress)
                        {
                            _device.SetStatus(0x40);
                            return TwoWire.TWIMode.MASTER_RECEIVE;
                        }
                        else
                        {
                            _device.SetStatus(0x48);
                            return TwoWire.TWIMode.MASTER_RECEIVE;
                        }
                    }
                    else
                    {
                        // A zero TWDR is treated as a match just like the own address, giving
                        // status 0x18.
                        if ((_device.TWDR == 0) || ((_device.TWDR & 0xFE) >> 1 == _device.interfaceSlaveAddress))       // if the slave address is all 0's
                        {
                            _device.SetStatus(0x18);
                            return TwoWire.TWIMode.MASTER_TRANSMIT;
                        }
                        else
                        {
                            _device.SetStatus(0x20);
                            return TwoWire.TWIMode.MASTER_TRANSMIT;
                        }
                    }
                case 0xF8:  // see if there's a master query
                    if (_device.MasterQueryInitiated)
                    {
                        // A query with no data gives 0xA8 and SLAVE_TRANSMIT, which has no mode
                        // class among those shown.
                        if (_device.IsEmptyMasterQuery())
                        {
                            _device.SetStatus(0xA8);
                            return TwoWire.TWIMode.SLAVE_TRANSMIT;
                        }
                        else
                        {
                            _device.SetStatus(0x60);
                            return TwoWire.TWIMode.SLAVE_RECEIVE;
                        }
                    }
                    else
                    {
                        // if the Interface isn't currently waiting, send a start condition; TWINT
                        // tells the program that it went out, so 0x08 stands until TWINT is cleared
                        if (BitField.Get(_device.TWCR, 5)) {
                            _device.SetStatus(0x08);
                            BitField.Set(ref _device.TWCR, 7);
                        }
                        return TwoWire.TWIMode.IDLE;
                    }
            }
            return TwoWire.TWIMode.IDLE;
        }
    }

    internal class TWIMasterTransmitMode : TwoWireMode
    {
        internal TWIMasterTransmitMode(TwoWire device)
            : base(device)
        {
        }

        internal override TwoWire.TWIMode Tick()
        {
            byte status = _device.GetStatus();
            switch (status) {
                case 0x18:       // SLA+W has been transmitted, ACK has been received
                case 0x20:       // SLA+W has been transmitted, NOT ACK has been received
                case 0x28:       // data byte has been transmitted, ACK has been received
                case 0x30:       // data byte has been transmitted, NOT ACK has been received
                    BitField.Set(ref _device.TWCR, 7);
                    // Bits 5 and 4 of TWCR select the next step: neither sends TWDR, 5 alone
                    // repeats a start, 4 alone stops, both stop then start.
                    if ((!BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)))
                    {
                        _device.AddInterfaceSlaveSent(_device.TWDR);
                        // Staying at 0x28 means each later tick with neither bit set sends TWDR
                        // again.
                        _device.SetStatus(0x28);
                        break;
                    }
                    else if ((BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)))
                    {
                        _device.SetStatus(0x10);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((!BitField.Get(_device.TWCR, 5)) && (BitField.Get(_device.TWCR, 4)))
                    {
                        _device.SetStatus(0xF8);
                        // Bit 4 is cleared once the stop is handled, so it does not fire again on
                        // the next transfer.
                        BitField.Clear(ref _device.TWCR, 4);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((BitField.Get(_device.TWCR, 5)) && (BitField.Get(_device.TWCR, 4)))
                    {
                        _device.SetStatus(0x08);
                        BitField.Clear(ref _device.TWCR, 4);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else
                        break;
            }
            return TwoWire.TWIMode.MASTER_TRANSMIT;
        }
    }

    internal class TWIMasterReceiveMode : TwoWireMode
    {
        internal TWIMasterReceiveMode(TwoWire device)
            : base(device)
        {
        }

        internal override TwoWire.TWIMode Tick()
        {
            byte status = _device.GetStatus();
            switch (status) {
                case 0x40:   // SLA+R has been transmitted, ACK has been received
                case 0x50:   // data byte has been received, ACK has been returned
                    BitField.Set(ref _device.TWCR, 7);
                    // Only with neither bit set is a slave byte fetched; TWDR keeps its old value
                    // when the slave has nothing to send.
                    if ((!BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)))
                    {
                        // Bit 6 clear is only logged; the status stays as it was and no NOT ACK
                        // status is set.
                        if (!BitField.Get(_device.TWCR, 6)) {
                            Logger.Add("TWI send NOT ACK");
                        }
                        byte @by;
                        bool sendMessage;
                        _device.GetSlaveResponse(out @by, out sendMessage);
                        if (sendMessage) {
                            _device.TWDR = @by;
                        }
                    }
                    break;
                case 0x48:   // SLA+R has been transmitted, NOT ACK has been received
                case 0x58:   // data byte has been received, NOT ACK has been returned
                    BitField.Set(ref _device.TWCR, 7);
                    if ((BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)))
                    {
                        _device.SetStatus(0x10);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((!BitField.Get(_device.TWCR, 5)) && (BitField.Get(_device.TWCR, 4)))
                    {
                        _device.SetStatus(0xF8);
                        BitField.Clear(ref _device.TWCR, 4);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((BitField.Get(_device.TWCR, 5)) && (BitField.Get(_device.TWCR, 4)))
                    {
                        _device.SetStatus(0x08);
                        BitField.Clear(ref _device.TWCR, 4);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else
                        break;
            }
            return TwoWire.TWIMode.MASTER_RECEIVE;
        }
    }

    internal class TWISlaveReceiveMode : TwoWireMode
    {
        internal TWISlaveReceiveMode(TwoWire device)
            : base(device)
        {
        }

        internal override TwoWire.TWIMode Tick()
        {
            byte status = _device.GetStatus();
            switch (status) {
                case 0x60:           // Own SLA+W has been received, ACK has been returned
                case 0x70:           // General call address has been received, ACK has been returned
                case 0x80:           // Previously addressed with own SLA+W; data has been received; ACK has been returned
                case 0x90:           // Previously addressed with general call; data has been received; ACK has been returned
                    BitField.Set(ref _device.TWCR, 7);
                    byte @by;
                    bool success;
                    // A failed read of the master query gives 0xA0, which the next tick treats as
                    // a stop while still addressed.
                    _device.GetMasterQuery(out @by, out success);
                    if (success)
                    {
                        _device.TWDR = @by;
                        // Bit 6 of TWCR decides between the ACK status 0x80 and the NOT ACK status
                        // 0x88 for the byte just stored.
                        if (BitField.Get(_device.TWCR, 6)) {
                            _device.SetStatus(0x80);
                        }
                        else {
                            _device.SetStatus(0x88);
                        }
                    }
                    else
                        _device.SetStatus(0xA0);
                    break;
                case 0x88:           // Previously addressed with own SLA+W; data has been received; NOT ACK has been returned
                case 0x98:           // Previously addressed with general call; data has been received; NOT ACK has been returned
                case 0xA0:           // A STOP condition or repeated START condition has been received while still addressed as Slave
                    BitField.Set(ref _device.TWCR, 7);
                    // Bit 6 does not change the result in these branches; only bit 5 decides
                    // between idle (0xF8) and a new start (0x08).
                    if ((!BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)) && (!BitField.Get(_device.TWCR, 6)))
                    {
                        _device.SetStatus(0xF8);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((!BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)) && (BitField.Get(_device.TWCR, 6)))
                    {
                        _device.SetStatus(0xF8);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)) && (!BitField.Get(_device.TWCR, 6)))
                    {
                        _device.SetStatus(0x08);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else if ((BitField.Get(_device.TWCR, 5)) && (!BitField.Get(_device.TWCR, 4)) && (BitField.Get(_device.TWCR, 6)))
                    {
                        _device.SetStatus(0x08);
                        return TwoWire.TWIMode.IDLE;
                    }
                    else
                        break;
            }
            return TwoWire.TWIMode.SLAVE_RECEIVE;
        }
    }

}
