/*
 * Declares the operations a cash register provider must offer: connecting and disconnecting,
 * status checks, X, Z and periodic reports, and building, closing and voiding receipts from
 * headers, sales, product and payment items. Every operation returns an ApiResult rather than a
 * typed value.
 */
using ZendaTro.CashRegister.Entities.Parameters;

namespace ZendaTro.CashRegister
{
    public interface ICashRegisterProvider
    {
        ApiResult Connection(Connection connection);

        ApiResult DisConnection();

        ApiResult IdleStatus();

        ApiResult XReport();

        ApiResult ZReport();

        ApiResult sale_info();

        ApiResult VoidReceipt(string order_id);

        ApiResult PeriodicDateReport(PeriodicDateReport periodicDateReport);

        ApiResult Sale(Sale sales);

        ApiResult ProductItem(ProductItem productItems);

        ApiResult PaymentItem(PaymentItem paymentItems);

        /// <summary>
        /// Selects the payment by its sequence number within the receipt of the given order.
        /// </summary>
        ApiResult CancelPaymentItem(int paymentSequenceNo, string order_id);

        ApiResult CloseReceipt(string[] remarks, string order_id);

        ApiResult VoidItems();

        ApiResult Header(header header);

        ApiResult GetSale();
        
        ApiResult GetDepartments();
        
        ApiResult GetCredits();
        
        ApiResult StatusCheck();
    }
}
