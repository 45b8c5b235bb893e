/*
 * Holds one TcpClient per Open, aimed at the address and port given to the constructor. Open turns
 * a connect failure into a validation message instead of throwing, and ToObject passes the client
 * to the printer.
 */
using System;
using System.Net.Sockets;

namespace ZendaTro.CashRegister.Providers.Hugin
{
    /// <summary>
    /// TCP/IP connection to the register; ToObject hands its TcpClient to the printer.
    /// </summary>
    public class TCPConnection : IConnection
    {
        private readonly string ipAddress;
        private readonly int port;
        private TcpClient client;

        public TCPConnection(string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }

        public bool IsOpen
        {
            get { return client != null && client.Connected; }
        }

        /// <summary>
        /// The buffer size and timeout are applied only when Open builds the client, so changing
        /// them later does not affect a client that is already open.
        /// </summary>
        public int BufferSize { get; set; } = 4096;

        /// <summary>
        /// Milliseconds, used as the client's ReceiveTimeout (30 seconds by default).
        /// </summary>
        public int FPUTimeout { get; set; } = 30000;

        public ApiResult Open()
        {
            ApiResult result = new ApiResult();
            try
            {
                client = new TcpClient { ReceiveBufferSize = BufferSize, ReceiveTimeout = FPUTimeout };
                client.Connect(ipAddress, port);
            }
            catch (Exception ex)
            {
                result.valid.Add(new Validation { value = ex.Message });
            }
            return result;
        }

        public void Close()
        {
            // Calling Close before any Open does nothing.
            if (client != null)
                client.Close();
        }

        public object ToObject()
        {
            return client;
        }
    }
}
