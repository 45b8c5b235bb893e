/*
 * POS font sizes; Undefined (0) is the default value.
 */
namespace Types
{
    public enum PosFontType
    {
        Undefined = 0,
        Normal = 1,
        Big = 2
    }
}
