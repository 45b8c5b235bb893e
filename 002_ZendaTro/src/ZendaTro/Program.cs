/*
 * Reads the settings and, when they mark a register as connected, creates its provider and
 * connects it. Then it dispatches on the first argument. "config" prints the connected
 * configuration, and "bill" or "order" prints an order read from a JSON file. Any other word is
 * looked up by name as an ICashRegisterProvider method and invoked with arguments built from the
 * remaining arguments. The answer is written to standard output as JSON.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ZendaTro.CashRegister;
using ZendaTro.Conf;
using ZendaTro.Models.Pos;

namespace ZendaTro
{
    /// <summary>
    /// ZendaTro.exe bill|order order.json, ZendaTro.exe config, or ZendaTro.exe and a cash register
    /// call with its arguments: an object or array argument is the JSON file named, a string or
    /// number is taken as written. Prints the answer as JSON.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Static so the reflected call below can use it. It stays null when the settings do not
        /// mark a register as connected.
        /// </summary>
        public static ICashRegisterProvider cashRegisterProvider;

        public static void Main(string[] args)
        {
            ConfigEntities configEntities = Config.get();
            if (configEntities.cashRegister != null && configEntities.cashRegister.connection != null && configEntities.cashRegister.isConnected)
            {
                cashRegisterProvider = new CashRegisterProviderFactory(configEntities.cashRegister.connection.CashRegisterProvider).Create();
                ApiResult connected = cashRegisterProvider.Connection(configEntities.cashRegister.connection);
                // A failed connection is only reported on standard error; the command still runs.
                if (connected.valid.Count > 0)
                    Console.Error.WriteLine("Cash register: " + connected.valid[0].value);
            }

            ApiResult result;
            if (args[0] == "config")
            {
                Console.WriteLine(new Configure().connectedConfig());
                return;
            }
            else if (args[0] == "bill")
            {
                result = new print.bill().print(JsonConvert.DeserializeObject<Order>(File.ReadAllText(args[1])));
            }
            else if (args[0] == "order")
            {
                result = new print.order().print(JsonConvert.DeserializeObject<Order>(File.ReadAllText(args[1])));
            }
            else
            {
                MethodInfo call = typeof(ICashRegisterProvider).GetMethod(args[0]);
                // Parameter i takes args[i + 1]. For example, "CancelPaymentItem 1 B-2" gives the
                // int 1 through ChangeType and the string "B-2", while "Sale sale.json" reads the
                // file and deserializes it into a Sale. GetMethod returns null for a name the
                // interface does not have.
                object[] arguments = call.GetParameters().Select((parameter, i) => parameter.ParameterType == typeof(string) || parameter.ParameterType.IsPrimitive
                    ? Convert.ChangeType(args[i + 1], parameter.ParameterType)
                    : JsonConvert.DeserializeObject(File.ReadAllText(args[i + 1]), parameter.ParameterType)).ToArray();
                result = (ApiResult)call.Invoke(cashRegisterProvider, arguments);
            }
            Console.WriteLine(JsonConvert.SerializeObject(result));
        }
    }
}
