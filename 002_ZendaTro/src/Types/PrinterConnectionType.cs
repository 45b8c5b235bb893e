/*
 * Printer link kinds; Undefined (0) is the default value.
 */
namespace Types
{
    public enum PrinterConnectionType
    {
        Undefined = 0,
        Local = 1,
        Lan = 2
    }
}
