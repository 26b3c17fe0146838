/*
 * Holds the V1 switches: one rule for courier deliveries and one for pickup, each with IsActive
 * and flags naming the stages at which an order is closed.
 */
namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// The delivery rules in force when ClosedType is DeliveryStatus.
    /// </summary>
    public class V1 : PluginVersion
    {
        public DeliveryStatusCloseRule DeliveryStatusCloseRule { get; set; }
        public SelfDeliveryStatusCloseRule SelfDeliveryStatusCloseRule { get; set; }
    }

    public class DeliveryStatusCloseRule
    {
        public bool IsActive { get; set; }
        public bool IsClosingOnWayStatus { get; set; }
        public bool IsClosingDeliveredStatus { get; set; }
    }

    public class SelfDeliveryStatusCloseRule
    {
        public bool IsActive { get; set; }
        public bool IsClosingCookingStatus { get; set; }
        public bool IsClosingCookedStatus { get; set; }
    }
}
