/*
 * Reads the saved settings and, only when a cash register is marked connected with a
 * HuginT300_TCIP connection, asks the shared provider on Program for departments and credits and
 * returns them as one JSON string. In every other case it returns an empty string.
 */
using ZendaTro.Conf;
using System.Drawing.Printing;
using System.Text.Json;
namespace ZendaTro.CashRegister
{
    public class Configure
    {
        public string connectedConfig()
        {
            ConfigEntities configEntities = Config.get();
            if (configEntities.cashRegister != null && configEntities.cashRegister.connection != null && configEntities.cashRegister.isConnected)
            {
                if(configEntities.cashRegister.connection.CashRegisterProvider == Types.CashRegisterProvider.HuginT300_TCIP)
                {
                    var kdv_group = Program.cashRegisterProvider.GetDepartments();
                    var credits = Program.cashRegisterProvider.GetCredits();
                    // kdv_group takes just the result field of the departments response, while
                    // credits holds the whole credits response.
                    var returnValue = new
                    {
                        kdv_group = kdv_group.result,
                        credits = credits
                    };
                    return JsonSerializer.Serialize(returnValue);
                }
            }
            // Reached when the cash register section or its connection is missing, isConnected is
            // false, or another provider is set.
            return "";
        }
    }
}
