// Stand-in for the iikoFront API: the entities and enums that the plug-in reads.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;

namespace Resto.Front.Api.Data.Common
{
    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        decimal ResultSum { get; }
        decimal ProcessedPaymentsSum { get; }
        OrderStatus Status { get; }
        IOrderType OrderType { get; }
        string OriginName { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        DeliveryStatus DeliveryStatus { get; }
    }

    public interface IOrderRootItem
    {
        OrderItemStatus Status { get; }
        bool Deleted { get; }
    }

    public enum OrderStatus { New, Bill, Closed, Deleted }

    public enum OrderItemStatus { Added, PrintedNotCooking, CookingStarted, CookingCompleted, Served }
}

namespace Resto.Front.Api.Data.Brd
{
    public enum DeliveryStatus { Unconfirmed, New, Waiting, OnWay, Delivered, Closed, Cancelled }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IOrderType
    {
        OrderServiceTypes OrderServiceType { get; }
    }

    public enum OrderServiceTypes { Common, DeliveryByCourier, DeliveryPickUp }
}

namespace Resto.Front.Api.Data.Kitchen
{
    public interface IKitchenOrder
    {
        Guid Id { get; }
        int Number { get; }
        string ExternalNumber { get; }
        Guid BaseOrderId { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}
