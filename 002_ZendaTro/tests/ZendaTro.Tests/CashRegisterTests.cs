/*
 * Tests the provider against a Register started in the test on port 0, whose returned port is
 * written into the saved settings. Each test instance saves settings through Settings.Save,
 * creates the provider through the factory and connects. Answer asserts there are no messages and
 * casts the result, while Refusal asserts there is no result and exactly one message. Together the
 * tests cover status, whole sales, step-by-step receipts, voids, the order-id control, day
 * reports, the config command, the department and payment mappings, and Sale stopping early.
 */
using Hugin.POS.CompactPrinter.FP300;
using HuginRegister;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZendaTro.CashRegister;
using ZendaTro.CashRegister.Entities.Parameters;
using ZendaTro.Conf;

namespace ZendaTro.Tests
{
    public class CashRegisterTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// register, settings and connection.
        /// </summary>
        private readonly int port = Register.Start(0);
        private readonly ICashRegisterProvider provider;

        public CashRegisterTests()
        {
            // An empty change still saves the register's port.
            ConfigEntities configEntities = Save(c => { });
            provider = new CashRegisterProviderFactory(configEntities.cashRegister.connection.CashRegisterProvider).Create();
            Assert.Empty(provider.Connection(configEntities.cashRegister.connection).valid);
        }

        private ConfigEntities Save(Action<Conf.CashRegister> change)
        {
            // The port is set before the change, so a test's change could still override it.
            return Settings.Save(c =>
            {
                c.cashRegister.connection.Port = port;
                change(c.cashRegister);
            });
        }

        private static T Answer<T>(ApiResult result)
        {
            Assert.Empty(result.valid);
            // The cast fails if the result has another type, so each answer also checks the type
            // the register gave back.
            return (T)result.result;
        }

        private static string Refusal(ApiResult result)
        {
            Assert.Null(result.result);
            // Single fails on zero messages and on more than one.
            return Assert.Single(result.valid).value;
        }

        private static ProductItem Item(string name, decimal quantity, decimal price, int kdv_rate)
        {
            return new ProductItem { name = name, quantity = quantity, price = price, kdv_rate = kdv_rate };
        }

        private static PaymentItem Payment(int payment_type_id, decimal amount)
        {
            return new PaymentItem { payment_type_id = payment_type_id, amount = amount };
        }

        [Fact]
        public void ConnectionSaysWhyWhenNothingListens()
        {
            // A new register has LastReceiptNo 0, which shows the constructor's connection works.
            Assert.Equal(0, Answer<Status>(provider.StatusCheck()).LastReceiptNo);

            // Starting and stopping a listener gives a port that nothing listens on.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            closed.Stop();
            Assert.Contains("refused", Refusal(provider.Connection(new Connection { IPAddress = "127.0.0.1", Port = ((IPEndPoint)closed.LocalEndpoint).Port })));
            // After the failed reconnect, the printer no longer answers a status check.
            Assert.NotEmpty(Refusal(provider.StatusCheck()));
        }

        [Fact]
        public void StatusAndIdleFollowTheOpenReceipt()
        {
            Assert.True(Answer<bool>(provider.IdleStatus()));
            // Header's answer is a Receipt.
            Answer<Receipt>(provider.Header(new header { order_id = "A-1" }));
            Assert.True(Answer<Status>(provider.StatusCheck()).ReceiptOpen);
            Assert.False(Answer<bool>(provider.IdleStatus()));
        }

        [Fact]
        public void SaleRunsTheWholeReceipt()
        {
            // Worked numbers: 2 × 120 = 240 at rate 10 plus 3 × 12.5 = 37.5 at rate 1 gives 277.5.
            // Payments of 100 + 177.5 pay it exactly, so the close succeeds.
            Receipt receipt = Answer<Receipt>(provider.Sale(new Sale
            {
                header = new header { order_id = "A-1" },
                items = new List<ProductItem> { Item("Köfte", 2, 120, 10), Item("Ayran", 3, 12.5m, 1) },
                payments = new List<PaymentItem> { Payment(1, 100), Payment(2, 177.5m) },
                remarks = new[] { "Afiyet olsun" }
            }));

            // With the saved maps, rate 10 goes to department 2 and rate 1 to department 1.
            Assert.Equal(new[] { 2, 1 }, receipt.Lines.Select(l => l.Department));
            // System payment type 1 pays as register type 0 at index 0, and type 2 as type 1 at
            // index 1 from the credit card map.
            Assert.Equal(new[] { "0/0", "1/1" }, receipt.Payments.Select(p => p.Type + "/" + p.Index));
            Receipt last = Answer<Receipt>(provider.sale_info());
            // The first receipt of the day has number 1, total 277.5 and Z number 1.
            Assert.Equal(new object[] { 1, 277.5m, 1 }, new object[] { last.Number, last.Total, last.ZNo });
            Assert.True(Answer<bool>(provider.IdleStatus()));
        }

