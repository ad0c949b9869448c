using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ServiceTimeManagerPlugin;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.Stub;
using Xunit;

namespace ServiceTimeManagerPlugin.Tests
{
    /// <summary>
    /// The stand-in host with this terminal as the group's main terminal, and the plugin created
    /// on it as the host creates it, shared by the tests of the "Plugin" collection.
    /// </summary>
    public sealed class PluginFixture : IDisposable
    {
        private readonly IDisposable _plugin;

        public PluginFixture()
        {
            Host = new FrontHost(Isolated.NewDataFolder()).Install();
            Billiards = Host.AddProduct(Host.AddProductGroup("TimeServices"), "Billiards", 300m);
            _plugin = new Resto.Front.Api.ServiceTimeManagerPlugin.ServiceTimeManagerPlugin();
        }

        public FrontHost Host { get; }
        public IProduct Billiards { get; }

        internal T Get<T>() => DIContainer.Instance.ServiceHost.Services.GetRequiredService<T>();

        /// <summary>
        /// GuestService as the guest list window uses it while the order button keeps the order open.
        /// </summary>
        internal GuestService OpenOrder(IOrder order) =>
            ActivatorUtilities.CreateInstance<GuestService>(DIContainer.Instance.ServiceHost.Services, new OpenOrderButton(Host, order.Id));

        /// <summary>
        /// Moves the begin of the service's last period back, as if it had run that long.
        /// </summary>
        internal static void Backdate(int serviceId, TimeSpan used)
        {
            using (var context = new PluginDbContext())
            {
                var period = context.Periods.Where(p => p.Service.Id == serviceId).OrderByDescending(p => p.Begin).First();
                period.Begin = DateTime.UtcNow - used;
                context.SaveChanges();
            }
        }

        public void Dispose() => _plugin.Dispose();

        private sealed class OpenOrderButton : IOrderButton
        {
            private readonly FrontHost _host;
            private readonly Guid _orderId;

            public OpenOrderButton(FrontHost host, Guid orderId) => (_host, _orderId) = (host, orderId);

            public IOperationService CurrentOperationService => _host;
            public IOrder CurrentOrder => _host.GetOrderById(_orderId);
        }
    }

    [CollectionDefinition("Plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture>
    {
    }
}
