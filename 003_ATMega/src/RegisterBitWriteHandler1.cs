/*
 * Declares a callback type that receives only a boolean value, with no bit index.
 */
namespace ATMega {
    public delegate void RegisterBitWriteHandler1(bool value);
}
