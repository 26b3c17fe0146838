// Stand-in for the iikoFront host: plain orders, delivery orders, kitchen orders, order types and
// items that a test or a scenario file fills in and puts into the StandInHost.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api
{
    public class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public decimal ResultSum { get; set; }
        public decimal ProcessedPaymentsSum { get; set; }
        public OrderStatus Status { get; set; }
        public OrderType OrderType { get; set; } = new OrderType();
        public string OriginName { get; set; }
        public List<OrderItem> Items { get; set; } = new List<OrderItem>();

        IOrderType IOrder.OrderType => OrderType;
        IReadOnlyList<IOrderRootItem> IOrder.Items => Items;
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
        public DeliveryStatus DeliveryStatus { get; set; }
    }

    public class OrderType : IOrderType
    {
        public OrderServiceTypes OrderServiceType { get; set; }
    }

    public class OrderItem : IOrderRootItem
    {
        public OrderItemStatus Status { get; set; }
        public bool Deleted { get; set; }
    }

    public class KitchenOrder : IKitchenOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public string ExternalNumber { get; set; }
        public Guid BaseOrderId { get; set; }
        public Dictionary<string, string> ExternalData { get; set; } = new Dictionary<string, string>();
    }
}
