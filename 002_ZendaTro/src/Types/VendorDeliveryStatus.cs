/*
 * Delivery states with explicit codes 0 to 8; Undefined (0) is the default value.
 */
namespace Types
{
    public enum VendorDeliveryStatus
    {
        Undefined = 0,
        Hazirlaniyor = 1,
        Yolda = 2,
        TeslimEdildi = 3,
        TeslimEdilemedi = 4,
        EntegrasyonHatasi = 5,
        Iptal = 6,
        SiparisKabulEdilemiyor = 7,
        KullaniciOnayiBekleniyor = 8
    }
}