        [Fact]
        public void ReceiptStepByStepRefusesAnEarlyCloseAndCancelsAPayment()
        {
            // These answers are not checked; the assertions below depend on them having succeeded.
            provider.Header(new header { order_id = "B-2" });
            provider.ProductItem(Item("Lahmacun", 4, 45, 10));
            provider.ProductItem(Item("Su", 2, 5, 20));
            provider.PaymentItem(Payment(1, 100));

            // 4 × 45 + 2 × 5 = 190 with only 100 paid, so the close is refused. After payment 1 is
            // cancelled, 190 remains, which the second payment covers.
            Assert.Equal("The receipt is not fully paid", Refusal(provider.CloseReceipt(new[] { "Teşekkürler" }, "B-2")));
            Assert.Empty(Answer<Receipt>(provider.CancelPaymentItem(1, "B-2")).Payments);
            Assert.Equal(190m, Answer<Receipt>(provider.GetSale()).Remaining);
            provider.PaymentItem(Payment(2, 190));
            Assert.Equal("Teşekkürler", Answer<Receipt>(provider.CloseReceipt(new[] { "Teşekkürler" }, "B-2")).Remarks.Single());
        }

        [Fact]
        public void VoidItemsAndVoidReceipt()
        {
            provider.Header(new header { order_id = "C-3" });
            provider.ProductItem(Item("Su", 2, 5, 20));

            // Voiding the items empties the lines but leaves the receipt open until VoidReceipt.
            Assert.Empty(Answer<Receipt>(provider.VoidItems()).Lines);
            Answer<Receipt>(provider.VoidReceipt("C-3"));
            Assert.True(Answer<bool>(provider.IdleStatus()));
            // The X report counts the voided receipt.
            Assert.Equal(1, Answer<DayReport>(provider.XReport()).VoidCount);
        }

        [Fact]
        public void OrderIdControlRefusesAnotherOrdersReceipt()
        {
            provider.Header(new header { order_id = "D-4" });

            // Each refusal names the order id of the open receipt.
            Assert.Contains("D-4", Refusal(provider.VoidReceipt("E-5")));
            Assert.Contains("D-4", Refusal(provider.CancelPaymentItem(1, "E-5")));
            Assert.Contains("D-4", Refusal(provider.CloseReceipt(null, "E-5")));
            // With the control turned off and saved, a void for another order id goes through.
            Save(c => { c.is_order_id_control = false; c.order_id = "D-4"; });
            Assert.Empty(provider.VoidReceipt("E-5").valid);
        }

        [Fact]
        public void ReportsTotalTheDayAndZClosesIt()
        {
            provider.Sale(new Sale
            {
                header = new header { order_id = "F-6" },
                items = new List<ProductItem> { Item("Köfte", 2, 120, 10), Item("Su", 2, 5, 20) },
                payments = new List<PaymentItem> { Payment(1, 250) }
            });

            // 2 × 120 = 240 at rate 10 and 2 × 5 = 10 at rate 20 make 250, all paid as register
            // payment type 0.
            DayReport x = Answer<DayReport>(provider.XReport());
            Assert.Equal(new object[] { 1, 1, 250m, 240m, 10m, 250m }, new object[] { x.ZNo, x.ReceiptCount, x.Total, x.TaxTotals[10], x.TaxTotals[20], x.PaymentTotals[0] });
            // The Z report returns the closed day's total, and the next X report shows Z number 2
            // with a total of 0.
            Assert.Equal(250m, Answer<DayReport>(provider.ZReport()).Total);
            DayReport next = Answer<DayReport>(provider.XReport());
            Assert.Equal(new object[] { 2, 0m }, new object[] { next.ZNo, next.Total });
            DateTime today = DateTime.Today;
            // A periodic report for today lists the one closed Z; the three days before list none.
            Assert.Equal(1, Assert.Single(Answer<List<DayReport>>(provider.PeriodicDateReport(new PeriodicDateReport { start_date = today, end_date = today }))).ZNo);
            Assert.Empty(Answer<List<DayReport>>(provider.PeriodicDateReport(new PeriodicDateReport { start_date = today.AddDays(-3), end_date = today.AddDays(-1) })));
        }

