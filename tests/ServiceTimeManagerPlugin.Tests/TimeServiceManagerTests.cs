/*
 * Tests the time service manager directly, without the host's external operations: database
 * creation and migration, the rules for Start, Pause and Stop on a service's periods, and
 * IsAllStopped. Act sends a TimerActionRequest and returns the stored service; Refused expects an
 * ArgumentException whose message begins with the given error text. Each test stores its guests
 * under a new order id, so data in the shared database does not mix.
 */
using System;
using System.IO;
using System.Linq;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.TimeService;
using Resto.Front.Api.Stub;
using Xunit;
using Entities = Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;

namespace ServiceTimeManagerPlugin.Tests
{
    /// <summary>
    /// Shares the collection's fixture, and so its host, plugin and database, with
    /// GuestServiceTests.
    /// </summary>
    [Collection("Plugin")]
    public class TimeServiceManagerTests
    {
        private readonly PluginFixture _fixture;
        private readonly ITimeServiceManager _manager;

        public TimeServiceManagerTests(PluginFixture fixture)
        {
            _fixture = fixture;
            _manager = fixture.Get<ITimeServiceManager>();
        }

        [Fact]
        public void FirstContextCreatesAndMigratesTheDatabaseAndTheNextOneOpensIt() => Isolated.Run(CreateDatabase);

        /// <summary>
        /// Runs in its own domain with its own data folder, so the first context meets no database.
        /// </summary>
        private static void CreateDatabase()
        {
            var folder = Isolated.NewDataFolder();
            new FrontHost(folder).Install();
            const string name = "Resto.Front.Api.ServiceTimeManagerPlugin";
            // The period carries its whole chain (Service, Guest, Order), so one Add stores all
            // four rows.
            var period = new Entities.Period { Begin = DateTime.UtcNow, End = DateTime.UtcNow, Service = new Entities.Service
            {
                FrontServiceId = Guid.NewGuid(), Name = "Billiards", Cost = 12.5m, TeminalId = Guid.NewGuid(), OrderItemId = Guid.NewGuid(), IsStopped = true,
                Guest = new Entities.Guest { Name = "Ann", AdditionalData = "table 4", FrontGuestId = Guid.NewGuid(), Order = new Entities.Order { FrontOrderId = Guid.NewGuid(), Date = DateTime.UtcNow } }
            } };
            using (var context = new PluginDbContext())
            {
                // The first context creates the database file at folder/name/name.sdf.
                Assert.True(File.Exists(Path.Combine(folder, name, name + ".sdf")));
                // All five migrations are applied and recorded, in id order.
                Assert.Equal(new[] { "202506241200000_InitialCreate", "202506241456228_Add_front_data_to_entities", "202507031323535_change_age_to_additional_data",
                    "202507040842185_Add_OrderItemId_to_Service", "202507041122427_Add_IsStopped_to_Service" },
                    context.Database.SqlQuery<string>("SELECT MigrationId FROM __MigrationHistory ORDER BY MigrationId").ToArray());
                context.Periods.Add(period);
                context.SaveChanges();
            }

            using (var context = new PluginDbContext())
            {
                // A second context reads the whole chain back, and every stored value must match
                // what was written.
                var stored = context.Periods.Include("Service.Guest.Order").Single();
                Assert.Equal((period.Begin, period.End), (stored.Begin, stored.End));
                var (service, guest) = (period.Service, period.Service.Guest);
                Assert.Equal((service.FrontServiceId, service.Name, service.Cost, service.TeminalId, service.OrderItemId, service.IsStopped),
                    (stored.Service.FrontServiceId, stored.Service.Name, stored.Service.Cost, stored.Service.TeminalId, stored.Service.OrderItemId, stored.Service.IsStopped));
                Assert.Equal((guest.Name, guest.AdditionalData, guest.FrontGuestId, guest.Order.FrontOrderId, guest.Order.Date),
                    (stored.Service.Guest.Name, stored.Service.Guest.AdditionalData, stored.Service.Guest.FrontGuestId, stored.Service.Guest.Order.FrontOrderId, stored.Service.Guest.Order.Date));
            }
        }

