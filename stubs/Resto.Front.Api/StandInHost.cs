// Stand-in for the iikoFront host: keeps orders, kitchen orders and their external data in memory,
// publishes a change for each order or kitchen order put in, writes the log to the console (or to
// a given writer) and answers the configs folder it was given. Creating it sets PluginContext.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    public class StandInHost : IOperationService, INotificationService, IPluginIntegrationService, ILog
    {
        private readonly string configsDirectory;
        private readonly TextWriter log;
        private readonly Dictionary<Guid, IOrder> orders = new Dictionary<Guid, IOrder>();
        private readonly Dictionary<Guid, IKitchenOrder> kitchenOrders = new Dictionary<Guid, IKitchenOrder>();
        private readonly Dictionary<(Guid, string), string> externalData = new Dictionary<(Guid, string), string>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<EntityChangedEventArgs<IKitchenOrder>> kitchenOrderChanged = new Subject<EntityChangedEventArgs<IKitchenOrder>>();

        public StandInHost(string configsDirectory, TextWriter log = null)
        {
            this.configsDirectory = configsDirectory;
            this.log = log ?? Console.Out;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Log = this;
            PluginContext.Integration = this;
        }

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;
        public IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged => kitchenOrderChanged;

        public void Put(IOrder order)
        {
            orders[order.Id] = order;
            orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
        }

        public void Put(KitchenOrder kitchenOrder)
        {
            kitchenOrders[kitchenOrder.Id] = kitchenOrder;
            foreach (var data in kitchenOrder.ExternalData)
            {
                externalData[(kitchenOrder.Id, data.Key)] = data.Value;
            }
            kitchenOrderChanged.OnNext(new EntityChangedEventArgs<IKitchenOrder>(kitchenOrder));
        }

        /// <summary>The external data stored under the key on an order or kitchen order, or null.</summary>
        public string GetExternalData(Guid id, string key) => externalData.TryGetValue((id, key), out var value) ? value : null;

        public IOrder TryGetOrderById(Guid id) => orders.TryGetValue(id, out var order) ? order : null;

        public IReadOnlyList<IKitchenOrder> GetKitchenOrders(bool includeExternalData) => kitchenOrders.Values.ToList();

        public string TryGetKitchenOrderExternalDataByKey(IKitchenOrder order, string key) => GetExternalData(order.Id, key);

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials)
        {
            externalData[(order.Id, key)] = value;
        }

        public ICredentials GetDefaultCredentials() => new Credentials();

        public string GetConfigsDirectoryPath() => configsDirectory;

        public void Info(string message) => log.WriteLine(message);

        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));

        public void Error(string message) => log.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) => Error(message + Environment.NewLine + exception);

        private class Credentials : ICredentials
        {
        }
    }
}
