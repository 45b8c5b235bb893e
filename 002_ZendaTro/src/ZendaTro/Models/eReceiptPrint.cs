/*
 * Shape of an e-receipt print request. It holds one EReceiptHeader with the check and table
 * numbers, the user and the create and close times. It then holds lists of item lines, KDV groups
 * and payments. Every amount is carried as given, and nothing is computed or checked here.
 */
using System;
using System.Collections.Generic;

namespace ZendaTro.Models
{
    public class EReceiptPrint
    {
        public EReceiptHeader eReceiptHeader { get; set; }

        public List<EReceiptItem> eReceiptItem { get; set; }

        public List<EReceiptKDVGroup> eReceiptKDVGroup { get; set; }

        public List<EReceiptPayment> eReceiptPayment { get; set; }
    }

    public class EReceiptHeader
    {
        public DateTime createDate { get; set; }
        public DateTime closeDate { get; set; }
        public string checkNo { get; set; }
        public string tableNo { get; set; }
        public string userName { get; set; }
    }

    /// <summary>
    /// quantity is a decimal, so fractional quantities fit alongside whole ones.
    /// </summary>
    public class EReceiptItem
    {
        public decimal quantity { get; set; }
        public string name { get; set; }
        public decimal totalAmount { get; set; }
    }

    /// <summary>
    /// Each group carries its own total, tax, rate and base amount side by side, and no field is
    /// derived from another.
    /// </summary>
    public class EReceiptKDVGroup
    {
        public string name { get; set; }
        public decimal totalAmount { get; set; }
        public decimal taxAmount { get; set; }
        public decimal taxRate { get; set; }
        public decimal baseTaxAmount { get; set; }
    }

    public class EReceiptPayment
    {
        public string name { get; set; }
        public string customerName { get; set; }
        public decimal amount { get; set; }
    }
}
