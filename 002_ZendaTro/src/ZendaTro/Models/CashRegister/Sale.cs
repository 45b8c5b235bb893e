/*
 * Holds a single Connection from the cash register parameters namespace.
 */
using ZendaTro.CashRegister.Entities.Parameters;

namespace ZendaTro.Models.CashRegister
{
    public class Sale
    {
        public Connection Connection { get; set; }
    }
}
