/*
 * Inventory product kinds; with no explicit values, Undefined is 0 and HamMadde 4.
 */
namespace Types
{
    public enum InventoryProductType
    {
        Undefined,
        Urun,
        Mamul,
        YariMamul,
        HamMadde
    }
}
