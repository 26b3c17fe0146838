/*
 * Watches order and kitchen-order change notifications from the front API and marks paid, active,
 * still-open orders for automatic closing once the plugin configuration's closing rule is met.
 * Both notification kinds end up in OrderHandle(IOrder), which sends delivery orders to the pickup
 * or courier handler by service type and sends every other order to the common handler. Each
 * handler reads PluginContext.PluginConfig. When the closed type uses order status, it looks up
 * the V2 settings for the order's source; otherwise only delivery orders are handled, under V1
 * rules. Under V2 a rule either compares the order's own status with a configured threshold or
 * requires every kitchen order of the order to pass ProcessKitchenOrder, which reads balancer JSON
 * attached to the kitchen order.
 */
using System;
using System.Linq;
using Plugin.AutoClosing.App.Extensions;
using Plugin.AutoClosing.App.Models.Config;
using Plugin.AutoClosing.App.Models.Enums;
using Newtonsoft.Json.Linq;
using Plugin.AutoClosing.App.Extensions.Order;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using LazyCache;

namespace Plugin.AutoClosing.App.Handlers
{
    /// <summary>
    /// Owns three notification subscriptions for its whole lifetime. Dispose must be called to stop
    /// them, because the finalizer does not release them.
    /// </summary>
    public class OrderChangeHandler : IDisposable
    {
        /// <summary>
        /// Holds a CompositeDisposable, so a single Dispose call unsubscribes the logging stream,
        /// the order handler and the kitchen-order handler together.
        /// </summary>
        private readonly IDisposable subscriptions;
        /// <summary>
        /// Starts all three subscriptions at construction, so the handler begins reacting to
        /// changes as soon as it is created.
        /// </summary>
        public OrderChangeHandler()
        {
            subscriptions = new CompositeDisposable
            {
                PluginContext.Notifications.OrderChanged
                    .Where(item => item.Entity.IsActive())
                    .Where(item => !item.Entity.IsClosed())
                    .Select(item => item.Entity)
                    .Subscribe(order =>
                    {
                        // Only logs. It sees only active, non-closed orders because of the two
                        // Where filters above, while the separate OrderHandle subscription below
                        // receives every OrderChanged event unfiltered and applies its own checks.
                        PluginContext.Logger.InfoFormat
                        (
                            "Заказ {0}:{1} был изменен.\n  Сумма заказа {2}. Cумма покрытая проведенными платежами {3}\n  Статус заказа: {4}\n  Статус доставки: {5}\n  Тип заказа: {6}\n  Источник заказа: {7}",
                            order.Number,
                            order.Id,
                            order.ResultSum,
                            order.ProcessedPaymentsSum,
                            order.Status.ToString(),
                            (order as IDeliveryOrder)?.DeliveryStatus.ToString(),
                            order.OrderType?.OrderServiceType.ToString(),
                            order.OriginName
                        );
                    }),
                PluginContext.Notifications.OrderChanged.Subscribe(OrderHandle),
                PluginContext.Notifications.KitchenOrderChanged.Subscribe(KitchenOrderChanged)
            };
        }

        /// <summary>
        /// Entry point for order-change events. It only forwards orders that pass every gate, and
        /// any exception from the gates or the handling is logged here rather than surfacing in the
        /// notification stream.
        /// </summary>
        private void OrderHandle(EntityChangedEventArgs<IOrder> args)
        {
            try
            {
                var order = args.Entity;
                // All five conditions must hold: status not Closed, IsPaid, CheckAutoClosing()
                // returning true, IsActive and not IsClosed. The && chain stops at the first false
                // one.
                if (order.Status != OrderStatus.Closed && order.IsPaid() && order.CheckAutoClosing() && order.IsActive() && !order.IsClosed())
                {
                    OrderHandle(order);  
                }
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e.ToString());
            }
        }
        
