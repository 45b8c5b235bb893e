/*
 * Product kinds; Undefined is -2 and nothing is 0, so the default value matches no member.
 */
namespace Types
{
    public enum ProductType
    {
        Undefined = -2,
        Product = 1,
        SetMenu = 2,
        ExtraProduct = 3,
        Label = 4,
        AdditionalProduct = 5,
        Seperator = 6
    }
}
