namespace ZendaTro.CashRegister.Providers.Hugin
{
    using global::Hugin.POS.CompactPrinter.FP300;


    /// <summary>
    /// Defines the <see cref="IBridge" />
    /// </summary>
    public interface IBridge
    {
        /// <summary>
        /// Gets the Connection
        /// </summary>
        IConnection Connection { get; }


        /// <summary>
        /// Gets the Printer
        /// </summary>
        ICompactPrinter Printer { get; }


        /// <summary>
        /// The Log
        /// </summary>
        /// <param name="log">The log<see cref="string"/></param>
        void Log(string log);


        /// <summary>
        /// The Log
        /// </summary>
        void Log();
    }
}
