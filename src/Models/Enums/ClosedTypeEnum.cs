/*
 * Picks the rules in force: DeliveryStatus for V1, OrderStatus for V2.
 */
namespace Plugin.AutoClosing.App.Models.Enums
{
    public enum ClosedTypeEnum
    {
        DeliveryStatus,
        OrderStatus
    }
}
