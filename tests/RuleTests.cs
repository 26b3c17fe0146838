/*
 * Tests the rules that marking rests on, each through a PluginRun as JobTests does. The cases
 * cover balancer data on kitchen orders, which kind of change drives each kind of rule, pickup
 * stages, the V1 flags, the paid, active and unclosed gates together with their logging, the
 * matching of sources by trimmed origin name, and the default config. Balancer data is written as
 * single-quoted JSON, which Newtonsoft reads.
 */
using System.IO;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Xunit;
using static Plugin.AutoClosing.App.Tests.PluginRun;

namespace Plugin.AutoClosing.App.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// By row, none of these is marked: no balancer data, a state that is not a number, a
        /// missing 'deleted' field, deleted true, or a closure state "Bill" that is not an integer.
        /// State 1 with clear true is marked only when CloseOnClear is set. For text that is not
        /// JSON, the test expects Put to return normally and no mark.
        /// </summary>
        [Theory]
        [InlineData(null, false, "3", false)]
        [InlineData("{'state':'high','deleted':false}", false, "3", false)]
        [InlineData("{'state':3}", false, "3", false)]
        [InlineData("{'state':3,'deleted':true}", false, "3", false)]
        [InlineData("{'state':1,'deleted':false,'clear':true}", true, "3", true)]
        [InlineData("{'state':1,'deleted':false,'clear':true}", false, "3", false)]
        [InlineData("{'state':3,'deleted':false}", false, "Bill", false)]
        [InlineData("not json", false, "3", false)]
        public void BalancerDataDecidesEachKitchenOrder(string balancerData, bool closeOnClear, string closureState, bool marked)
        {
            using (var run = new PluginRun(V2(Rule(closureState, true), closeOnClear)))
            {
                // The order is put at Bill before its kitchen order, so the order is already known
                // to the host.
                var order = DineIn(OrderStatus.Bill);
                run.Host.Put(order);
                Assert.Equal(marked, run.PutKitchenMarked(order, balancerData));
            }
        }

        [Fact]
        public void EveryKitchenOrderOfTheOrderMustReachTheBalancerState()
        {
            using (var run = new PluginRun(V2(Rule("3", true))))
            {
                var order = DineIn(OrderStatus.Bill);
                var lateKitchenOrder = new KitchenOrder { BaseOrderId = order.Id };
                run.Host.Put(order);
                // The late kitchen order sits at state 1, so the second kitchen order's state 3
                // alone must not mark the order.
                run.PutKitchenMarked(order, "{'state':1,'deleted':false}", lateKitchenOrder);
                Assert.False(run.PutKitchenMarked(order, "{'state':3,'deleted':false}"));
                // Once the late kitchen order also reaches 3, every kitchen order of the order is
                // at the balancer state.
                Assert.True(run.PutKitchenMarked(order, "{'state':3,'deleted':false}", lateKitchenOrder));
            }
        }

        [Fact]
        public void BalancerRulesFollowKitchenOrderChangesAndStatusRulesFollowOrderChanges()
        {
            using (var run = new PluginRun(V2(Rule("3", true))))
            {
                var order = DineIn(OrderStatus.Bill);
                var kitchenOrder = new KitchenOrder { BaseOrderId = order.Id };
                // The kitchen order is put before the order is in the host, and with state 3.
                run.PutKitchenMarked(order, "{'state':3,'deleted':false}", kitchenOrder);
                // Under a balancer rule an order change does not mark the order, even though its
                // kitchen order is already at state 3.
                Assert.False(run.PutMarked(order));
                // Null data adds nothing, but the kitchen order still holds state 3 from before.
                // This change now finds the order in the host and marks it.
                Assert.True(run.PutKitchenMarked(order, null, kitchenOrder));
            }
            using (var run = new PluginRun(V2(Rule("Bill"))))
            {
                var order = DineIn(OrderStatus.New);
                run.Host.Put(order);
                order.Status = OrderStatus.Bill;
                // Under a status rule a kitchen-order change does not mark the order, even at
                // Bill.
                Assert.False(run.PutKitchenMarked(order, null));
                Assert.True(run.PutMarked(order));
            }
        }

        // "0" is no stage's name: a number is not taken for a stage.
        [Theory]
        [InlineData("New", DeliveryStatus.New, true, OrderItemStatus.Added)]
        [InlineData("New", DeliveryStatus.Waiting, false, OrderItemStatus.Added)]
        [InlineData("CookingStarted", DeliveryStatus.Waiting, true, OrderItemStatus.CookingCompleted)]
        [InlineData("CookingStarted", DeliveryStatus.Waiting, false)]
        [InlineData("0", DeliveryStatus.New, false, OrderItemStatus.CookingCompleted)]
        public void PickupIsMarkedAtTheExactStage(string stage, DeliveryStatus deliveryStatus, bool marked, params OrderItemStatus[] items)
        {
            // Rows by stage: "New" marks only while the delivery status is New. "CookingStarted"
            // also passes when the item is completed, since full cooking compares by enum order.
            // With no items, "CookingStarted" does not pass, because IsFullCooking needs at least
            // one live item.
            using (var run = new PluginRun(V2(Rule(stage))))
            {
                Assert.Equal(marked, run.PutMarked(Delivery(OrderServiceTypes.DeliveryPickUp, deliveryStatus, items)));
            }
        }

        [Theory]
        [InlineData(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.OnWay, OrderItemStatus.Added, "'IsClosingDeliveredStatus':true", false)]
        [InlineData(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.OnWay, OrderItemStatus.Added, "'IsClosingOnWayStatus':true", true)]
        [InlineData(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.Delivered, OrderItemStatus.Added, "'IsClosingDeliveredStatus':true", true)]
        [InlineData(OrderServiceTypes.DeliveryPickUp, DeliveryStatus.Waiting, OrderItemStatus.CookingStarted, "'IsClosingCookingStatus':true", true)]
        [InlineData(OrderServiceTypes.DeliveryPickUp, DeliveryStatus.Waiting, OrderItemStatus.CookingCompleted, "'IsClosingCookedStatus':true", false)]
        public void V1FlagsDecideDeliveries(OrderServiceTypes serviceType, DeliveryStatus deliveryStatus, OrderItemStatus itemStatus, string flag, bool marked)
        {
            // V1 splices the same flag into both rules after "'IsActive':true,", so each flag must
            // be one JSON member. A courier order at OnWay is marked only by the OnWay flag. The
            // last row expects a pickup order whose cooking is completed not to be marked by the
            // cooked flag.
            using (var run = new PluginRun(V1(flag, flag)))
            {
                Assert.Equal(marked, run.PutMarked(Delivery(serviceType, deliveryStatus, itemStatus)));
                // A dine-in order at Bill is expected never to be marked under V1.
                Assert.False(run.PutMarked(DineIn(OrderStatus.Bill)));
            }
        }

        [Fact]
        public void OnlyPaidActiveUnclosedOrdersAreMarkedAndOnlyActiveUnclosedOnesLogged()
        {
            using (var run = new PluginRun(V2(Rule("New"))))
            {
                // 99 of 100 is unpaid, so the order is not marked, but it is still logged as
                // active and unclosed.
                Assert.False(run.PutMarked(DineIn(OrderStatus.Bill, 99)));
                Assert.Contains("Статус заказа: Bill", run.Log.ToString());

                Assert.False(run.PutMarked(DineIn(OrderStatus.Deleted)));
                Assert.False(run.PutMarked(DineIn(OrderStatus.Closed)));
                Assert.False(run.PutMarked(Delivery(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.Cancelled)));
                Assert.False(run.PutMarked(Delivery(OrderServiceTypes.DeliveryByCourier, DeliveryStatus.Closed)));
                Assert.DoesNotContain("Статус заказа: Deleted", run.Log.ToString());
                Assert.DoesNotContain("Статус заказа: Closed", run.Log.ToString());
                // The prefix "C" catches both Cancelled and Closed delivery lines at once.
                Assert.DoesNotContain("Статус доставки: C", run.Log.ToString());
            }
        }

        [Fact]
        public void OrderSourceIsFoundByTrimmedOriginName()
        {
            // The only source is named "Web", so an order with no origin finds no source with a
            // blank name and gets no rule.
            using (var run = new PluginRun(V2(Rule("Bill"), name: "Web")))
            {
                var order = DineIn(OrderStatus.Bill);
                Assert.False(run.PutMarked(order));
                order.OriginName = " Web ";
                Assert.True(run.PutMarked(order));
            }
        }

        [Fact]
        public void DefaultConfigIsCopiedWhenTheConfigsFolderHasNone()
        {
            // A null config writes nothing and does not even create the folder. LoadConfig creates
            // it and copies the config.json shipped beside the plug-in, and Dispose can then
            // delete the folder.
            using (var run = new PluginRun(null))
            {
                Assert.True(File.Exists(Path.Combine(run.ConfigsDirectory, "config.json")));
                // The shipped default config is expected to mark a paid dine-in order at Bill.
                Assert.True(run.PutMarked(DineIn(OrderStatus.Bill)));
            }
        }
    }
}
