/*
 * Vendor or sale channel kinds; Undefined (0) is the default.
 */
namespace Types
{
    public enum VendorType
    {
        Undefined = 0,
        Restaurant = 1,
        GelAL = 2,
        HizliSatis = 3,
        Paket = 4
    }
}
