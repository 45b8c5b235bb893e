/*
 * Holds one settable, process-wide server name string.
 */
namespace ZenbeNo
{
    public static class AppStorage
    {
        public static string serverName { get; set; }
    }
}
