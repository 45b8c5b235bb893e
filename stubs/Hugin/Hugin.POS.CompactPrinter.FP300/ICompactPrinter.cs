// Replacement for the Hugin FP300 SDK (not served here): only the calls that ZendaTro's Hugin
// provider makes, and the register's answers to them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hugin.POS.CompactPrinter.FP300
{
    public interface ICompactPrinter
    {
        /// <summary>
        /// Talks to the register over the connection's TcpClient from then on.
        /// </summary>
        void Connect(object connection);
        Status CheckStatus();
        Receipt OpenReceipt();
        Receipt SellItem(string name, decimal quantity, decimal price, int department);
        /// <summary>
        /// Pays with a register payment type; index picks the credit or currency of that type.
        /// </summary>
        Receipt Pay(int paymentType, int index, decimal amount);
        Receipt CancelPayment(int sequenceNo);
        Receipt VoidItems();
        Receipt CloseReceipt(string[] remarks);
        Receipt VoidReceipt();
        Receipt GetReceipt();
        Receipt GetLastReceipt();
        DayReport XReport();
        DayReport ZReport();
        List<DayReport> PeriodicZReport(DateTime start, DateTime end);
        List<Department> GetDepartments();
        List<Credit> GetCredits();
    }

    public class Status
    {
        public bool ReceiptOpen { get; set; }
        public int LastReceiptNo { get; set; }
        public int ZNo { get; set; }
    }

    public class Department
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public int TaxRate { get; set; }
    }

    public class Credit
    {
        public int Index { get; set; }
        public string Name { get; set; }
    }

    public class ReceiptLine
    {
        public string Name { get; set; }
        public int Department { get; set; }
        public int TaxRate { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get { return Math.Round(Quantity * Price, 2); } }
    }

    public class ReceiptPayment
    {
        public int Type { get; set; }
        public int Index { get; set; }
        public decimal Amount { get; set; }
    }

    public class Receipt
    {
        public int Number { get; set; }
        public int ZNo { get; set; }
        public List<ReceiptLine> Lines { get; set; } = new List<ReceiptLine>();
        public List<ReceiptPayment> Payments { get; set; } = new List<ReceiptPayment>();
        public string[] Remarks { get; set; }
        public decimal Total { get { return Lines.Sum(l => l.Amount); } }
        public decimal Remaining { get { return Total - Payments.Sum(p => p.Amount); } }
    }

    /// <summary>
    /// The day's totals: by tax rate, by payment type, and the receipts closed and voided.
    /// </summary>
    public class DayReport
    {
        public int ZNo { get; set; }
        public DateTime Date { get; set; }
        public int ReceiptCount { get; set; }
        public int VoidCount { get; set; }
        public decimal Total { get; set; }
        public Dictionary<int, decimal> TaxTotals { get; set; } = new Dictionary<int, decimal>();
        public Dictionary<int, decimal> PaymentTotals { get; set; } = new Dictionary<int, decimal>();
    }
}
