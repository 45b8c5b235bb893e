// Replacement for the ESC-POS-USB-NET library (not served here): the enums that ZendaTro uses.
namespace ESC_POS_USB_NET.Enums
{
    public enum PrinterModeState
    {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Where a barcode's human-readable digits go; the value is the one that GS H takes.
    /// </summary>
    public enum Positions
    {
        NotPrint = 0
    }
}
