/*
 * Implements the cash register provider interface on top of the Hugin compact printer library.
 * Connection opens a TCPConnection and hands its client to the printer. Every other call runs its
 * printer call through Answer, which puts the return value in result or turns an exception into a
 * single validation message. The settings map system tax rates and payment types to register
 * departments and payment types. Header stores the receipt's order id so that cancel, close and
 * void can refuse a call for a different order, and Sale chains the steps of a receipt, stopping
 * at the first refusal.
 */
using Hugin.POS.CompactPrinter.FP300;
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaTro.CashRegister.Entities.Parameters;
using ZendaTro.Conf;

namespace ZendaTro.CashRegister.Providers.Hugin
{
    /// <summary>
    /// Drives a Hugin register over TCP/IP. Each call is one or a few printer calls: result is the
    /// register's answer, valid the message when the register refuses or the call fails.
    /// </summary>
    public class Hugin : ICashRegisterProvider
    {
        /// <summary>
        /// Null until Connection runs; each Connection replaces it with a new TCPConnection.
        /// </summary>
        private IConnection connection;
        /// <summary>
        /// One printer per provider; Connection reconnects it to each new client.
        /// </summary>
        private readonly ICompactPrinter printer = new CompactPrinter();

        /// <summary>
        /// On an exception, result stays null and the message becomes the only validation, so
        /// callers test valid.Count rather than result.
        /// </summary>
        private static ApiResult Answer(Func<object> call)
        {
            ApiResult result = new ApiResult();
            try
            {
                result.result = call();
            }
            catch (Exception ex)
            {
                result.valid.Add(new Validation { value = ex.Message });
            }
            return result;
        }

        /// <summary>
        /// Builds a refusal before any printer call, so the register is not touched.
        /// </summary>
        private static ApiResult Refuse(string message)
        {
            ApiResult result = new ApiResult();
            result.valid.Add(new Validation { value = message });
            return result;
        }

        /// <summary>
        /// Null when the call may go on: is_order_id_control refuses it for a receipt that was
        /// opened for another order.
        /// </summary>
        private static ApiResult OrderIdControl(string order_id)
        {
            // The settings are read again on every call, so an order id saved by Header, or a
            // change saved elsewhere, takes effect at once.
            Conf.CashRegister cashRegister = Config.get().cashRegister;
            // For example, with a receipt opened for "D-4" and the control on, a call for "E-5" is
            // refused with a message naming both ids. With the control off, any id passes.
            if (cashRegister.is_order_id_control && cashRegister.order_id != order_id)
                return Refuse("The receipt was opened for order " + cashRegister.order_id + ", not " + order_id);
            return null;
        }

        public ApiResult Connection(Connection connection)
        {
            // Closes the earlier connection, if any, before opening the new one.
            DisConnection();
            this.connection = new TCPConnection(connection.IPAddress, connection.Port);
            ApiResult result = this.connection.Open();
            // The printer is connected only when the socket opened. On failure the answer is the
            // open's message and the printer is not reconnected.
            if (result.valid.Count == 0)
                printer.Connect(this.connection.ToObject());
            return result;
        }

        public ApiResult DisConnection()
        {
            if (connection != null)
                connection.Close();
            return new ApiResult();
        }

        public ApiResult StatusCheck()
        {
            return Answer(() => printer.CheckStatus());
        }

        public ApiResult IdleStatus()
        {
            // Idle means no receipt is open, so this inverts ReceiptOpen from the status check.
            return Answer(() => !printer.CheckStatus().ReceiptOpen);
        }

        /// <summary>
        /// Opens a receipt and keeps its order id in the settings for the order-id control.
        /// </summary>
        public ApiResult Header(header header)
        {
            ApiResult result = Answer(() => printer.OpenReceipt());
            // The order id is saved only when the register opened the receipt, so a failed open
            // keeps the previous id.
            if (result.valid.Count == 0)
            {
                ConfigEntities configEntities = Config.get();
                configEntities.cashRegister.order_id = header.order_id;
                Config.save(configEntities);
            }
            return result;
        }

        public ApiResult ProductItem(ProductItem productItems)
        {
            // Takes the first map entry whose systemRateRate equals the item's rate.
            // cashRegisterDeptID is stored as text, and its int.Parse runs inside Answer, so a
            // non-numeric id comes back as a validation message rather than an exception.
            CashRegisterTaxRateMap kdvGroup = Config.get().cashRegister.cash_register_kdv_group.FirstOrDefault(k => k.systemRateRate == productItems.kdv_rate);
            if (kdvGroup == null)
                return Refuse("No register department for tax rate " + productItems.kdv_rate);
            return Answer(() => printer.SellItem(productItems.name, productItems.quantity, productItems.price, int.Parse(kdvGroup.cashRegisterDeptID)));
        }

