using Hugin.POS.CompactPrinter.FP300;

namespace ZendaTro.CashRegister.Providers.Hugin {
    /// <summary>
    /// Defines the <see cref="IConnection" />
    /// </summary>
    public interface IConnection {
        /// <summary>
        /// The Open
        /// </summary>
        /// <returns>The <see cref="ApiResult"/></returns>
        ApiResult Open();

        /// <summary>
        /// Gets a value indicating whether IsOpen
        /// </summary>
        bool IsOpen { get; }


        /// <summary>
        /// Gets or sets the BufferSize
        /// </summary>
        int BufferSize { get; set; }


        /// <summary>
        /// Gets or sets the FPUTimeout
        /// </summary>
        int FPUTimeout { get; set; }


        /// <summary>
        /// The Close
        /// </summary>
        void Close();


        /// <summary>
        /// The ToObject
        /// </summary>
        /// <returns>The <see cref="object"/></returns>
        object ToObject();
    }
}
