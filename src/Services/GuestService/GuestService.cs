/*
 * Keeps the guests and timed services of the POS order behind an order button in step with a
 * remote store reached through an operation requestor. Guest changes touch both sides in a set
 * order. Adding a guest writes to the POS first so its id can be sent to the store. Renaming and
 * deleting call the store first and change the POS only on success. Stopping a service timer turns
 * the service's total time into a quantity of its product and adds it to the order. A
 * payment-screen subscription blocks payment while timers run or guest lists differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationRequestor;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService
{
    /// <summary>
    /// Also an IHostedService, but its start and stop do nothing; all wiring happens in the
    /// constructor and is undone in Dispose.
    /// </summary>
    internal class GuestService : IHostedService, IDisposable
    {
        private readonly IOrderButton _orderButton;
        private readonly IOperationRequestor _operationRequestor;
        private readonly SettingsService _settingsService;

        /// <summary>
        /// Read from the order button on every access, so each call acts on whichever order is
        /// current at that moment.
        /// </summary>
        private IOrder CurrentOrder => _orderButton.CurrentOrder;

        private IOperationService CurrentOperationService => _orderButton.CurrentOperationService;

        /// <summary>
        /// Fetched anew on each use rather than cached.
        /// </summary>
        private ICredentials DefaultCredentials => PluginContext.Operations.GetDefaultCredentials();

        /// <summary>
        /// Holds both notification subscriptions so Dispose can end them together.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public GuestService(IOrderButton orderButton, IOperationRequestor operationRequestor, SettingsService settingsService)
        {
            _orderButton = orderButton;
            _operationRequestor = operationRequestor;
            _settingsService = settingsService;

            // Subscribing here makes the handlers live from construction, independent of
            // StartAsync.
            _subscriptions.Add(PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen));
            _subscriptions.Add(PluginContext.Notifications.ChildOrderCreated.Subscribe(OnChildOrderCreated));
        }

        public OrderResponse GetOrderData(Guid orderId)
        {
            var request = new OrderRequest()
            {
                OrderId = orderId
            };

            return _operationRequestor.GetOrder(request).Response;
        }

        public OrderResponse GetCurrentOrderData()
        {
            return GetOrderData(CurrentOrder.Id);
        }

        public bool AddGuest(string name, string additionalData)
        {
            // The POS guest is created before, and regardless of, the store call; its display text
            // comes from GuestDataToFront and its id is sent to the store.
            var guest = _orderButton.CurrentOperationService.AddOrderGuest(GuestDataToFront(name, additionalData), CurrentOrder, DefaultCredentials);
            var request = new GuestDataRequest(CurrentOrder.Id, guest.Id, name, additionalData);
            return _operationRequestor.AddGuest(request).IsSuccess;
        }

        public bool UpdateGuest(Guid frontGuestId, string name, string additionalData, Guid? updatedGuestId = null)
        {
            // The store is updated first and the POS guest renamed only when that succeeds, so a
            // failed update leaves the POS name unchanged.
            var request = new GuestDataRequest(CurrentOrder.Id, frontGuestId, name, additionalData, updatedGuestId);
            var response = _operationRequestor.UpdateGuest(request);
            if (response.IsSuccess)
            {
                _orderButton.CurrentOperationService.RenameOrderGuest(frontGuestId, GuestDataToFront(name, additionalData), CurrentOrder, DefaultCredentials);
            }

            return response.IsSuccess;
        }

        private static string GuestDataToFront(string name, string additionalData)
        {
            // For example, name "Child" and data "age 7" give "Child, age 7".
            return $"{name}, {additionalData}";
        }

        public IEnumerable<IOrderRootItem> GuestItems(Guid frontGuestId)
        {
            // A lazy query: it is evaluated against the current order's items each time it is
            // enumerated.
            return CurrentOrder.Items.Where(i => i.Guest.Id == frontGuestId);
        }

        public bool DeleteGuest(Guid frontGuestId)
        {
            PluginContext.Log.StartMethod();

            var guestItems = GuestItems(frontGuestId);
            PluginContext.Log.DebugInfo($"Deleting items from guest {frontGuestId}", guestItems);

            // The guest's items are removed from the POS before the store is asked, whatever the
            // store answers.
            foreach (var item in guestItems)
            {
                CurrentOperationService.DeleteOrderItem(CurrentOrder, item, DefaultCredentials);
            }

            var request = new DeleteGuestRequest(CurrentOrder.Id, frontGuestId);
            var response = _operationRequestor.DeleteGuest(request);

            // Looked up after the store call; the POS guest is removed only when the store
            // succeeded and the guest is still in the order.
            var frontGuestItem = CurrentOrder.Guests.FirstOrDefault(g => g.Id == frontGuestId);
            if (response.IsSuccess && frontGuestItem != null)
            {
                _orderButton.CurrentOperationService.DeleteOrderGuest(CurrentOrder, frontGuestItem,
                    DefaultCredentials);
            }

            PluginContext.Log.FinishMethod();

            return response.IsSuccess;
        }

        public void UpdateCurrentOrder()
        {
            var guestsToAdd = CompareGuestList(CurrentOrder);
            if (guestsToAdd == null)
            {
                return;
            }

            // Logged only when guests differ; SynchronizeGuests does nothing for an empty
            // sequence.
            if (guestsToAdd.Any())
            {
                PluginContext.Log.DebugInfo("Difference between guest list detected");
            }

            SynchronizeGuests(guestsToAdd);
        }

        private IEnumerable<DAL.Entities.Guest> CompareGuestList(IOrder order)
        {
            var posGuests = order.Guests.Select(g => g.Id);
            // Store guests whose FrontGuestId matches no POS guest; a missing Order or Guests list
            // yields an empty array.
            IEnumerable<DAL.Entities.Guest> guestsToAdd = GetOrderData(order.Id).Order?.Guests
                ?.Where(g => !posGuests.Contains(g.FrontGuestId));

            return guestsToAdd ?? Array.Empty<DAL.Entities.Guest>();
        }

        private void SynchronizeGuests(IEnumerable<DAL.Entities.Guest> guestsToAdd)
        {
            foreach (var guest in guestsToAdd)
            {
                // Each missing guest is re-created on the POS, and the store record then receives
                // the new POS id as updatedGuestId, so later comparisons find it.
                var guestToFront = AddGuestToPos(guest.Name, guest.AdditionalData);
                var updateRequest = new GuestDataRequest(CurrentOrder.Id, guest.FrontGuestId, guest.Name,
                    guest.AdditionalData, guestToFront.Id);
                var updateResult = _operationRequestor.UpdateGuest(updateRequest);
                if (!updateResult.IsSuccess)
                {
                    PluginContext.Log.DebugError("Update guest info failed", guestToFront);
                }
                else
                {
                    // Only stopped services are billed here, with a quantity from their periods;
                    // running ones are billed later when TimerAction stops them.
                    var stoppedServices = guest.Services
                        .Where(s => s.IsStopped);

                    foreach (var service in stoppedServices)
                    {
                        AddServiceToOrder(guestToFront.Id, service.FrontServiceId, RecalculateServiceCount(service.Periods));
                    }
                }
            }
        }

        private IOrderGuestItem AddGuestToPos(string name, string additionalData)
        {
            return _orderButton.CurrentOperationService.AddOrderGuest(GuestDataToFront(name, additionalData), CurrentOrder, DefaultCredentials);
        }

        public IEnumerable<ServiceItemUIData> GetAvailableServices()
        {
            var groups = PluginContext.Operations.GetProductGroups();
            // Service products come from the first product group whose name equals the configured
            // group; no groups or no match gives an empty list.
            var products = groups?.FirstOrDefault(pg => pg.Name == _settingsService.ServiceProductsGroup)
                ?.GetChildProducts();

            return products?.Select(p => new ServiceItemUIData(p.Name, p.Price, p.Id)) ?? Array.Empty<ServiceItemUIData>();
        }


        public bool AddService(Guid frontGuestId, Guid frontProductId)
        {
            // Name and price are taken from the POS product at the moment the service is added,
            // along with the host terminal's id.
            var product = PluginContext.Operations.GetProductById(frontProductId);
            var request = new AddServiceRequest()
            {
                FrontGuestId = frontGuestId,
                FrontServiceId = frontProductId,
                TerminalId = PluginContext.Operations.GetHostTerminal().Id,
                Name = product.Name,
                Cost = product.Price,
            };
            return _operationRequestor.AddService(request).IsSuccess;
        }

        public bool DeleteService(int guestId, int serviceId)
        {
            var request = new DeleteServiceRequest()
            {
                GuestId = guestId,
                ServiceId = serviceId
            };

            return _operationRequestor.DeleteService(request).IsSuccess;
        }

        public bool TimerAction(PeriodActionType action, int guestId, int serviceId)
        {
            var actionRequest = new TimerActionRequest(action, guestId, serviceId);
            var result = _operationRequestor.TimerAction(actionRequest);
            // Only a successful Stop adds the product to the order, for the POS guest and product
            // ids returned by the store.
            if (result.IsSuccess && action == PeriodActionType.Stop)
            {
                AddServiceToOrder(result.Response.FrontGuestId, result.Response.FrontProductId, RecalculateServiceCount(result.Response.Periods));
            }

            return result.IsSuccess;
        }

        public bool StopAllServices(IEnumerable<GuestServiceUIData> services)
        {
            bool result = true;
            // Runs first so guests missing from the POS exist before stops add items for them by
            // POS guest id.
            UpdateCurrentOrder();
            foreach (var service in services)
            {
                // With &= every service is still stopped after a failure; the result is true only
                // if all succeed, and true for an empty list.
                result &= TimerAction(PeriodActionType.Stop, service.GuestId, service.ServiceId);
            }

            return result;
        }

        private decimal RecalculateServiceCount(IEnumerable<DAL.Entities.Period> servicePeriods)
        {
            var totalTimeUsed = servicePeriods.Sum();
            // Whole service durations used. For example, with a duration of 60 min and a gap of 5
            // min, 130 min gives 2 plus a 10 min remainder above the gap, so 3.
            var quantity = (int)(totalTimeUsed.Ticks / _settingsService.ServiceDuration.Ticks);
            if (TimeSpan.FromTicks(totalTimeUsed.Ticks % _settingsService.ServiceDuration.Ticks) >
                _settingsService.ServiceGap)
            {
                quantity += 1;
            }

            // At least one unit is billed: 62 min gives 1 with a 2 min remainder within the gap,
            // and 0 min gives 0, raised to 1.
            return Math.Max(quantity, 1);
        }

        private void AddServiceToOrder(Guid guestId, Guid productId, decimal amount)
        {
            var operationService = _orderButton.CurrentOperationService;
            // The guest is looked up by POS id in the current order; the product by POS id.
            var guest = CurrentOrder.Guests.FirstOrDefault(g => g.Id == guestId);
            var product = PluginContext.Operations.GetProductById(productId);
            operationService.AddOrderProductItem(amount, product, CurrentOrder, guest, null, operationService.GetDefaultCredentials());
        }

        private void OnNavigatingToPaymentScreen((IOrder currentOrder, IPointOfSale _, IOperationService __, IViewManager viewManager, INavigatingToPaymentScreenOperationContext ___) actionArgs)
        {
            try
            {
                // The store is asked whether every timer of the order is stopped; a failed request
                // and a running timer both become OperationCanceledException.
                var stopResult = _operationRequestor.IsAllStopped(new OrderStateRequest()
                {
                    OrderFrontId = actionArgs.currentOrder.Id
                });
                if (!stopResult.IsSuccess)
                {
                    throw new OperationCanceledException(Errors.GetOrderStateFailed);
                }

                if (!stopResult.Response.IsAllServicesStopped)
                {
                    throw new OperationCanceledException(Errors.TimersNotStopped);
                }

                // Any store guest missing from the POS order also blocks payment;
                // UpdateCurrentOrder re-creates such guests.
                if (CompareGuestList(actionArgs.currentOrder).Any())
                {
                    throw new OperationCanceledException(Errors.GuestListsNotMatch);
                }
            }
            catch (Exception ex)
            {
                // Every failure is shown to the user with its message and then rethrown to the
                // notification's caller.
                actionArgs.viewManager.ShowOkPopup("Operation failed", string.Format(Errors.NavigateToPaymentScreenFailed, ex.Message));
                throw;
            }
        }

        private void OnChildOrderCreated((IOrder order, IOrder _, IOperationService __, IViewManager ___) actionArgs)
        {
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Ends both notification subscriptions made in the constructor.
            _subscriptions.Dispose();
        }
    }
}