        [Fact]
        public void ConfigListsTheRegistersDepartmentsAndCredits()
        {
            // Main writes to Console, so the output is redirected, and the finally block restores
            // it even if Main throws.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main(new[] { "config" });
            }
            finally
            {
                Console.SetOut(console);
            }

            JObject config = JObject.Parse(output.ToString());
            // kdv_group lists the tax rates of the register's departments, and credits.result
            // lists the names of its credit types.
            Assert.Equal(new[] { 1, 10, 20 }, config["kdv_group"].Select(d => (int)d["TaxRate"]));
            Assert.Equal(new[] { "KREDI KARTI", "BANKA KARTI" }, config["credits"]["result"].Select(c => (string)c["Name"]));
        }

        [Fact]
        public void MappingsPickTheDepartmentPaymentTypeAndIndex()
        {
            provider.Header(new header { order_id = "G-7" });
            // Rate 8 has no department, so it is refused before the printer is called and the
            // receipt stays empty.
            Assert.Equal("No register department for tax rate 8", Refusal(provider.ProductItem(Item("Çay", 1, 5, 8))));
            Assert.Empty(Answer<Receipt>(provider.GetSale()).Lines);
            provider.ProductItem(Item("Pide", 1, 100, 1));
            Assert.Equal("No register payment type for payment type 9", Refusal(provider.PaymentItem(Payment(9, 5))));

            Save(c =>
            {
                // Type 3 maps to register type 1 (credit card) with no credit card index, so it is
                // refused. Type 5 maps to register type 3 with currency index 2, so it pays as
                // "3/2".
                c.cash_register_payment_type_matchs.Add(new CashRegisterPaymentTypeMap { paymentTypeID = 3, cashRegisterPaymentTypeID = 1 });
                c.cash_register_payment_type_matchs.Add(new CashRegisterPaymentTypeMap { paymentTypeID = 5, cashRegisterPaymentTypeID = 3 });
                c.cash_register_currency_type_matchs.Add(new CashRegisterPaymentTypeMap { paymentTypeID = 5, cashRegisterPaymentTypeID = 2 });
            });
            Assert.Equal("No register KrediKarti index for payment type 3", Refusal(provider.PaymentItem(Payment(3, 5))));
            Assert.Equal("3/2", Answer<Receipt>(provider.PaymentItem(Payment(5, 10))).Payments.Select(p => p.Type + "/" + p.Index).Last());
            // Type 6 comes from the saved defaults and pays as type 4, which takes index 0 because
            // it is neither a credit card nor a currency.
            Assert.Equal("4/0", Answer<Receipt>(provider.PaymentItem(Payment(6, 10))).Payments.Select(p => p.Type + "/" + p.Index).Last());
        }

        [Fact]
        public void SaleStopsAtTheFirstRefusal()
        {
            ApiResult result = provider.Sale(new Sale
            {
                header = new header { order_id = "I-9" },
                items = new List<ProductItem> { Item("Pide", 1, 100, 10), Item("Çay", 1, 5, 8) },
                payments = new List<PaymentItem> { Payment(1, 105) }
            });

            // The first item, at rate 10, is sold; the second, at rate 8, is refused, so the
            // payment and close never run.
            Assert.Equal("No register department for tax rate 8", Refusal(result));
            Receipt open = Answer<Receipt>(provider.GetSale());
            Assert.Equal(new[] { 1, 0 }, new[] { open.Lines.Count, open.Payments.Count });
        }
    }
}
