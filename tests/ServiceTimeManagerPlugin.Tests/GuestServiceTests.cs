using System;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationRequestor;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;
using Resto.Front.Api.Stub;
using Xunit;
using static Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.PeriodActionType;

namespace ServiceTimeManagerPlugin.Tests
{
    /// <summary>
    /// The jobs of the windows, through the GuestService calls they make: each request goes
    /// through the host's external operation to the listener, TimeServiceManager and the database.
    /// </summary>
    [Collection("Plugin")]
    public class GuestServiceTests
    {
        /// <summary>
        /// Shared across the "Plugin" collection; gives DI lookups, the open-order GuestService and
        /// the Billiards product that is the only service on offer.
        /// </summary>
        private readonly PluginFixture _fixture;
        private readonly FrontHost _host;

        public GuestServiceTests(PluginFixture fixture)
        {
            _fixture = fixture;
            _host = fixture.Host;
        }

        /// <summary>
        /// Checks that after a change to the open order, the button's CurrentOrder is the very
        /// instance the host now returns for that order, and that a change to another order does
        /// not replace it.
        /// </summary>
        [Fact]
        public void OrderChangesKeepTheOpenOrderCurrent()
        {
            // The cast only works because the registered IOrderButton is an OrderButton; with any
            // other type it would throw.
            var button = (OrderButton)_fixture.Get<IOrderButton>();
            var order = _host.CreateOrder();
            // What OnClick sets while the window is open (WPF does not run here).
            typeof(OrderButton).GetProperty(nameof(OrderButton.CurrentOrder)).SetValue(button, order);

            // Ann goes to the open order and Bob to a second order, so the last change the button
            // sees belongs to a different order.
            _host.AddOrderGuest("Ann", order, null);
            _host.AddOrderGuest("Bob", _host.CreateOrder(), null);
            // Same checks reference identity, so a stale copy of the same order would fail.
            Assert.Same(_host.GetOrderById(order.Id), button.CurrentOrder);
            // Clears the shared button so this order does not stay current for later tests in the
            // collection.
            typeof(OrderButton).GetProperty(nameof(OrderButton.CurrentOrder)).SetValue(button, null);
        }

        [Fact]
        public void OpeningTheListAddsMissingStoredGuestsBackAndBillsTheirStoppedServices()
        {
            var (service, order) = Open();
            using (service)
            {
                var ann = AddGuest(service, order, "Ann");
                AddGuest(service, order, "Bob");
                var (guestId, serviceId) = AddService(service, ann);
                service.TimerAction(Start, guestId, serviceId);
                service.TimerAction(Stop, guestId, serviceId);
                // Removes Ann on the POS side only, so her stored guest and stopped service
                // remain.
                _host.DeleteOrderGuest(order, _host.GetOrderById(order.Id).Guests.Single(g => g.Id == ann), null);

                // Reopening the list adds the missing stored guest back to the POS order, under
                // her name and additional data joined by ", ".
                service.UpdateCurrentOrder();
                var newAnn = _host.GetOrderById(order.Id).Guests.Single(g => g.Name == "Ann, table 4");
                // Exactly one item belongs to the re-added guest: the Billiards product with
                // amount 1, since the service ran only for a moment between Start and Stop.
                var billed = Assert.IsAssignableFrom<IOrderProductItem>(Assert.Single(_host.GetOrderById(order.Id).Items, i => i.Guest.Id == newAnn.Id));
                Assert.Equal((_fixture.Billiards.Id, 1m), (billed.Product.Id, billed.Amount));

                var guests = service.GetCurrentOrderData().Order.Guests;
                // Stored names stay bare, without the additional data the POS name carries.
                Assert.Equal(new[] { "Ann", "Bob" }, guests.Select(g => g.Name).OrderBy(n => n));
                // The stored guest is now linked to the new POS guest id, not the deleted one.
                var storedAnn = guests.Single(g => g.FrontGuestId == newAnn.Id);
                // Built the way the window builds a row, so the shown name and state are checked
                // as the user would see them.
                var shown = new GuestServiceUIData(Assert.Single(storedAnn.Services), storedAnn);
                Assert.Equal(("Billiards", TimerState.Stopped), (shown.ServiceName, shown.State));
            }
        }

