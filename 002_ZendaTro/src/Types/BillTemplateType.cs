/*
 * Bill layout options; Undefined (0) is the default value.
 */
namespace Types
{
    public enum BillTemplateType
    {
        Undefined = 0,
        Standart = 1,
        Mini = 2
    }
}
