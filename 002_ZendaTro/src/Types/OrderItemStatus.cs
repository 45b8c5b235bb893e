/*
 * Order line statuses; Order is 0, so it is the default.
 */
namespace Types
{
    public enum OrderItemStatus
    {
        Order = 0,
        Cancel = 1,
        Treat = 2,
        Wantage = 3
    }
}