        [Fact]
        public void AddGuestAddsThePosGuestAndTheStoredGuestToOneStoredOrder()
        {
            var (service, order) = Open();
            using (service)
            {
                // Both calls answer true; each adds one POS guest and one stored guest.
                Assert.True(service.AddGuest("Ann", "table 4"));
                Assert.True(service.AddGuest("Bob", "bar"));

                // POS guest names take the form "name, additional data", in the order they were
                // added.
                Assert.Equal(new[] { "Ann, table 4", "Bob, bar" }, _host.GetOrderById(order.Id).Guests.Select(g => g.Name));
                var stored = service.GetCurrentOrderData().Order;
                // The stored guests match the POS guests one to one and in the same order, linked
                // by FrontGuestId.
                Assert.Equal(_host.GetOrderById(order.Id).Guests.Select(g => (g.Id, g.Name)),
                    stored.Guests.Select(g => (g.FrontGuestId, g.Name + ", " + g.AdditionalData)));
            }
        }

        [Fact]
        public void EditRenamesThePosGuestOnlyWhenTheStoreAcceptedIt()
        {
            var (service, order) = Open();
            using (service)
            {
                var ann = AddGuest(service, order, "Ann");
                // UpdateGuest takes the POS guest id and renames both sides when the store accepts
                // it.
                Assert.True(service.UpdateGuest(ann, "Anna", "terrace"));
                Assert.Equal("Anna, terrace", _host.GetOrderById(order.Id).Guests.Single().Name);
                Assert.Equal(("Anna", "terrace"), service.GetCurrentOrderData().Order.Guests.Select(g => (g.Name, g.AdditionalData)).Single());

                // This guest exists only on the host, so no stored guest has this id.
                var posGuest = _host.AddOrderGuest("Walk-in", order, null);
                // The store has no matching guest, so the call answers false and the POS name must
                // stay as it was.
                Assert.False(service.UpdateGuest(posGuest.Id, "Carl", ""));
                Assert.Equal("Walk-in", _host.GetOrderById(order.Id).Guests.Single(g => g.Id == posGuest.Id).Name);
            }
        }

        [Fact]
        public void RemoveDeletesTheGuestsItemsTheStoredGuestAndThePosGuest()
        {
            var (service, order) = Open();
            using (service)
            {
                var ann = AddGuest(service, order, "Ann");
                var bob = AddGuest(service, order, "Bob");
                // Ann is listed twice, so she gets two services and Bob one; each is started and
                // stopped so that each bills an item.
                foreach (var guest in new[] { ann, ann, bob })
                {
                    var (guestId, serviceId) = AddService(service, guest);
                    service.TimerAction(Start, guestId, serviceId);
                    service.TimerAction(Stop, guestId, serviceId);
                }

                // GuestItems finds Ann's two billed items before she is removed.
                Assert.Equal(2, service.GuestItems(ann).Count());
                // After the delete, only Bob remains on every side: POS guests, order items and
                // stored guests.
                Assert.True(service.DeleteGuest(ann));
                var current = _host.GetOrderById(order.Id);
                Assert.Equal(new[] { bob }, current.Guests.Select(g => g.Id));
                Assert.Equal(new[] { bob }, current.Items.Select(i => i.Guest.Id));
                Assert.Equal(new[] { bob }, service.GetCurrentOrderData().Order.Guests.Select(g => g.FrontGuestId));
            }
        }

        [Fact]
        public void AddServiceStoresTheProductForThatGuest()
        {
            var (service, order) = Open();
            using (service)
            {
                var ann = AddGuest(service, order, "Ann");
                AddGuest(service, order, "Bob");
                // Only the fixture's Billiards product belongs to the services group, so exactly
                // one service is offered.
                var product = Assert.Single(service.GetAvailableServices());
                Assert.True(service.AddService(ann, product.FrontProductId));

                var guest = service.GetCurrentOrderData().Order.Guests.Single(g => g.Services.Any());
                var stored = guest.Services.Single();
                // The stored service takes the product's name and price (300) and the host
                // terminal's id.
                Assert.Equal((ann, "Billiards", 300m, _host.Terminal.Id), (guest.FrontGuestId, stored.Name, stored.Cost, stored.TeminalId));
            }
        }

