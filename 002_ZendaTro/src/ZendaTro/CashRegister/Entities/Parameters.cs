using System;
using System.Collections.Generic;

namespace ZendaTro.CashRegister.Entities.Parameters
{
    /// <summary>
    /// Where the register listens and which provider drives it.
    /// </summary>
    public class Connection
    {
        public Types.CashRegisterProvider CashRegisterProvider { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
    }

    public class header
    {
        public string order_id { get; set; }
    }

    /// <summary>
    /// One sale line; kdv_rate is the system's tax rate, which cash_register_kdv_group maps to a
    /// register department.
    /// </summary>
    public class ProductItem
    {
        public string name { get; set; }
        public decimal quantity { get; set; }
        public decimal price { get; set; }
        public int kdv_rate { get; set; }
    }

    /// <summary>
    /// One payment; payment_type_id is the system's PaymentType number.
    /// </summary>
    public class PaymentItem
    {
        public int payment_type_id { get; set; }
        public decimal amount { get; set; }
    }

    public class Sale
    {
        public header header { get; set; }
        public List<ProductItem> items { get; set; }
        public List<PaymentItem> payments { get; set; }
        public string[] remarks { get; set; }
    }

    public class PeriodicDateReport
    {
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }
}
