// Replacement for the Hugin FP300 SDK (not served here): sends each call to the register as one
// JSON line, [call, arguments...], and reads its one-line answer, {"Answer": ...} or {"Error": "..."}.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Hugin.POS.CompactPrinter.FP300
{
    public class CompactPrinter : ICompactPrinter
    {
        private StreamReader reader;
        private StreamWriter writer;

        public void Connect(object connection)
        {
            NetworkStream stream = ((TcpClient)connection).GetStream();
            reader = new StreamReader(stream);
            writer = new StreamWriter(stream) { AutoFlush = true };
        }

        /// <summary>
        /// Throws the register's refusal as an InvalidOperationException.
        /// </summary>
        private T Send<T>(params object[] call)
        {
            if (writer == null)
                throw new InvalidOperationException("The printer is not connected to a register");
            writer.WriteLine(JsonConvert.SerializeObject(call));
            JObject answer = JObject.Parse(reader.ReadLine() ?? throw new IOException("The register closed the connection"));
            if (answer["Error"] != null)
                throw new InvalidOperationException((string)answer["Error"]);
            return answer["Answer"].ToObject<T>();
        }

        public Status CheckStatus() { return Send<Status>(nameof(CheckStatus)); }
        public Receipt OpenReceipt() { return Send<Receipt>(nameof(OpenReceipt)); }
        public Receipt SellItem(string name, decimal quantity, decimal price, int department) { return Send<Receipt>(nameof(SellItem), name, quantity, price, department); }
        public Receipt Pay(int paymentType, int index, decimal amount) { return Send<Receipt>(nameof(Pay), paymentType, index, amount); }
        public Receipt CancelPayment(int sequenceNo) { return Send<Receipt>(nameof(CancelPayment), sequenceNo); }
        public Receipt VoidItems() { return Send<Receipt>(nameof(VoidItems)); }
        public Receipt CloseReceipt(string[] remarks) { return Send<Receipt>(nameof(CloseReceipt), remarks); }
        public Receipt VoidReceipt() { return Send<Receipt>(nameof(VoidReceipt)); }
        public Receipt GetReceipt() { return Send<Receipt>(nameof(GetReceipt)); }
        public Receipt GetLastReceipt() { return Send<Receipt>(nameof(GetLastReceipt)); }
        public DayReport XReport() { return Send<DayReport>(nameof(XReport)); }
        public DayReport ZReport() { return Send<DayReport>(nameof(ZReport)); }
        public List<DayReport> PeriodicZReport(DateTime start, DateTime end) { return Send<List<DayReport>>(nameof(PeriodicZReport), start, end); }
        public List<Department> GetDepartments() { return Send<List<Department>>(nameof(GetDepartments)); }
        public List<Credit> GetCredits() { return Send<List<Credit>>(nameof(GetCredits)); }
    }
}
