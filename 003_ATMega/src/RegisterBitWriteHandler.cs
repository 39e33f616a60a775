/*
 * Declares a callback type that takes a bit index and its new boolean value.
 */
namespace ATMega {
    public delegate void RegisterBitWriteHandler(int bit, bool value);   
}
