/*
 * Declares the shared device contracts: reset and device-manager wiring, clock control, per-tick
 * work, and a bit-read callback that takes a bit index and returns its value.
 */
using emulare;

namespace ATMega
{
    public interface IAVRDevice
    {
        void Reset();
        void SetDeviceManager(DeviceManager deviceManager);
    }

    public delegate bool RegisterBitReadHandler(int bit);

    public interface IClock
    {
        void pulse();
        void start();
        void halt();
        void resume();
    }
    public interface IClockedAVRDevice : IAVRDevice
    {
        void Tick();
    }
}
