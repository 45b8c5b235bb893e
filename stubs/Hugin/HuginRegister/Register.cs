// Stand-in for a Hugin fiscal cash register, a device: listens on a loopback port and answers the
// SDK replacement's calls, one JSON line each. While it runs it keeps the open receipt, the day's
// totals and the Z reports in memory; its departments and credits come from register.json beside
// it. It refuses what a register refuses.
using Hugin.POS.CompactPrinter.FP300;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace HuginRegister
{
    public class Register
    {
        public List<Department> Departments { get; set; }
        public List<Credit> Credits { get; set; }
        private Receipt open, last;
        private int zNo = 1, receiptNo;
        private DayReport day = new DayReport { ZNo = 1 };
        private readonly List<DayReport> zReports = new List<DayReport>();

        /// <summary>
        /// HuginRegister.exe [port]: serves 127.0.0.1 on the port, 4444 when none is given.
        /// </summary>
        public static void Main(string[] args)
        {
            Console.WriteLine("Register listening on 127.0.0.1:" + Start(args.Length > 0 ? int.Parse(args[0]) : 4444));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts a register on the loopback port, 0 for a free one, and returns the port.
        /// </summary>
        public static int Start(int port)
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(Register).Assembly.CodeBase).LocalPath);
            Register register = JsonConvert.DeserializeObject<Register>(File.ReadAllText(Path.Combine(folder, "register.json")));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => register.Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true })
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        object answer;
                        lock (this)
                        {
                            try { answer = new { Answer = Execute(JArray.Parse(line)) }; }
                            catch (InvalidOperationException ex) { answer = new { Error = ex.Message }; }
                        }
                        writer.WriteLine(JsonConvert.SerializeObject(answer));
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        private Receipt Open()
        {
            return open ?? throw new InvalidOperationException("No receipt is open");
        }

        private static void Add(Dictionary<int, decimal> totals, int key, decimal amount)
        {
            totals[key] = (totals.TryGetValue(key, out decimal total) ? total : 0) + amount;
        }

        private object Execute(JArray call)
        {
            Receipt receipt;
            switch ((string)call[0])
            {
                case "CheckStatus":
                    return new Status { ReceiptOpen = open != null, LastReceiptNo = receiptNo, ZNo = zNo };
                case "OpenReceipt":
                    if (open != null)
                        throw new InvalidOperationException("A receipt is already open");
                    return open = new Receipt { Number = receiptNo + 1, ZNo = zNo };
                case "SellItem":
                    receipt = Open();
                    Department department = Departments.FirstOrDefault(d => d.Number == (int)call[4])
                        ?? throw new InvalidOperationException("The register has no department " + call[4]);
                    receipt.Lines.Add(new ReceiptLine { Name = (string)call[1], Quantity = (decimal)call[2], Price = (decimal)call[3], Department = department.Number, TaxRate = department.TaxRate });
                    return receipt;
                case "Pay":
                    receipt = Open();
                    if ((int)call[1] == 1 && !Credits.Any(c => c.Index == (int)call[2]))
                        throw new InvalidOperationException("The register has no credit " + call[2]);
                    if ((decimal)call[3] > receipt.Remaining)
                        throw new InvalidOperationException("The payment is more than the " + receipt.Remaining + " left to pay");
                    receipt.Payments.Add(new ReceiptPayment { Type = (int)call[1], Index = (int)call[2], Amount = (decimal)call[3] });
                    return receipt;
                case "CancelPayment":
                    receipt = Open();
                    if ((int)call[1] < 1 || (int)call[1] > receipt.Payments.Count)
                        throw new InvalidOperationException("The receipt has no payment " + call[1]);
                    receipt.Payments.RemoveAt((int)call[1] - 1);
                    return receipt;
                case "VoidItems":
                    receipt = Open();
                    receipt.Lines.Clear();
                    return receipt;
                case "CloseReceipt":
                    receipt = Open();
                    if (receipt.Lines.Count == 0 || receipt.Remaining > 0)
                        throw new InvalidOperationException("The receipt is not fully paid");
                    receipt.Remarks = call[1].ToObject<string[]>();
                    receiptNo = receipt.Number;
                    day.ReceiptCount++;
                    day.Total += receipt.Total;
                    receipt.Lines.ForEach(l => Add(day.TaxTotals, l.TaxRate, l.Amount));
                    receipt.Payments.ForEach(p => Add(day.PaymentTotals, p.Type, p.Amount));
                    last = receipt;
                    open = null;
                    return last;
                case "VoidReceipt":
                    receipt = Open();
                    day.VoidCount++;
                    open = null;
                    return receipt;
                case "GetReceipt":
                    return Open();
                case "GetLastReceipt":
                    return last ?? throw new InvalidOperationException("No receipt has been closed");
                case "XReport":
                    day.Date = DateTime.Now;
                    return day;
                case "ZReport":
                    if (open != null)
                        throw new InvalidOperationException("A receipt is open");
                    DayReport report = day;
                    report.Date = DateTime.Now;
                    zReports.Add(report);
                    day = new DayReport { ZNo = ++zNo };
                    return report;
                case "PeriodicZReport":
                    return zReports.Where(r => r.Date.Date >= ((DateTime)call[1]).Date && r.Date.Date <= ((DateTime)call[2]).Date).ToList();
                case "GetDepartments":
                    return Departments;
                case "GetCredits":
                    return Credits;
                default:
                    throw new InvalidOperationException("Unknown call " + call[0]);
            }
        }
    }
}
