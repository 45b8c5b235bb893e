/*
 * Loads and stores the whole settings tree as JSON in config.json beside the running assembly,
 * using Newtonsoft.Json. get parses the file afresh on each call and save overwrites it with
 * indented JSON, so a save is seen by the next get. The other classes give the file its shape:
 * ConfigEntities is the root, holding the cash register section with its payment, currency, credit
 * card and tax rate maps, the receipt printer layout and the caller_id entries. JSON keys are the
 * property names exactly as written.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Text.Json;
using Newtonsoft.Json;

namespace ZendaTro.Conf
{
    /// <summary>
    /// Reads and writes the settings in config.json, in the program's folder.
    /// </summary>
    public class Config
    {
        private static string path()
        {
            // CodeBase is a file URI whose path is escaped, so UnescapeDataString turns sequences
            // such as %20 back into spaces before the folder is taken and config.json appended.
            var uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            return Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)), "config.json");
        }

        public static ConfigEntities get()
        {
            // Nothing is cached; the file is read on every call, and a missing file makes
            // File.ReadAllText throw.
            return JsonConvert.DeserializeObject<ConfigEntities>(File.ReadAllText(path()));
        }

        public static void save(ConfigEntities configEntities)
        {
            // The file is replaced as a whole, so JSON keys that have no matching property here
            // are not carried over from an earlier get.
            File.WriteAllText(path(), JsonConvert.SerializeObject(configEntities, Formatting.Indented));
        }
    }
    /// <summary>
    /// isConnected and connection together decide whether Configure.connectedConfig queries the
    /// cash register.
    /// </summary>
    public class CashRegister
    {
        public bool isConnected { get; set; }
        public ZendaTro.CashRegister.Entities.Parameters.Connection connection { get; set; }
        public List<CashRegisterPaymentTypeMap> cash_register_creditcard_payment_type_matchs { get; set; }
        public List<CashRegisterPaymentTypeMap> cash_register_currency_type_matchs { get; set; }
        public List<CashRegisterPaymentTypeMap> cash_register_payment_type_matchs { get; set; }
        /// <summary>
        /// Filled with CashRegisterTaxRateMap rows, the tax rate to cash register department pairs.
        /// </summary>
        public List<CashRegisterTaxRateMap> cash_register_kdv_group { get; set; }
        public string table_id { get; set; }
        public string order_id { get; set; }
        public bool is_order_id_control { get; set; }
    }
    public class CashRegisterTaxRateMap
    {
        public int id { get; set; }
        public int cashRegisterID { get; set; }
        public int systemKDVRateID { get; set; }
        public int systemRateRate { get; set; }
        public int cashRegisterTaxRate { get; set; }
        public string cashRegisterTaxRateID { get; set; }
        public int companyID { get; set; }
        public int branchID { get; set; }
        public int status { get; set; }
        public string cashRegisterDeptID { get; set; }
        public string name { get; set; }
    }
    public class CashRegisterPaymentTypeMap
    {
        public int parentID { get; set; }
        public int id { get; set; }
        public int cashRegisterID { get; set; }
        public int paymentTypeID { get; set; }
        public int cashRegisterPaymentTypeID { get; set; }
        public int branchID { get; set; }
        public int companyID { get; set; }
        public int status { get; set; }
        public string name { get; set; }
    }
    public class CashRegisterPaymentCreditTypeMap
    {
        public int id { get; set; }
        public int cashRegisterID { get; set; }
        public int paymentTypeID { get; set; }
        public int cashRegisterPaymentTypeID { get; set; }
        public int branchID { get; set; }
        public int companyID { get; set; }
        public int status { get; set; }
        public string name { get; set; }
    }
    /// <summary>
    /// Root object of config.json; get returns it and save takes it.
    /// </summary>
    public class ConfigEntities
    {
        public int company_id { get; set; }
        /// <summary>
        /// Address of the central system that Tools.sendError posts errors to.
        /// </summary>
        public string error_url { get; set; }
        public User user { get; set; }
        public eReceipt eReceipt { get; set; }
        public CashRegister cashRegister { get; set; }
        public List<caller_id> caller_id { get; set; }

    }
    /// <summary>
    /// Has no properties, so any fields under user in the file are dropped on a get and save round
    /// trip.
    /// </summary>
    public class User
    {
    }
    public class eReceipt
    {
        public string printerName { get; set; }
        public int totalRows { get; set; }
        public int hedaerMarginTop { get; set; }
        public int itemHeaderMarginTop { get; set; }
    }
    /// <summary>
    /// One entry of the caller_id list in the root object.
    /// </summary>
    public class caller_id
    {
        public string ncid { get; set; }
        public int type_id { get; set; }
        public bool is_use_ssl { get; set; }
        public string api_url { get; set; }
        public string name { get; set; }
        public int company_id { get; set; }
    }
}
