/*
 * Declares a callback type that accepts one byte and returns nothing.
 */
namespace ATMega {
    public delegate void RegisterWriteHandler(byte value);
}
