// Does the host's part: starts the stand-in host on a configs folder, constructs the plug-in, puts
// in the steps of a scenario file one by one and prints which orders carry the auto-closing mark.
// Usage: dotnet run --project example -- <configs folder> <scenario file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Plugin.AutoClosing.App;
using Plugin.AutoClosing.App.Extensions.Order;
using Resto.Front.Api;

var host = new StandInHost(args[0]);
var steps = JsonConvert.DeserializeObject<List<Step>>(File.ReadAllText(args[1]));
using (new AutoClosingPlugin())
{
    foreach (var step in steps)
    {
        var order = step.Order ?? step.DeliveryOrder;
        if (order != null)
        {
            host.Put(order);
        }
        if (step.KitchenOrder != null)
        {
            host.Put(step.KitchenOrder);
        }
    }

    Console.WriteLine();
    foreach (var order in steps.Select(x => x.Order ?? x.DeliveryOrder).Where(x => x != null).GroupBy(x => x.Id).Select(x => x.Last()))
    {
        var marked = host.GetExternalData(order.Id, OrderExtensions.AutoClosingKey) != null;
        Console.WriteLine($"Order {order.Number}: {(marked ? "marked for auto-closing" : "not marked")}");
    }
}

/// <summary>One step of a scenario: an order, a delivery order or a kitchen order.</summary>
class Step
{
    public Order Order { get; set; }
    public DeliveryOrder DeliveryOrder { get; set; }
    public KitchenOrder KitchenOrder { get; set; }
}
