/*
 * Paper widths; MM72 is 3, so values don't follow width.
 */
namespace Types
{
    public enum PrinterColumnSizeType
    {
        Undefined = 0,
        MM58 = 1,
        MM80 = 2,
        MM72 = 3
    }
}