        /// <summary>
        /// Pays with the register payment type that the system payment type maps to; a credit card
        /// or a foreign currency also takes its index from its own map.
        /// </summary>
        public ApiResult PaymentItem(PaymentItem paymentItems)
        {
            Conf.CashRegister cashRegister = Config.get().cashRegister;
            CashRegisterPaymentTypeMap paymentType = cashRegister.cash_register_payment_type_matchs.FirstOrDefault(m => m.paymentTypeID == paymentItems.payment_type_id);
            if (paymentType == null)
                return Refuse("No register payment type for payment type " + paymentItems.payment_type_id);
            // The mapped register payment type number is cast directly to the payment type enum.
            Types.HuginPaymentTypes huginPaymentType = (Types.HuginPaymentTypes)paymentType.cashRegisterPaymentTypeID;
            // Index 0 is used for every payment type other than credit card and currency.
            int index = 0;
            if (huginPaymentType == Types.HuginPaymentTypes.KrediKarti || huginPaymentType == Types.HuginPaymentTypes.Doviz)
            {
                // A credit card looks in the credit card map and a currency looks in the currency
                // map, both keyed by the system payment type id. A null list counts as no match.
                List<CashRegisterPaymentTypeMap> indexes = huginPaymentType == Types.HuginPaymentTypes.KrediKarti ? cashRegister.cash_register_creditcard_payment_type_matchs : cashRegister.cash_register_currency_type_matchs;
                CashRegisterPaymentTypeMap match = indexes == null ? null : indexes.FirstOrDefault(m => m.paymentTypeID == paymentItems.payment_type_id);
                if (match == null)
                    return Refuse("No register " + huginPaymentType + " index for payment type " + paymentItems.payment_type_id);
                // For example, system type 5 mapped to register type 3, with a currency entry 5 to
                // 2, pays as type 3 at index 2, which the tests read back as "3/2".
                index = match.cashRegisterPaymentTypeID;
            }
            return Answer(() => printer.Pay((int)huginPaymentType, index, paymentItems.amount));
        }

        public ApiResult CancelPaymentItem(int paymentSequenceNo, string order_id)
        {
            // The control's refusal, when there is one, is returned without calling the printer;
            // otherwise the cancel runs.
            return OrderIdControl(order_id) ?? Answer(() => printer.CancelPayment(paymentSequenceNo));
        }

        public ApiResult VoidItems()
        {
            return Answer(() => printer.VoidItems());
        }

        public ApiResult CloseReceipt(string[] remarks, string order_id)
        {
            return OrderIdControl(order_id) ?? Answer(() => printer.CloseReceipt(remarks));
        }

        public ApiResult VoidReceipt(string order_id)
        {
            return OrderIdControl(order_id) ?? Answer(() => printer.VoidReceipt());
        }

        /// <summary>
        /// Header, each item, each payment and the close, stopping at the first refusal.
        /// </summary>
        public ApiResult Sale(Sale sales)
        {
            // The steps are stored as delegates, so nothing runs until the loop below. They run in
            // order: header, each item in list order, each payment, then the close. A null items
            // or payments list throws in Select here, outside any Answer.
            List<Func<ApiResult>> steps = new List<Func<ApiResult>> { () => Header(sales.header) };
            steps.AddRange(sales.items.Select(item => (Func<ApiResult>)(() => ProductItem(item))));
            steps.AddRange(sales.payments.Select(payment => (Func<ApiResult>)(() => PaymentItem(payment))));
            // The close is checked against the header's order id, which Header has just saved, so
            // with the control on it passes.
            steps.Add(() => CloseReceipt(sales.remarks, sales.header.order_id));
            ApiResult result = null;
            foreach (Func<ApiResult> step in steps)
            {
                result = step();
                // The loop stops at the first answer with messages, leaving the receipt open with
                // whatever was already sold. The answer returned is the close's on success, or the
                // refusing step's otherwise.
                if (result.valid.Count > 0)
                    break;
            }
            return result;
        }

        public ApiResult GetSale()
        {
            return Answer(() => printer.GetReceipt());
        }

        public ApiResult sale_info()
        {
            return Answer(() => printer.GetLastReceipt());
        }

        public ApiResult XReport()
        {
            return Answer(() => printer.XReport());
        }

        public ApiResult ZReport()
        {
            return Answer(() => printer.ZReport());
        }

        public ApiResult PeriodicDateReport(PeriodicDateReport periodicDateReport)
        {
            // Both dates are passed to the printer as given.
            return Answer(() => printer.PeriodicZReport(periodicDateReport.start_date, periodicDateReport.end_date));
        }

        public ApiResult GetDepartments()
        {
            return Answer(() => printer.GetDepartments());
        }

        public ApiResult GetCredits()
        {
            return Answer(() => printer.GetCredits());
        }
    }
}
