/*
 * Data shapes for an order ticket as the print layouts read it: an Order header, its list of
 * OrdersItem lines, a Payment with PaymentItem entries, and product group summaries. The code in
 * print/order picks a layout from PrinterColumnSizeID and makes one ticket for each name in
 * PrinterDeviceName. It walks OrderItems in list order, so that order is both the printed order
 * and the input to the indenting pass over ParentID. Each device works on a JSON copy of the
 * Order, so changes the layouts make to items never reach the caller's object.
 */
using ZendaTro.CashRegister.Entities.Parameters;
using System;
using System.Collections.Generic;

namespace ZendaTro.Models.Pos
{
    public class Order
    {
        /// <summary>
        /// Passed to Tools.sendError together with any print failure report.
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// When set, the ticket ends with a centred warning and this value's time of day; the date
        /// part is not printed.
        /// </summary>
        public DateTime? ScheduledDeliveryTime { get; set; }
        public int OrderNo { get; set; }

        /// <summary>
        /// order.print picks mm58, mm72 or mm80 from this value; any other value prints nothing and
        /// returns an empty result.
        /// </summary>
        public Types.PrinterColumnSizeType PrinterColumnSizeID { get; set; }

        public int CheckNo { get; set; }
        public int ChecksID { get; set; }
        public string Title { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Restaurant and HizliSatis print the waiter line from UserName; every other type prints
        /// CustomerName instead.
        /// </summary>
        public Types.VendorType VendorType { get; set; }
        public int MinSlipY { get; set; }
        public Types.PosFontType FontType { get; set; }
        public string TableName { get; set; }
        public string Logo { get; set; }
        public string BranchName { get; set; }
        public string UserName { get; set; }
        public Types.PrinterConnectionType PrinterConnectionType { get; set; }
        /// <summary>
        /// Printed large and centred as the ticket's first line, with TableName on the line below.
        /// </summary>
        public string PrinterName { get; set; }
        /// <summary>
        /// Comma-separated device names, and one ticket is printed for each non-empty entry in
        /// order. Entries are not trimmed, so "A, B" yields " B" as the second name. It needs a
        /// value, because the split runs before any error handling.
        /// </summary>
        public string PrinterDeviceName { get; set; }
        public Types.BillTemplateType BillTemplateID { get; set; }
        public string PrinterIPAddress { get; set; }
        public int PrinterMappingID { get; set; }
        public int CompanyID { get; set; }
        public string Footer { get; set; }
        public int TimeOut { get; set; }
        public string VendorName { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// Printed after the items and the scheduled-time block, just before the paper is fed and
        /// cut.
        /// </summary>
        public string OrderNote { get; set; }
        public string PaymentRequestTypeName { get; set; }
        public string PaymentNote { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerAddressDescription { get; set; }
        public Types.VendorDeliveryStatus VendorDeliveryStatusID { get; set; }
        /// <summary>
        /// Printed in list order. A null list makes each device's layout fail, and the layout
        /// reports that failure.
        /// </summary>
        public List<OrdersItem> OrderItems { get; set; }
        public Payment Payment { get; set; }
        public IEnumerable<CheckSummaryProductGroup> CheckSummaryProductGroup { get; set; }
    }

    public class CheckSummaryProductGroup
    {
        public string ProductGroupName { get; set; }
        public decimal Amount { get; set; }
        public decimal KDVRate { get; set; }
        public decimal KDVSubjectVat { get; set; }
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// One ticket line. Name and ParentID are overwritten on each device's copy during printing.
    /// </summary>
    public class OrdersItem
    {
        public int ItemLineHeight { get; set; }
        public int CategoryID { get; set; }
        public Types.OrderItemStatus OrderItemStatusID { get; set; }
        public string OrderItemStatusName { get; set; }
        public string PrinterDeviceName { get; set; }
        public string PrinterIPAddress { get; set; }
        public string PrinterName { get; set; }

        public int LangID { get; set; }
        public int ID { get; set; }
        public int OrdersID { get; set; }
        public int CheckID { get; set; }
        /// <summary>
        /// When isPrintCategory is set, the layouts replace this with FullCategoryName, " / ", the
        /// name, and " !MENU" for set menus. A printed name longer than 19 characters wraps once
        /// onto a second line.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Only the first three characters are printed after the quantity. The layouts read its
        /// Length, so it needs a value.
        /// </summary>
        public string ServiceTypeName { get; set; }
        public bool isPrintCategory { get; set; }
        public string FullCategoryName { get; set; }
        public int CompanyID { get; set; }
        public int ProductID { get; set; }
        public int ProductPriceID { get; set; }
        /// <summary>
        /// Any value above zero indents the item's lines by three spaces. Before printing, the
        /// layouts reset it to 0 on each item whose next item has a different ParentID.
        /// </summary>
        public int ParentID { get; set; }
        public decimal Quantity { get; set; }
        public bool isFireUpNoDirectPrint { get; set; }
        public int Status { get; set; }
        public string Note { get; set; }
        public string StaticOrderNote { get; set; }
        /// <summary>
        /// LabelProduct and ExtraProduct each print on a line of their own, prefixed with "!" and
        /// "+" respectively.
        /// </summary>
        public string LabelProduct { get; set; }
        public string ExtraProduct { get; set; }
        public string SetMenuProduct { get; set; }
        public int CookTypeID { get; set; }
        /// <summary>
        /// Printed in the name column as "PISIRME : " followed by this value.
        /// </summary>
        public string cookTypeName { get; set; }
        public bool isPresetProduct { get; set; }
        /// <summary>
        /// Seperator prints a dotted rule in place of the whole item. SetMenu matters only when
        /// isPrintCategory is set.
        /// </summary>
        public Types.ProductType ProductTypeID { get; set; }
        public Guid TableGUID { get; set; }
        public DateTime CreateDate { get; set; }
        public decimal Amount { get; set; }
        public int ServiceTypeID { get; set; }
        public decimal CostAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public int ProductPriceTagID { get; set; }
        /// <summary>
        /// When set, a FireUpUserID above zero prints a single marker line. Otherwise a wait marker
        /// is printed plus a line with ReleaseOrderMinute, so 15 gives "***MANUEL 15DK***".
        /// </summary>
        public bool isReleaseOrder { get; set; }
        public int ReleaseOrderMinute { get; set; }
        public int FireUpUserID { get; set; }
        public string OrderItemKey { get; set; }
        public List<OrdersItem> OrdersItems { get; set; }
    }

    public class Payment
    {
        public decimal RemainingAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public List<PaymentItem> PaymentItem { get; set; }
    }

    public class PaymentItem
    {
        public Types.PaymentType PaymentTypeID { get; set; }
        public string Name { get; set; }
        public string PaymentTypeName { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public string CurrencyTypeSymbol { get; set; }
        public string CurrencyTypeCode { get; set; }
        public string PayNote { get; set; }
        public decimal Amount { get; set; }
    }
}
