namespace ZendaTro.CashRegister.Providers.Hugin
{
    
    /// <summary>
    /// Defines the ContentType
    /// </summary>
    internal enum ContentType
    {
        /// <summary>
        /// Defines the NONE
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Defines the REPORT
        /// </summary>
        REPORT = 1,

        /// <summary>
        /// Defines the FILE
        /// </summary>
        FILE = 2
    }
}
