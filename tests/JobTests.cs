using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Xunit;
using static Plugin.AutoClosing.App.Tests.PluginRun;

namespace Plugin.AutoClosing.App.Tests
{
    /// <summary>One test for each job of the plug-in, started as the host starts it.</summary>
    public class JobTests
    {
        /// <summary>
        /// PluginRun.Dispose disposes the plug-in a second time at the end of the using block, so
        /// Dispose must bear being called twice.
        /// </summary>
        [Fact]
        public void StartsOnTheHostAndDisposeEndsEveryReaction()
        {
            using (var run = new PluginRun(V2(Rule("Bill"))))
            {
                // DineIn pays 100 of its 100 by default, so this Bill order is paid and matches
                // the rule.
                Assert.True(run.PutMarked(DineIn(OrderStatus.Bill)));
                run.Plugin.Dispose();
                var logLength = run.Log.ToString().Length;

                // Each DineIn call makes a new order with a fresh Id, so no mark from the first
                // order can leak into this check.
                Assert.False(run.PutMarked(DineIn(OrderStatus.Bill)));
                Assert.False(run.PutKitchenMarked(DineIn(OrderStatus.Bill), null));
                // The unchanged log length shows that after Dispose nothing reacted to either
                // change, not even with a log line.
                Assert.Equal(logLength, run.Log.ToString().Length);
            }
        }

        [Fact]
        public void LogsEachChangeOfAnActiveOrder()
        {
            using (var run = new PluginRun(V2(Rule("Bill"))))
            {
                var order = Delivery(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.Waiting);
                order.Number = 7;
                order.ProcessedPaymentsSum = 40;
                order.OriginName = "Web";
                // 40 of 100 is unpaid, yet the order is still active and unclosed, so it is
                // expected in the log.
                run.Host.Put(order);

                var log = run.Log.ToString();
                // Lines are joined by "\n", not Environment.NewLine, and the text must match
                // exactly. The sum 100 comes from Delivery's ResultSum.
                Assert.Contains($"Заказ 7:{order.Id} был изменен.\n  Сумма заказа 100. Cумма покрытая проведенными платежами 40\n", log);
                // Status New is the enum default, since Delivery never sets Status.
                Assert.Contains("Статус заказа: New\n  Статус доставки: Waiting\n  Тип заказа: DeliveryByCourier\n  Источник заказа: Web", log);
            }
        }

        [Fact]
        public void MarksDineInOrderAtTheConfiguredStatus()
        {
            using (var run = new PluginRun(V2(Rule("Bill"))))
            {
                var order = DineIn(OrderStatus.New);
                Assert.False(run.PutMarked(order));
                // The same object is put again: the host replaces the entry by Id and publishes a
                // second change.
                order.Status = OrderStatus.Bill;
                Assert.True(run.PutMarked(order));
            }
        }

        [Fact]
        public void MarksCourierDeliveryAtTheConfiguredDeliveryStatus()
        {
            using (var run = new PluginRun(V2(Rule("OnWay"))))
            {
                var order = Delivery(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.Waiting);
                Assert.False(run.PutMarked(order));
                // The order skips OnWay and goes straight to Delivered, and is expected to be
                // marked anyway.
                order.DeliveryStatus = DeliveryStatus.Delivered;
                Assert.True(run.PutMarked(order));
            }
        }

        [Fact]
        public void MarksPickupDeliveryAtTheConfiguredStage()
        {
            using (var run = new PluginRun(V2(Rule("CookingCompleted"))))
            {
                var order = Delivery(OrderServiceTypes.DeliveryPickUp, DeliveryStatus.Waiting, OrderItemStatus.CookingCompleted, OrderItemStatus.CookingStarted);
                Assert.False(run.PutMarked(order));
                order.Items[1].Status = OrderItemStatus.CookingCompleted;
                // The added item is deleted and left at the default Added status; it must not hold
                // back the now fully cooked order.
                order.Items.Add(new OrderItem { Deleted = true });
                Assert.True(run.PutMarked(order));
            }
        }

        [Fact]
        public void MarksOrderWhenItsKitchenOrdersReachTheBalancerState()
        {
            using (var run = new PluginRun(V2(Rule("3", true))))
            {
                var order = DineIn(OrderStatus.New);
                var kitchenOrder = new KitchenOrder { BaseOrderId = order.Id, Number = 11, ExternalNumber = "K-11" };
                // The order goes in first, so the host holds it when its kitchen order arrives.
                Assert.False(run.PutMarked(order));
                Assert.False(run.PutKitchenMarked(order, "{\"state\":2,\"deleted\":false,\"clear\":false}", kitchenOrder));
                // The numbers 11 and K-11 come from the kitchen order, and the "1" is the order's
                // Number, which DineIn sets.
                Assert.Contains($"Кухонный заказ {kitchenOrder.Id}:11:K-11 - 1:{order.Id} был изменен.", run.Log.ToString());

                // The same kitchen order is put again. The new data replaces the old under the
                // same key, and state 3 reaches the rule.
                Assert.True(run.PutKitchenMarked(order, "{\"state\":3,\"deleted\":false,\"clear\":false}", kitchenOrder));
            }
        }
    }
}