        [Fact]
        public void DeleteRemovesAServiceNeverStarted()
        {
            var (service, order) = Open();
            using (service)
            {
                var (guestId, serviceId) = AddService(service, AddGuest(service, order, "Ann"));
                // A service that was never started can be removed outright.
                Assert.True(service.DeleteService(guestId, serviceId));
                Assert.Empty(service.GetCurrentOrderData().Order.Guests.Single().Services);
                // A second delete of the same service finds nothing and answers false.
                Assert.False(service.DeleteService(guestId, serviceId));
            }
        }

        [Fact]
        public void StartPauseAndStartAgainAreStoredAndARefusalAnswersFalse()
        {
            var (service, order) = Open();
            using (service)
            {
                var (guestId, serviceId) = AddService(service, AddGuest(service, order, "Ann"));
                // Each accepted action answers true; the pause at the next step is a second pause
                // and is refused, so it answers false.
                Assert.True(service.TimerAction(Start, guestId, serviceId));
                Assert.True(service.TimerAction(Pause, guestId, serviceId));
                Assert.False(service.TimerAction(Pause, guestId, serviceId));
                Assert.True(service.TimerAction(Start, guestId, serviceId));

                // Two periods ordered by Begin: the paused one has an End, while the one started
                // again is still open.
                var periods = service.GetCurrentOrderData().Order.Guests.Single().Services.Single().Periods.OrderBy(p => p.Begin).ToList();
                Assert.Equal(2, periods.Count);
                Assert.Equal((true, false), (periods[0].End.HasValue, periods[1].End.HasValue));
                // Nothing is billed while a service is only started or paused; items appear on
                // Stop.
                Assert.Empty(_host.GetOrderById(order.Id).Items);
            }
        }

        [Theory]
        [InlineData(68, 3)]
        [InlineData(64, 2)]
        [InlineData(1, 1)]
        public void StopBillsWholeDurationsPlusOneWhenTheRestIsLongerThanTheGap(int minutesUsed, int quantity)
        {
            // Cases: 68 minutes used bills 3, 64 bills 2 and 1 bills 1, all at the Billiards
            // product.
            var (service, order) = Open();
            using (service)
            {
                var ann = AddGuest(service, order, "Ann");
                var (guestId, serviceId) = AddService(service, ann);
                // Stop before any Start is refused, so it answers false and bills nothing.
                Assert.False(service.TimerAction(Stop, guestId, serviceId));
                service.TimerAction(Start, guestId, serviceId);
                // Moves the open period's Begin back by minutesUsed, so Stop sees that much
                // elapsed time.
                PluginFixture.Backdate(serviceId, TimeSpan.FromMinutes(minutesUsed));

                Assert.True(service.TimerAction(Stop, guestId, serviceId));
                var item = Assert.IsAssignableFrom<IOrderProductItem>(Assert.Single(_host.GetOrderById(order.Id).Items));
                // The one item belongs to Ann, is the Billiards product, and its amount is the
                // expected quantity.
                Assert.Equal((ann, _fixture.Billiards.Id, (decimal)quantity), (item.Guest.Id, item.Product.Id, item.Amount));
            }
        }

        [Fact]
        public void StopAllStopsAndBillsEveryServiceAndTellsWhetherAllStopped()
        {
            var (service, order) = Open();
            using (service)
            {
                var first = AddService(service, AddGuest(service, order, "Ann"));
                var second = AddService(service, AddGuest(service, order, "Bob"));
                service.TimerAction(Start, first.GuestId, first.ServiceId);
                service.TimerAction(Start, second.GuestId, second.ServiceId);
                // Snapshot of the rows the window would show, taken while both services run and
                // reused for both calls.
                var shown = service.GetCurrentOrderData().Order.Guests.SelectMany(g => g.Services.Select(s => new GuestServiceUIData(s, g))).ToList();

                // Both services stop, answering true, and each bills one item, so the order has
                // two.
                Assert.True(service.StopAllServices(shown));
                Assert.Equal(2, _host.GetOrderById(order.Id).Items.Count);
                // Called again with the same rows, every stop is refused as already stopped, and
                // the call answers false.
                Assert.False(service.StopAllServices(shown));
            }
        }