        [Fact]
        public void StartPauseAndStartAgainOpenAndCloseUtcPeriodsWithinTheirRules()
        {
            var (guestId, serviceId) = AddGuestWithService(Guid.NewGuid());
            // Pause before any Start is refused with ServiceNotStarted.
            Refused(PeriodActionType.Pause, guestId, serviceId, Errors.ServiceNotStarted);

            var started = Act(PeriodActionType.Start, guestId, serviceId);
            var begin = Assert.Single(started.Periods).Begin;
            // Begin lies within a minute of UtcNow, so periods are kept in UTC.
            Assert.InRange(DateTime.UtcNow - begin, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            Refused(PeriodActionType.Start, guestId, serviceId, Errors.LastPeriodRunning);
            // The next guest id does not own this service, so the action is refused with
            // ServiceItemNotFound.
            Refused(PeriodActionType.Start, guestId + 1, serviceId, Errors.ServiceItemNotFound);

            Assert.NotNull(Assert.Single(Act(PeriodActionType.Pause, guestId, serviceId).Periods).End);
            // A second pause in a row is refused with ServiceAlreadyPaused.
            Refused(PeriodActionType.Pause, guestId, serviceId, Errors.ServiceAlreadyPaused);

            Act(PeriodActionType.Start, guestId, serviceId);
            Act(PeriodActionType.Pause, guestId, serviceId);
            // The third Start opens a third period.
            Assert.Equal(3, Act(PeriodActionType.Start, guestId, serviceId).Periods.Count);
            Act(PeriodActionType.Pause, guestId, serviceId);
            // A fourth Start is refused with MaxPeriodsCount, so a service has at most three
            // periods.
            Refused(PeriodActionType.Start, guestId, serviceId, Errors.MaxPeriodsCount);
        }

        [Fact]
        public void StopClosesTheLastPeriodAndRefusesEveryLaterAction()
        {
            var (guestId, serviceId) = AddGuestWithService(Guid.NewGuid());
            // Stop with no period yet is refused with PeriodNotStarted.
            Refused(PeriodActionType.Stop, guestId, serviceId, Errors.PeriodNotStarted);
            Act(PeriodActionType.Start, guestId, serviceId);

            var stopped = Act(PeriodActionType.Stop, guestId, serviceId);
            Assert.True(stopped.IsStopped);
            Assert.NotNull(Assert.Single(stopped.Periods).End);
            // Once stopped, Start, Pause and Stop are all refused with ServiceAlreadyStopped.
            foreach (var action in new[] { PeriodActionType.Start, PeriodActionType.Pause, PeriodActionType.Stop })
                Refused(action, guestId, serviceId, Errors.ServiceAlreadyStopped);

            var (pausedGuestId, pausedServiceId) = AddGuestWithService(Guid.NewGuid());
            Act(PeriodActionType.Start, pausedGuestId, pausedServiceId);
            var pausedAt = Act(PeriodActionType.Pause, pausedGuestId, pausedServiceId).Periods.Single().End;
            // Stopping a paused service keeps the End the pause set, rather than closing it again.
            Assert.Equal(pausedAt, Act(PeriodActionType.Stop, pausedGuestId, pausedServiceId).Periods.Single().End);
        }

        [Fact]
        public void IsAllStopped_IsTrueOnlyWhenNoStoredServiceOfTheOrderRuns()
        {
            var orderId = Guid.NewGuid();
            // An order id with no stored data counts as all stopped.
            Assert.True(_manager.IsAllStopped(orderId));
            var (guestId, serviceId) = AddGuestWithService(orderId);
            _manager.AddGuest(new GuestDataRequest(orderId, Guid.NewGuid(), "Bob", ""));
            // Ann's service was never started and so is not stopped, and the answer is false; Bob
            // has no services.
            Assert.False(_manager.IsAllStopped(orderId));

            Act(PeriodActionType.Start, guestId, serviceId);
            Act(PeriodActionType.Stop, guestId, serviceId);
            // Once Ann's service is stopped the answer is true, and Bob with no services does not
            // block it.
            Assert.True(_manager.IsAllStopped(orderId));
        }

        /// <summary>
        /// Stores one guest with one Billiards service under the given order and returns their
        /// stored ids.
        /// </summary>
        private (int GuestId, int ServiceId) AddGuestWithService(Guid orderId)
        {
            var frontGuestId = Guid.NewGuid();
            _manager.AddGuest(new GuestDataRequest(orderId, frontGuestId, "Ann", "table 4"));
            _manager.AddServiceToGuest(new AddServiceRequest { FrontGuestId = frontGuestId, FrontServiceId = _fixture.Billiards.Id, Name = "Billiards", Cost = 300m });
            var guest = _manager.GetOrder(orderId).Guests.Single(g => g.FrontGuestId == frontGuestId);
            return (guest.Id, guest.Services.Single().Id);
        }

        /// <summary>
        /// Returns the service as stored after the action, with its periods and stop flag.
        /// </summary>
        private Entities.Service Act(PeriodActionType action, int guestId, int serviceId) =>
            _manager.ExecuteTimerAction(new TimerActionRequest(action, guestId, serviceId));

        /// <summary>
        /// Matches only the start of the message, since ArgumentException may add more text after
        /// the error.
        /// </summary>
        private void Refused(PeriodActionType action, int guestId, int serviceId, string error) =>
            Assert.StartsWith(error, Assert.Throws<ArgumentException>(() => Act(action, guestId, serviceId)).Message);
    }
}