        /// <summary>
        /// Reacts to kitchen-order changes by finding the parent order through BaseOrderId, logging
        /// both, and then deciding whether to run the shared order handling.
        /// </summary>
        private void KitchenOrderChanged(EntityChangedEventArgs<IKitchenOrder> args)
        {
            try
            {
                var kitchenOrder = args.Entity;
                // TryGetOrderById can yield null, which is why the log below uses null-conditional
                // access throughout and the gate checks for null first.
                var order = PluginContext.Operations.TryGetOrderById(kitchenOrder.BaseOrderId);
                
                PluginContext.Logger.InfoFormat
                (
                    "Кухонный заказ {0}:{1}:{2} - {3}:{4} был изменен.\n  Сумма заказа {5}. Cумма покрытая проведенными платежами {6}\n  Статус заказа: {7}\n  Статус доставки: {8}\n  Тип заказа: {9}\n  Источник заказа: {10}",
                    kitchenOrder.Id,
                    kitchenOrder.Number,
                    kitchenOrder.ExternalNumber,
                    order?.Number,
                    order?.Id,
                    order?.ResultSum,
                    order?.ProcessedPaymentsSum,
                    order?.Status.ToString(),
                    (order as IDeliveryOrder)?.DeliveryStatus.ToString(),
                    order?.OrderType?.OrderServiceType.ToString(),
                    order?.OriginName
                );

                // Requires a found order that is not Closed, is paid, is active and is not closed.
                // Unlike the order-change path, it requires CheckAutoClosing() to return false.
                if (order != null && order.Status != OrderStatus.Closed && order.IsPaid() &&
                    !order.CheckAutoClosing() && order.IsActive() && !order.IsClosed())
                {
                    OrderHandle(order);
                }
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Routes by runtime type: anything implementing IDeliveryOrder goes to the delivery
        /// handler, and every other order goes to the common handler. A null order throws, and the
        /// catch below logs that.
        /// </summary>
        private void OrderHandle(IOrder order)
        {
            try
            {
                if (order == null) throw new ArgumentNullException(nameof(order));

                var deliveryOrder = order as IDeliveryOrder;
                if (deliveryOrder != null)
                {
                    DeliveryOrderHandle(deliveryOrder);
                }
                else
                {
                    CommonOrderHandle(order);
                }
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// Handles non-delivery orders. It acts only when the closed type uses order status;
        /// otherwise it returns without marking. It picks the V2 source entry for the order and
        /// then applies either the kitchen-order rule or the order-status threshold from
        /// CloseCommonOrders.
        /// </summary>
        private void CommonOrderHandle(IOrder order)
        {
            try
            {
                PluginContext.Logger.InfoFormat("Найден подходящий заказ {0} при изменении.", order.Number);

                var pluginConfig = PluginContext.PluginConfig;

                if (pluginConfig.ClosedTypes.ClosedType.UseOrderStatus())
                {
                    // Takes the first config version whose VersionType is "V2" and casts it. If
                    // none exists, the later OrderSources access throws and the catch below logs
                    // the exception.
                    var pluginV2 = pluginConfig.Versions.FirstOrDefault(x => x.VersionType == "V2") as V2;
                    
                    // Matches sources by trimmed, case-sensitive name. A blank or missing
                    // OriginName matches the first source whose Name is blank. For example,
                    // OriginName " Site " matches a source named "Site ", but not one named
                    // "site".
                    var sourceName = order.OriginName?.Trim();
                    var source = string.IsNullOrWhiteSpace(sourceName)
                        ? pluginV2.OrderSources.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Name))
                        : pluginV2.OrderSources.FirstOrDefault(x => x.Name?.Trim() == sourceName);
                        
                    // With no matching source or an inactive common-order rule, the method returns
                    // without logging, unlike the delivery handlers.
                    if (source == null)
                    {
                        return;
                    }
                    if (!source.CloseCommonOrders.IsActive)
                    {
                        return;
                    }
                    if (source.CloseCommonOrders.IsUseBalancerStatuses)
                    {
                        // Collects every kitchen order whose BaseOrderId equals this order's Id,
                        // so all kitchen tickets of the order are judged together.
                        var kitchenOrders = PluginContext.Operations.GetKitchenOrders(false).Where(x => x.BaseOrderId == order.Id).ToList();

                        PluginContext.Logger.Info(
                            $"Заказ {order.Number}:{order.Id} - количество кухонных заказов {kitchenOrders.Count}, ClosureOrderState: {source.CloseCommonOrders.ClosureOrderState}");

                        // Any() is needed because All() on an empty list is true. Without it, an
                        // order with no kitchen orders would be marked. All() stops at the first
                        // kitchen order that fails.
                        if (kitchenOrders.Any() && kitchenOrders.All(kitchenOrder => ProcessKitchenOrder(kitchenOrder, order, source.CloseCommonOrders.ClosureOrderState, pluginV2.CloseOnClear)))
                        {
                            PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие", order.Number);
                            order.MarkAsAutoClosing();
                        }
                    }
                    else
                    {
                        // Parses the configured state name into OrderStatus. An unparseable value
                        // gives null and nothing is marked. Otherwise >= compares by enum order,
                        // so any status at or after the configured one qualifies.
                        var closureOrderState = source.CloseCommonOrders.ClosureOrderState.ParseToEnum<OrderStatus>();
                        if (closureOrderState != null && order.Status >= closureOrderState)
                        {
                            PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие", order.Number);
                            order.MarkAsAutoClosing();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception.Message, exception);
            }
        }
        /// <summary>
        /// Dispatches delivery orders by service type: pickup to the self-delivery handler and
        /// courier to the courier handler. Any other service type is logged as found but otherwise
        /// ignored.
        /// </summary>
        private void DeliveryOrderHandle(IDeliveryOrder deliveryOrder)
        {
            try
            {
                if (deliveryOrder == null) throw new ArgumentNullException(nameof(deliveryOrder));
                
                PluginContext.Logger.InfoFormat("Найден подходящий заказ {0} при изменении.", deliveryOrder.Number);

                var pluginConfig = PluginContext.PluginConfig;

                // OrderType is dereferenced without a null check here; any resulting exception,
                // like exceptions thrown by either sub-handler, lands in the catch below.
                if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.DeliveryPickUp)
                {
                    SelfDeliveryOrderHandle(pluginConfig, deliveryOrder);
                }
                else if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.DeliveryByCourier)
                {
                    CourierDeliveryOrderHandle(pluginConfig, deliveryOrder);
                }
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception.Message, exception);
                PluginContext.PluginConfig.ClosedTypes.ClosedType.UseOrderStatus();
            }
        }
        
        /// <summary>
        /// Courier rule. Under V2 it applies the source's CloseDeliveryByCourierOrders settings,
        /// logging why it stops when the source is missing or the rule is inactive. Under V1 it
        /// closes on specific delivery statuses.
        /// </summary>
        private void CourierDeliveryOrderHandle(IPluginConfig pluginConfig, IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null) throw new ArgumentNullException(nameof(deliveryOrder));
            
            if (pluginConfig.ClosedTypes.ClosedType.UseOrderStatus())
            {
                var pluginV2 = pluginConfig.Versions.FirstOrDefault(x => x.VersionType == "V2") as V2;
                    
                // Uses the same source lookup as the common handler: trimmed exact name, or the
                // first blank-named source when OriginName is blank.
                var sourceName = deliveryOrder.OriginName?.Trim();
                var source = string.IsNullOrWhiteSpace(sourceName)
                    ? pluginV2.OrderSources.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Name))
                    : pluginV2.OrderSources.FirstOrDefault(x => x.Name?.Trim() == sourceName);
                
