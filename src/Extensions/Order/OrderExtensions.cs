/*
 * Answers the questions about an order that decide auto-closing, and writes the mark. IsActive,
 * IsClosed and IsPaid read the statuses and sums, and both full-cooking checks share IsFullCooking
 * over the items that are not deleted. MarkAsAutoClosing stores the mark as order external data
 * through the host's operation service. CheckAutoClosing reads the static plug-in config, which
 * AutoClosingPlugin's constructor must have loaded, to tell whether order changes or kitchen-order
 * changes drive the order's V2 rule.
 */
using System.Linq;
using Plugin.AutoClosing.App.Models.Config;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;

namespace Plugin.AutoClosing.App.Extensions.Order
{
    public static class OrderExtensions
    {
        /// <summary>The order external data key of the auto-closing mark.</summary>
        public const string AutoClosingKey = "Plugin.AutoClosing.App.AutoClosing";

        public static bool IsActive(this IOrder order)
        {
            // For a plain order the cast gives null, and null differs from Cancelled, so only
            // Status decides.
            return order.Status != OrderStatus.Deleted && (order as IDeliveryOrder)?.DeliveryStatus != DeliveryStatus.Cancelled;
        }

        public static bool IsClosed(this IOrder order)
        {
            return order.Status == OrderStatus.Closed || (order as IDeliveryOrder)?.DeliveryStatus == DeliveryStatus.Closed;
        }

        public static bool IsPaid(this IOrder order)
        {
            // Overpaying counts as paid: 100 of 100 or 120 of 100 passes, but 99 of 100 does not.
            return order.ProcessedPaymentsSum >= order.ResultSum;
        }

        public static bool IsFullCookingStarted(this IOrder order)
        {
            return order.IsFullCooking(OrderItemStatus.CookingStarted);
        }

        public static bool IsFullCookingCompleted(this IOrder order)
        {
            return order.IsFullCooking(OrderItemStatus.CookingCompleted);
        }

        private static bool IsFullCooking(this IOrder order, OrderItemStatus status)
        {
            var items = order.Items.Where(x => !x.Deleted).ToList();
            // Enum values are compared by their order, so any later item status also passes. With
            // no live items, Any() is false and the order never counts as fully cooking.
            return items.Any() && items.All(x => x.Status >= status);
        }

        public static void MarkAsAutoClosing(this IOrder order)
        {
            // Stores the value "true" with isPublic false; anything stored under AutoClosingKey
            // counts as the mark.
            PluginContext.Operations.AddOrderExternalData(AutoClosingKey, "true", false, order, PluginContext.Operations.GetDefaultCredentials());
        }

        /// <summary>
        /// False when the order's V2 rule waits on balancer states, so that kitchen-order changes
        /// drive it; true when order changes drive it.
        /// </summary>
        public static bool CheckAutoClosing(this IOrder order)
        {
            var pluginConfig = PluginContext.PluginConfig;
            if (!pluginConfig.ClosedTypes.ClosedType.UseOrderStatus())
            {
                return true;
            }

            var pluginV2 = pluginConfig.Versions.FirstOrDefault(x => x.VersionType == "V2") as V2;
            var sourceName = order.OriginName?.Trim();
            // Both sides are trimmed, so " Web " finds a source named "Web". A blank origin takes
            // the first source whose name is blank.
            var source = string.IsNullOrWhiteSpace(sourceName)
                ? pluginV2.OrderSources.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Name))
                : pluginV2.OrderSources.FirstOrDefault(x => x.Name?.Trim() == sourceName);
            if (source == null)
            {
                return true;
            }

            // The rule is picked as the handler picks it; another delivery service type has none.
            var serviceType = (order as IDeliveryOrder)?.OrderType.OrderServiceType;
            // A delivery order whose service type is Common gets null here, and so true below.
            var rule = serviceType == null ? source.CloseCommonOrders
                : serviceType == OrderServiceTypes.DeliveryPickUp ? source.CloseDeliveryPickUpOrders
                : serviceType == OrderServiceTypes.DeliveryByCourier ? source.CloseDeliveryByCourierOrders
                : null;
            return rule == null || !rule.IsUseBalancerStatuses;
        }
    }
}
