/*
 * Declares a parameterless callback type whose implementations return one byte.
 */
namespace ATMega
{
    public delegate byte RegisterReadHandler();
}
