using System.Collections.Generic;

namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// The per-source rules in force when ClosedType is OrderStatus.
    /// </summary>
    public class V2 : PluginVersion
    {
        public bool CloseOnClear { get; set; }
        public List<OrderSource> OrderSources { get; set; }
    }

    public class OrderSource
    {
        public string Name { get; set; }
        public CloseRule CloseCommonOrders { get; set; }
        public CloseRule CloseDeliveryByCourierOrders { get; set; }
        public CloseRule CloseDeliveryPickUpOrders { get; set; }
    }

    public class CloseRule
    {
        public bool IsActive { get; set; }
        public bool IsUseBalancerStatuses { get; set; }

        /// <summary>An enum name for a status rule, an integer for a balancer rule.</summary>
        public string ClosureOrderState { get; set; }
    }
}
