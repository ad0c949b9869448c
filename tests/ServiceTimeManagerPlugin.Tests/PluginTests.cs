using System;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.ServiceTimeManagerPlugin;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.Stub;
using Xunit;

namespace ServiceTimeManagerPlugin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void PluginAddsButtonAndOperationsOnMainTerminalAndRemovesThemOnDispose() => Isolated.Run(StartAndStopOnMainTerminal);

        private static void StartAndStopOnMainTerminal()
        {
            var host = new FrontHost(Isolated.NewDataFolder()).Install();
            var plugin = new Resto.Front.Api.ServiceTimeManagerPlugin.ServiceTimeManagerPlugin();

            // Exactly one button, the order button, is added on the main terminal.
            Assert.Equal(new[] { Language.btnOrderCaption }, host.Buttons.Select(b => b.Caption));
            // One external operation is expected for each non-public static field of
            // ExternalOperation, named with the "ServiceTimeManager/" prefix.
            var names = typeof(ExternalOperation).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Select(f => "ServiceTimeManager/" + f.GetValue(null));
            Assert.Equal(names.OrderBy(n => n), host.ExternalOperationNames.OrderBy(n => n));
            host.ChangeCulture(new CultureInfo("de-DE"), new CultureInfo("fr-FR"));
            // A culture change from the host sets the UI culture to the second culture given.
            Assert.Equal("fr-FR", CultureInfo.CurrentUICulture.Name);

            plugin.Dispose();
            Assert.Empty(host.Buttons);
            Assert.Empty(host.ExternalOperationNames);
            host.ChangeCulture(new CultureInfo("en-US"), new CultureInfo("en-US"));
            // After dispose the plugin no longer follows culture changes, so the UI culture stays
            // fr-FR.
            Assert.Equal("fr-FR", CultureInfo.CurrentUICulture.Name);
        }

        [Fact]
        public void PaymentIsRefusedWhenNoTerminalAnswersForTheStoredState() => Isolated.Run(PayOnTerminalWithoutMain);

        private static void PayOnTerminalWithoutMain()
        {
            // The host is given a terminal item with a new id, so this terminal is not the main
            // one and registers no operations.
            var host = new FrontHost(Isolated.NewDataFolder(), new TerminalItem(Guid.NewGuid())).Install();
            using (new Resto.Front.Api.ServiceTimeManagerPlugin.ServiceTimeManagerPlugin())
            {
                Assert.Empty(host.ExternalOperationNames);
                var viewManager = new ViewManager();

                // The order state cannot be read, so payment is refused with GetOrderStateFailed
                // and the IsAllStopped failure is logged.
                Assert.False(host.NavigateToPaymentScreen(host.CreateOrder(), viewManager));
                Assert.Equal(new[] { "Operation failed: " + string.Format(Errors.NavigateToPaymentScreenFailed, Errors.GetOrderStateFailed) }, viewManager.Popups);
                Assert.Contains(host.LogLines, l => l.StartsWith("ERROR") && l.Contains(ExternalOperation.IsAllStopped));
            }
        }

        [Fact]
        public void AvailableServicesAreTheProductsOfTheConfiguredGroup() => Isolated.Run(ListAvailableServices);

        private static void ListAvailableServices()
        {
            var host = new FrontHost(Isolated.NewDataFolder()).Install();
            host.AddProduct(host.AddProductGroup("Bar"), "Beer", 5m);
            using (new Resto.Front.Api.ServiceTimeManagerPlugin.ServiceTimeManagerPlugin())
            {
                var guestService = DIContainer.Instance.GetHostedService<GuestService>();
                // Beer sits in the Bar group, so it is not offered.
                Assert.Empty(guestService.GetAvailableServices());

                // A product added to the services group after the plugin started is offered at
                // once, with its id, name and price.
                var billiards = host.AddProduct(host.AddProductGroup("TimeServices"), "Billiards", 300m);
                var service = Assert.Single(guestService.GetAvailableServices());
                Assert.Equal((billiards.Id, "Billiards", 300m), (service.FrontProductId, service.Name, service.Price));
            }
        }
    }
}