                if (source == null)
                {
                    PluginContext.Logger.Info($"Заказ {deliveryOrder.Id} источник не задан в конфиге");
                    return;
                }
                    
                if (!source.CloseDeliveryByCourierOrders.IsActive)
                {
                    PluginContext.Logger.Info($"Заказ {deliveryOrder.Id} CloseDeliveryByCourierOrders не активно");

                    return;
                }
                
                if (source.CloseDeliveryByCourierOrders.IsUseBalancerStatuses)
                {
                    var kitchenOrders = PluginContext.Operations.GetKitchenOrders(false).Where(x => x.BaseOrderId == deliveryOrder.Id).ToList();

                    PluginContext.Logger.Info(
                        $"Заказ {deliveryOrder.Number}:{deliveryOrder.Id} - количество кухонных заказов {kitchenOrders.Count}, ClosureOrderState: {source.CloseDeliveryByCourierOrders.ClosureOrderState}");
                        
                    // Marks only when at least one kitchen order exists and every one passes
                    // ProcessKitchenOrder with the courier closure state and the V2 CloseOnClear
                    // flag.
                    if (kitchenOrders.Any() && kitchenOrders.All(kitchenOrder => ProcessKitchenOrder(kitchenOrder, deliveryOrder, source.CloseDeliveryByCourierOrders.ClosureOrderState, pluginV2.CloseOnClear)))
                    {
                        PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие", deliveryOrder.Number);
                        deliveryOrder.MarkAsAutoClosing();
                    } 
                }
                else
                {
                    // Parses the configured value as a DeliveryStatus name. The >= comparison
                    // follows enum order, so a status configured earlier in the enum also accepts
                    // every later status. A null parse result falls into the else branch and is
                    // logged.
                    var closureOrderState = source.CloseDeliveryByCourierOrders.ClosureOrderState.ParseToEnum<DeliveryStatus>();
                    if (closureOrderState != null && deliveryOrder.DeliveryStatus >= closureOrderState)
                    {
                        PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие", deliveryOrder.Number);
                        deliveryOrder.MarkAsAutoClosing();
                    }
                    else
                    {
                        PluginContext.Logger.Info($"Заказ {deliveryOrder.Id} статус меньше {source.CloseDeliveryByCourierOrders.ClosureOrderState} ({deliveryOrder.DeliveryStatus}<{closureOrderState})");
                    }
                }
            }
            else
            {
                // V1 path, used when the closed type does not use order status. Only the OnWay and
                // Delivered statuses can lead to marking, each behind its own flag.
                var versionV1 = pluginConfig.Versions.FirstOrDefault(x => x.VersionType == "V1") as V1;

                if (!versionV1.DeliveryStatusCloseRule.IsActive)
                {
                    return;
                }

                // The statuses are checked by exact equality, so orders in any other delivery
                // status are left unmarked without a log entry.
                if (deliveryOrder.DeliveryStatus == DeliveryStatus.OnWay)
                {
                    if (!versionV1.DeliveryStatusCloseRule.IsClosingOnWayStatus)
                    {
                        return;
                    }

                    PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие так как заказ в пути.",
                        deliveryOrder.Number);
                    deliveryOrder.MarkAsAutoClosing();
                }
                else if (deliveryOrder.DeliveryStatus == DeliveryStatus.Delivered)
                {
                    if (!versionV1.DeliveryStatusCloseRule.IsClosingDeliveredStatus)
                    {
                        return;
                    }

                    PluginContext.Logger.InfoFormat("Заказ {0} помечен  на автозакрытие так как заказ доставлен.",
                        deliveryOrder.Number);
                    deliveryOrder.MarkAsAutoClosing();
                }
            }
        }

        /// <summary>
        /// Pickup rule. Under V2 it uses CloseDeliveryPickUpOrders, either with kitchen-order
        /// states or with a DeliveryPickUpEnum target. Under V1 it closes on cooking progress.
        /// </summary>
        private void SelfDeliveryOrderHandle(IPluginConfig pluginConfig, IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null) throw new ArgumentNullException(nameof(deliveryOrder));
            
            if (pluginConfig.ClosedTypes.ClosedType.UseOrderStatus())
            {
                var pluginV2 = pluginConfig.Versions.FirstOrDefault(x => x.VersionType == "V2") as V2;
                    
                var sourceName = deliveryOrder.OriginName?.Trim();
                var source = string.IsNullOrWhiteSpace(sourceName)
                    ? pluginV2.OrderSources.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Name))
                    : pluginV2.OrderSources.FirstOrDefault(x => x.Name?.Trim() == sourceName);
                
                if (source == null)
                {
                    PluginContext.Logger.Info($"Заказ {deliveryOrder.Id} источник не задан в конфиге");

                    return;
                }
                    
                if (!source.CloseDeliveryPickUpOrders.IsActive)
                {
                    PluginContext.Logger.Info($"Заказ {deliveryOrder.Id} CloseDeliveryPickUpOrders не активно");

                    return;
                }
                
                if (source.CloseDeliveryPickUpOrders.IsUseBalancerStatuses)
                {
                    // Same all-kitchen-orders check as the courier path, but evaluated against the
                    // pickup rule's closure state.
                    var kitchenOrders = PluginContext.Operations.GetKitchenOrders(false).Where(x => x.BaseOrderId == deliveryOrder.Id).ToList();

                    PluginContext.Logger.Info($"Заказ {deliveryOrder.Number}:{deliveryOrder.Id} - количество кухонных заказов {kitchenOrders.Count}, ClosureOrderState: {source.CloseDeliveryPickUpOrders.ClosureOrderState}");
                        
                    if (kitchenOrders.Any() && kitchenOrders.All(kitchenOrder => ProcessKitchenOrder(kitchenOrder, deliveryOrder, source.CloseDeliveryPickUpOrders.ClosureOrderState, pluginV2.CloseOnClear)))
                    {
                        PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие", deliveryOrder.Number);
                        deliveryOrder.MarkAsAutoClosing();
                    } 
                }
                else
                {
                    // Unlike the courier path, the target here is a DeliveryPickUpEnum name rather
                    // than a delivery status, and an unparseable value is logged before returning.
                    var closureOrderState = source.CloseDeliveryPickUpOrders.ClosureOrderState.ParseToEnum<DeliveryPickUpEnum>();
                    if (closureOrderState == null)
                    {
                        PluginContext.Logger.Info($"Заказ {deliveryOrder.Id} статус из конфига не найден {source.CloseDeliveryPickUpOrders.ClosureOrderState}");

                        return;
                    }

                    // Each target is matched exactly rather than by threshold. New needs
                    // DeliveryStatus.New, CookingStarted needs IsFullCookingStarted(), and
                    // CookingCompleted needs IsFullCookingCompleted(). Any other target value
                    // leaves isProcessed false.
                    var isProcessed = false;

                    if (closureOrderState == DeliveryPickUpEnum.New && deliveryOrder.DeliveryStatus == DeliveryStatus.New)
                    {
                        isProcessed = true;
                    }
                    else if (closureOrderState == DeliveryPickUpEnum.CookingStarted && deliveryOrder.IsFullCookingStarted())
                    {
                        isProcessed = true;
                    }
                    else if (closureOrderState == DeliveryPickUpEnum.CookingCompleted && deliveryOrder.IsFullCookingCompleted())
                    {
                        isProcessed = true;
                    }

                    if (isProcessed)
                    {
                        PluginContext.Logger.InfoFormat("Заказ {0} помечен на автозакрытие", deliveryOrder.Number);
                        deliveryOrder.MarkAsAutoClosing();
                    }
                }
            }
            else
            {
                // V1 self-delivery rule. If the cast yields null or no V1 entry exists, the
                // property access throws and DeliveryOrderHandle logs the exception.
                var selfDeliveryVersionV1 =
                    pluginConfig.Versions.FirstOrDefault(x => x.VersionType == "V1") as V1;

                if (!selfDeliveryVersionV1.SelfDeliveryStatusCloseRule.IsActive)
                {
                    return;
                }

                // The started check comes first. When IsFullCookingStarted() is true, the method
                // either marks or returns, so the cooked branch is reached only when
                // IsFullCookingStarted() is false.
                if (deliveryOrder.IsFullCookingStarted())
                {
                    if (!selfDeliveryVersionV1.SelfDeliveryStatusCloseRule.IsClosingCookingStatus)
                    {
                        return;
                    }

                    PluginContext.Logger.InfoFormat(
                        "Заказ {0} помечен на автозакрытие так как заказ в готовке.",
                        deliveryOrder.Number);
                    deliveryOrder.MarkAsAutoClosing();
                }
                else if (deliveryOrder.IsFullCookingCompleted())
                {
                    if (!selfDeliveryVersionV1.SelfDeliveryStatusCloseRule.IsClosingCookedStatus)
                    {
                        return;
                    }

                    PluginContext.Logger.InfoFormat(
                        "Заказ {0} помечен на автозакрытие так как заказ приготовлен.",
                        deliveryOrder.Number);
                    deliveryOrder.MarkAsAutoClosing();
                }
            }
        }

        /// <summary>
        /// Decides whether one kitchen order satisfies the balancer rule by reading the JSON stored
        /// under the balancer key. It returns true if the kitchen order is cleared and closeOnClear
        /// is set, or if its numeric state is at least the configured threshold; every other case
        /// returns false.
        /// </summary>
        private bool ProcessKitchenOrder(IKitchenOrder kitchenOrder, IOrder order, string closureOrderState, bool closeOnClear)
        {
            if (kitchenOrder != null)
            {
                var kitchenOrderExternalDataValue =
                    PluginContext.Operations.TryGetKitchenOrderExternalDataByKey(kitchenOrder,
                        "Resto.Front.Api.KDSBalancePlugin.Data");

                PluginContext.Logger.Info(
                    $"Заказ {kitchenOrder.Number}:{kitchenOrder.Id} {order.Number}:{order.Id}, kitchenOrderExternalData: {kitchenOrderExternalDataValue}");

                // No stored data means the balancer has not reported on this kitchen order, so it
                // counts as not ready.
                if (string.IsNullOrWhiteSpace(kitchenOrderExternalDataValue))
                {
                    return false;
                }

                // JObject.Parse throws on malformed JSON. That exception escapes to the caller's
                // All() and is logged by the calling handler's catch, so no order is marked.
                if (!int.TryParse(JObject.Parse(kitchenOrderExternalDataValue)?["state"]?.ToString(), out var kitchenOrderState))
                {
                    return false;
                }
                
                // "deleted" must be present, parse as a boolean and be false. A missing or
                // non-boolean value fails the kitchen order just as a true value does.
                if (!bool.TryParse(JObject.Parse(kitchenOrderExternalDataValue)?["deleted"]?.ToString(), out var isDeletedKitchenOrder) || isDeletedKitchenOrder)
                {
                    return false;
                }
                
                // A cleared kitchen order counts as complete before the state threshold is
                // consulted, but only when CloseOnClear is enabled in the V2 config.
                if (closeOnClear && bool.TryParse(JObject.Parse(kitchenOrderExternalDataValue)?["clear"]?.ToString(), out var isClearKitchenOrder) && isClearKitchenOrder)
                {
                    return true;
                }
                
                // The configured closure state must be a plain integer here, such as "3". A name
                // such as "Ready" fails the parse and returns false.
                if (!int.TryParse(closureOrderState, out var closureState))
                {
                    return false;
                }
                    
                // For example, a stored state of 4 against a configured "3" passes, while a stored
                // state of 2 fails and falls through to the final return false.
                if (kitchenOrderState >= closureState)
                {
                    return true;
                }
            }
            else
            {
                // Kitchen orders come from the filtered list in the callers, so this branch only
                // logs and then counts as a failure.
                PluginContext.Logger.Info($"Заказ {order.Number} - кухонный заказ не найден");
            }

            return false;
        }

        #region IDisposable

        /// <summary>
        /// Disposes the subscriptions and suppresses the finalizer, since the finalizer has nothing
        /// further to release.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit path (disposing true) touches the managed subscriptions. The finalizer
        /// path does nothing, because the subscription objects may already be finalized by then.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (subscriptions != null)
                {
                    subscriptions.Dispose();
                }
            }
        }

        /// <summary>
        /// Calls Dispose(false), which does not release the subscriptions, so a handler that is
        /// never disposed keeps its subscriptions.
        /// </summary>
        ~OrderChangeHandler() { Dispose(false); }

        #endregion
    }
}
