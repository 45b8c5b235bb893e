/*
 * Prints bills and kitchen tickets to files. PrinterDeviceName points into a temporary folder, and
 * the tests read the written bytes back with the IBM860 code page. An HttpListener on a random
 * loopback port is saved as the settings' error_url, so ErrorReport can capture what a failed
 * print posts. The tests check the layout at each paper width, the sections each vendor type adds
 * or hides, sub-items, printing to several devices, and failures that answer with a message and
 * post an error report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZendaTro.Models.Pos;

namespace ZendaTro.Tests
{
    public class PrintTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance; Dispose deletes it with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly HttpListener central = new HttpListener();
        private readonly string centralUrl;

        public PrintTests()
        {
            // The expected texts use comma decimals, such as 265,50, so the culture is fixed to
            // Turkish.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            Directory.CreateDirectory(folder);
            // Random.Next excludes its upper bound, so the port is between 20000 and 39999.
            centralUrl = "http://127.0.0.1:" + new Random().Next(20000, 40000) + "/api/Error/";
            central.Prefixes.Add(centralUrl);
            central.Start();
            Settings.Save(c => c.error_url = centralUrl);
        }

        public void Dispose()
        {
            central.Close();
            Directory.Delete(folder, true);
        }

        private Order NewOrder(Types.PrinterColumnSizeType width, Types.VendorType vendorType, params OrdersItem[] items)
        {
            return new Order
            {
                token = "token-1", PrinterColumnSizeID = width, VendorType = vendorType, CompanyID = 7,
                PrinterDeviceName = Path.Combine(folder, "printer"), PrinterName = "Mutfak",
                Title = "Çınar Lokantası", BranchName = "Kadıköy", TableName = "Bahçe 3", UserName = "Şükrü",
                CustomerName = "Ayşe", CustomerPhone = "05551112233", CustomerAddress = "Gül sokak 5",
                CheckNo = 17, ChecksID = 4521, OrderNo = 305, DateTime = new DateTime(2026, 12, 14, 14, 30, 0),
                OrderItems = items.ToList(),
                Payment = new Payment { PaymentItem = new List<PaymentItem>() }
            };
        }

        private static OrdersItem Item(string name, decimal quantity, decimal amount, int parentID = 0)
        {
            return new OrdersItem { Name = name, ServiceTypeName = "Salon", Quantity = quantity, Amount = amount, ParentID = parentID };
        }

        /// <summary>
        /// Reads one device file; the device name defaults to "printer", the file every
        /// single-device order writes.
        /// </summary>
        private string Printed(string device = "printer")
        {
            return Encoding.GetEncoding("IBM860").GetString(File.ReadAllBytes(Path.Combine(folder, device)));
        }

        private async Task<string> ErrorReport()
        {
            // Waits for a single request and returns its Authorization header and body joined by a
            // space. Closing the response lets the posting side finish. Tests start this before
            // printing so the listener is already waiting.
            HttpListenerContext context = await central.GetContextAsync().ConfigureAwait(false);
            string report = context.Request.Headers["Authorization"] + " " + new StreamReader(context.Request.InputStream).ReadToEnd();
            context.Response.Close();
            return report;
        }

        [Fact]
        public void BillPrintsARestaurantOrderOn80mm()
        {
            Order order = NewOrder(Types.PrinterColumnSizeType.MM80, Types.VendorType.Restaurant,
                new OrdersItem { Name = "Izgara Köfte Porsiyon", ServiceTypeName = "Salon", Quantity = 2, Amount = 240, ExtraProduct = "Acılı", LabelProduct = "Az pişmiş", Note = "soğansız" },
                Item("Ayran", 1, 25.50m));
            order.Logo = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAAAAABawyK/AAAAC0lEQVR4nGNggAEAAAoAAX+AdF4AAAAASUVORK5CYII="; // 4 x 2 black dots
            order.ScheduledDeliveryTime = new DateTime(2026, 12, 14, 19, 45, 0);
            order.Payment = new Payment { RemainingAmount = 65.50m, PaymentItem = new List<PaymentItem> {
                new PaymentItem { PaymentTypeID = Types.PaymentType.Nakit, PaymentTypeName = "Nakit", Amount = 100 },
                new PaymentItem { PaymentTypeID = Types.PaymentType.Cari, PaymentTypeName = "Cari", CustomerName = "Ayşe Yılmaz", CustomerPhone = "0555", Amount = 100 } } };

            Assert.Empty(new print.bill().print(order).valid);

            string bill = Printed();
            Assert.StartsWith("\u001bM\u0001\u001ba\u0001\u001d!\u0010\u001dv0\0\u0001\0\u0002\0\u2261\u2261", bill);
            Assert.Contains("CINAR LOKANTASI\n", bill);
            Assert.Contains("- BAHCE 3 -", bill);
            Assert.Contains("14.12.2026 - ADS 17", bill);
            Assert.Contains("GARSON : SUKRU", bill);
            // The name is cut after 17 characters and its remainder continues on the next line.
            // The unit price is 240 / 2 = 120. The extra is marked with "+", the label with "*"
            // and the note with "!!!".
            Assert.Contains("IZGARA KOFTE PORS   2xSAL        120     240,00\nIYON\n  +ACILI\n  *AZ PISMIS\n  !!!SOGANSIZ\n", bill);
            // 240 + 25.50 = 265.50.
            Assert.Contains("TOPLAM:           265,50", bill);
            Assert.Contains("CARI                  :                   100,00\nAYSE YILMAZ 0555\n", bill);
            // 100 + 100 = 200 paid; the balance 65.50 is the RemainingAmount given in Payment.
            Assert.Contains("ODEMELER              :                   200,00", bill);
            Assert.Contains("BAKIYE                :                    65,50", bill);
            Assert.Contains("DIKKAT ILERI TARIHLI SIPARIS\n19:45\n", bill);
            Assert.Contains("TESEKKUR EDERIZ", bill);
            Assert.DoesNotContain("IPTAL", bill);
            // The bill ends with five line feeds followed by a fixed byte sequence.
            Assert.EndsWith("\n\n\n\n\n\u001dV\u0000", bill);
        }

        [Fact]
        public void BillPrintsAPaketOrderOn58mmWithCustomerBarcodeAndSubItems()
        {
            OrdersItem menu = Item("Menü", 1, 40);
            menu.OrdersItems = new List<OrdersItem> { Item("Kızarmış", 1, 9.99m) };
            // Total: 40 + 25.50 + 0 = 65.50, so the sub-item's 9.99 is printed but not added. The
            // leading space of the last name is kept.
            Order order = NewOrder(Types.PrinterColumnSizeType.MM58, Types.VendorType.Paket, menu, Item("Kola", 1, 25.50m), Item(" Karışık Pizza Büyük", 1, 0));
            order.VendorDeliveryStatusID = Types.VendorDeliveryStatus.SiparisKabulEdilemiyor;

            Assert.Empty(new print.bill().print(order).valid);

            string bill = Printed();
            // At 58 mm, names take 14 characters before the wrap.
            Assert.Contains("URUN ADI       BIRIM     TUTAR", bill);
            Assert.Contains("KIZARMIS       1xSAL      9,99", bill);
            Assert.Contains(" KARISIK PIZZ   1xSAL      0,00\nA BUYUK\n", bill);
            Assert.Contains("TOPLAM         :       65,50", bill);
            // With no payments there is no payments line. A Paket order shows the address instead
            // of the waiter, and SiparisKabulEdilemiyor prints the cancellation banner.
            Assert.DoesNotContain("ODEMELER", bill);
            Assert.DoesNotContain("GARSON", bill);
            Assert.Contains("ACIK ADRES : GUL SOKAK 5", bill);
            Assert.Contains("*****IPTAL*****", bill);
            // The order's ChecksID is printed padded to 13 digits after fixed bytes.
            Assert.Contains("ADS : 17\n\u001dH\u0000\u001dkC\u000d0000000004521", bill);
            Assert.DoesNotContain("TESEKKUR", bill);
        }

        [Fact]
        public void BillLayoutFollowsTheWidth()
        {
            // At 72 mm, names take 20 characters, and the unit price is 20 / 2 = 10.
            new print.bill().print(NewOrder(Types.PrinterColumnSizeType.MM72, Types.VendorType.HizliSatis, Item("Ayran", 2, 20)));
            Assert.Contains("AYRAN               2xSAL         10      20,00", Printed());

            File.Delete(Path.Combine(folder, "printer"));
            // With an undefined width, bill and ticket both answer without messages but write
            // nothing, so the file is never created.
            Assert.Empty(new print.bill().print(NewOrder(Types.PrinterColumnSizeType.Undefined, Types.VendorType.Restaurant, Item("Ayran", 1, 10))).valid);
            Assert.Empty(new print.order().print(NewOrder(Types.PrinterColumnSizeType.Undefined, Types.VendorType.Restaurant, Item("Ayran", 1, 10))).valid);
            Assert.False(File.Exists(Path.Combine(folder, "printer")));
        }

        [Fact]
        public async Task BillThatCannotPrintAnswersAndReportsTheError()
        {
            Order order = NewOrder(Types.PrinterColumnSizeType.MM58, Types.VendorType.Restaurant, Item("Ayran", 1, 10));
            // The folder does not exist, so the write fails. The message names the path, and the
            // report carries the token and the url "Bill/mm58".
            order.PrinterDeviceName = Path.Combine(folder, "missing", "printer");
            Task<string> report = ErrorReport();

            ApiResult result = new print.bill().print(order);

            Assert.Contains("missing", Assert.Single(result.valid).value);
            string sent = await report;
            Assert.StartsWith("token-1 {", sent);
            Assert.Contains("\"url\":\"Bill/mm58\"", sent);
        }

        [Fact]
        public void TicketPrintsOnEveryDevice()
        {
            // SetMenu adds "!MENU". The cook type, the note after "***" and the static note under
            // "URUN ICERIGI:" each get a line, and isReleaseOrder with 15 minutes adds both
            // waiting lines.
            OrdersItem burger = new OrdersItem { Name = "Burger", ServiceTypeName = "Paket", Quantity = 1, isPrintCategory = true, FullCategoryName = "Ana", ProductTypeID = Types.ProductType.SetMenu,
                cookTypeName = "orta", Note = "turşusuz", StaticOrderNote = "ekmek, köfte", isReleaseOrder = true, ReleaseOrderMinute = 15 };
            // Followed by another item with ParentID 9, so it is indented by three spaces. Its
            // label is marked with "!" and its extra with "+".
            OrdersItem fries = new OrdersItem { Name = "Patates", ServiceTypeName = "Paket", Quantity = 1, ParentID = 9, isPrintCategory = true, FullCategoryName = "Yan", LabelProduct = "büyük", ExtraProduct = "ketçap" };
            // The last item with ParentID 9, so it is not indented; with FireUpUserID set, it
            // prints the other release line.
            OrdersItem cola = new OrdersItem { Name = "Kola", ServiceTypeName = "Paket", Quantity = 1, ParentID = 9, isReleaseOrder = true, FireUpUserID = 3 };
            // The separator item prints a row of 32 dots, the 58 mm width.
            Order order = NewOrder(Types.PrinterColumnSizeType.MM58, Types.VendorType.Paket, burger, fries, cola, new OrdersItem { ProductTypeID = Types.ProductType.Seperator });
            // Devices are separated by commas. The empty entry between the two commas produces no
            // file and no message.
            order.PrinterDeviceName = Path.Combine(folder, "bar") + ",," + Path.Combine(folder, "grill");
            order.ScheduledDeliveryTime = new DateTime(2026, 12, 14, 20, 15, 0);
            order.OrderNote = "kapıda ödeme";

            Assert.Empty(new print.order().print(order).valid);

            string ticket = Printed("bar");
            Assert.Contains("- MUTFAK -\n- BAHCE 3 -\n", ticket);
            Assert.Contains("14.12.2026 14:30 - 305\nMUSTERI:AYSE\n", ticket);
            Assert.Contains("1xPAK       ANA / BURGER !MENU\n            PISIRME : ORTA    \n  ***TURSUSUZ\nURUN ICERIGI:\nEKMEK, KOFTE\n***MARS ICIN BEKLE***\n***MANUEL 15DK***\n", ticket);
            Assert.Contains("   1xPAK       YAN / PATATES  \n     !BUYUK\n     +KETCAP\n", ticket);
            Assert.Contains("1xPAK       KOLA              \n***MARSLA***\n" + new string('.', 32) + "\n", ticket);
            Assert.Contains("DIKKAT ILERI TARIHLI SIPARIS\n\u001bE\u000120:15\n", ticket);
            Assert.Contains("KAPIDA ODEME", ticket);
            // Every device receives the same bytes.
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "bar")), File.ReadAllBytes(Path.Combine(folder, "grill")));
        }

        [Fact]
        public void TicketIndentsOnlyItemsFollowedByASiblingOfTheSameParent()
        {
            // Both items with parent 5 come first; only the first is followed by a sibling, so
            // only it is indented.
            Order order = NewOrder(Types.PrinterColumnSizeType.MM80, Types.VendorType.Restaurant, Item("Cay", 1, 5, 5), Item("Su", 1, 5, 5), Item("Pide", 1, 5));

            new print.order().print(order);

            string ticket = Printed();
            // At 80 mm the ticket prints the user name on its own line without the "GARSON : "
            // label that the 72 mm ticket below shows.
            Assert.Contains("\nSUKRU\n", ticket);
            Assert.DoesNotContain("GARSON", ticket);
            Assert.Contains("\n   1xSAL       CAY", ticket);
            Assert.Contains("\n1xSAL       SU   ", ticket);
        }

        [Fact]
        public async Task TicketReportsAFailingDeviceAndPrintsTheOthers()
        {
            Order order = NewOrder(Types.PrinterColumnSizeType.MM72, Types.VendorType.Restaurant, Item("Ayran", 1, 10));
            // The middle device fails, yet the first and third are still printed; the answer has
            // one message, and the report carries "Order/mm72".
            order.PrinterDeviceName = Path.Combine(folder, "bar") + "," + Path.Combine(folder, "missing", "grill") + "," + Path.Combine(folder, "kitchen");
            Task<string> report = ErrorReport();

            ApiResult result = new print.order().print(order);

            Assert.Contains("missing", Assert.Single(result.valid).value);
            Assert.Contains("\"url\":\"Order/mm72\"", await report);
            Assert.Contains("GARSON : SUKRU", Printed("bar"));
            Assert.Contains("GARSON : SUKRU", Printed("kitchen"));
        }

        [Fact]
        public void EnglishUpperCaseTakesTurkishLettersToPlainCapitals()
        {
            // Both dotless and dotted i become I, and the other letters are upper-cased in the
            // invariant culture.
            Assert.Equal("CGIIOSU CGIOSU ABC", Tools.EnglishUpperCase("çğıiöşü ÇĞİÖŞÜ abc"));
            Assert.Null(Tools.EnglishUpperCase(null));
            Assert.Equal("", Tools.EnglishUpperCase(""));
        }
    }
}