        [Fact]
        public void PaymentIsRefusedWhileAServiceRunsOrAStoredGuestIsMissingAndAllowedOtherwise()
        {
            var (service, order) = Open();
            using (service)
            {
                var ann = AddGuest(service, order, "Ann");
                var (guestId, serviceId) = AddService(service, ann);
                service.TimerAction(Start, guestId, serviceId);
                // While a service runs, payment is refused with the TimersNotStopped message.
                AssertPayment(order, Errors.TimersNotStopped);

                service.TimerAction(Stop, guestId, serviceId);
                // Once the service is stopped, payment goes ahead and no popup appears.
                AssertPayment(order, null);

                // Removing Ann on the POS side while her stored guest remains makes the two guest
                // lists differ.
                _host.DeleteOrderGuest(order, _host.GetOrderById(order.Id).Guests.Single(g => g.Id == ann), null);
                AssertPayment(order, Errors.GuestListsNotMatch);
            }
        }

        [Fact]
        public void RequestsRunOnTheMainTerminalAndAFailureIsLoggedAndAnsweredUnsuccessful()
        {
            // Calls the requestor directly with a random order id, without any host order or
            // window.
            var requestor = _fixture.Get<IOperationRequestor>();
            var orderId = Guid.NewGuid();
            // Adding a guest to an unknown order id succeeds, and GetOrder then returns a stored
            // order holding that guest.
            Assert.True(requestor.AddGuest(new GuestDataRequest(orderId, Guid.NewGuid(), "Ann", "")).IsSuccess);
            var response = requestor.GetOrder(new OrderRequest { OrderId = orderId });
            Assert.True(response.IsSuccess);
            Assert.Equal("Ann", response.Response.Order.Guests.Single().Name);

            // Marks the log length so that only lines written by the failing call below are
            // counted.
            var logged = _host.LogLines.Count;
            // Deleting a guest that was never stored fails; two ERROR lines naming the DeleteGuest
            // operation are expected.
            Assert.False(requestor.DeleteGuest(new DeleteGuestRequest(orderId, Guid.NewGuid())).IsSuccess);
            Assert.Equal(2, _host.LogLines.Skip(logged).Count(l => l.StartsWith("ERROR") && l.Contains(ExternalOperation.DeleteGuest)));
        }

        /// <summary>
        /// Payment is expected to go ahead exactly when refusal is null; otherwise the single popup
        /// is the refusal wrapped in NavigateToPaymentScreenFailed.
        /// </summary>
        private void AssertPayment(IOrder order, string refusal)
        {
            // A new ViewManager for each check, so popups from an earlier check are not counted.
            var viewManager = new ViewManager();
            Assert.Equal(refusal == null, _host.NavigateToPaymentScreen(order, viewManager));
            Assert.Equal(refusal == null ? new string[0] : new[] { "Operation failed: " + string.Format(Errors.NavigateToPaymentScreenFailed, refusal) }, viewManager.Popups);
        }

        /// <summary>
        /// Creates a host order and a GuestService bound to it through the fixture's open-order
        /// button; the caller disposes the service.
        /// </summary>
        private (GuestService Service, IOrder Order) Open()
        {
            var order = _host.CreateOrder();
            return (_fixture.OpenOrder(order), order);
        }

        /// <summary>
        /// Always uses "table 4" as the additional data, and takes the host's last guest to be the
        /// one just added.
        /// </summary>
        private Guid AddGuest(GuestService service, IOrder order, string name)
        {
            service.AddGuest(name, "table 4");
            return _host.GetOrderById(order.Id).Guests.Last().Id;
        }

        /// <summary>
        /// Uses the single offered product and returns the stored guest id and the highest service
        /// id, taking the newest service to be the one with the highest id.
        /// </summary>
        private static (int GuestId, int ServiceId) AddService(GuestService service, Guid frontGuestId)
        {
            var product = service.GetAvailableServices().Single();
            service.AddService(frontGuestId, product.FrontProductId);
            var guest = service.GetCurrentOrderData().Order.Guests.Single(g => g.FrontGuestId == frontGuestId);
            return (guest.Id, guest.Services.Max(s => s.Id));
        }
    }
}
