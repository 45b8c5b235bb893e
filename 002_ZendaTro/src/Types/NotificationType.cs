/*
 * Notification kinds, with Undefined (0) as the default value.
 */
namespace Types
{
    public enum NotificationType
    {
        Undefined = 0,
        Alarm = 1,
        Error = 2,
        Notification = 3
    }
}
