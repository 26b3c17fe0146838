using System;
using System.IO;
using System.Linq;
using Plugin.AutoClosing.App.Extensions.Order;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;

// The plug-in's context is static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.AutoClosing.App.Tests
{
    /// <summary>The plug-in started on the stand-in host, with a config.json in a temporary configs folder.</summary>
    public sealed class PluginRun : IDisposable
    {
        public readonly string ConfigsDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly StringWriter Log = new StringWriter();
        public readonly StandInHost Host;
        public readonly AutoClosingPlugin Plugin;

        public PluginRun(string config)
        {
            if (config != null)
            {
                Directory.CreateDirectory(ConfigsDirectory);
                File.WriteAllText(Path.Combine(ConfigsDirectory, "config.json"), config);
            }
            Host = new StandInHost(ConfigsDirectory, Log);
            Plugin = new AutoClosingPlugin();
        }

        public bool Marked(IOrder order) => Host.GetExternalData(order.Id, OrderExtensions.AutoClosingKey) != null;

        /// <summary>Puts the order in and tells whether it is marked.</summary>
        public bool PutMarked(IOrder order)
        {
            Host.Put(order);
            return Marked(order);
        }

        /// <summary>Puts in a kitchen order of the order with this balancer data and tells whether the order is marked.</summary>
        public bool PutKitchenMarked(IOrder order, string balancerData, KitchenOrder kitchenOrder = null)
        {
            kitchenOrder = kitchenOrder ?? new KitchenOrder { BaseOrderId = order.Id };
            if (balancerData != null)
            {
                kitchenOrder.ExternalData["Resto.Front.Api.KDSBalancePlugin.Data"] = balancerData;
            }
            Host.Put(kitchenOrder);
            return Marked(order);
        }

        public void Dispose()
        {
            Plugin.Dispose();
            Directory.Delete(ConfigsDirectory, true);
        }

        /// <summary>A V2 config with one source whose three rules are all this one.</summary>
        public static string V2(string rule, bool closeOnClear = false, string name = "") =>
            "{'ClosedTypes':{'ClosedType':'OrderStatus'},'Versions':[{'VersionType':'V2','CloseOnClear':" + (closeOnClear ? "true" : "false") +
            ",'OrderSources':[{'Name':'" + name + "','CloseCommonOrders':" + rule + ",'CloseDeliveryByCourierOrders':" + rule + ",'CloseDeliveryPickUpOrders':" + rule + "}]}]}";

        public static string Rule(string state, bool balancer = false) =>
            "{'IsActive':true,'IsUseBalancerStatuses':" + (balancer ? "true" : "false") + ",'ClosureOrderState':'" + state + "'}";

        /// <summary>A V1 config with both rules active and the given flags set.</summary>
        public static string V1(string deliveryFlags, string selfDeliveryFlags) =>
            "{'ClosedTypes':{'ClosedType':'DeliveryStatus'},'Versions':[{'VersionType':'V1','DeliveryStatusCloseRule':{'IsActive':true," + deliveryFlags +
            "},'SelfDeliveryStatusCloseRule':{'IsActive':true," + selfDeliveryFlags + "}}]}";

        public static Order DineIn(OrderStatus status, decimal paid = 100) =>
            new Order { Number = 1, ResultSum = 100, ProcessedPaymentsSum = paid, Status = status };

        public static DeliveryOrder Delivery(OrderServiceTypes serviceType, DeliveryStatus status, params OrderItemStatus[] items) =>
            new DeliveryOrder
            {
                Number = 2, ResultSum = 100, ProcessedPaymentsSum = 100, DeliveryStatus = status,
                OrderType = new OrderType { OrderServiceType = serviceType },
                Items = items.Select(x => new OrderItem { Status = x }).ToList()
            };
    }
}
