namespace ATMega
{
    /// <summary>
    /// Unlike RegisterBitReadHandler, this takes no bit index.
    /// </summary>
    public delegate bool RegisterBitReadHandler1();
}
