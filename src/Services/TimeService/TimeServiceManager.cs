/*
 * Stores orders, guests and timed services in the plugin database, keyed by the front system's
 * order and guest ids. Each method opens its own short-lived context and saves before returning,
 * so no entity state is shared between calls. Guests are added under an order that is created on
 * first use, and services attach to an existing guest. Timer commands are delegated to actions
 * built by the factory and disposed after they run. A lookup that finds nothing throws
 * ArgumentException, except in GetOrder, which returns null, and IsAllStopped, which returns true.
 */
using System;
using System.Linq;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.TimeService
{
    internal class TimeServiceManager : ITimeServiceManager
    {
        private readonly IPeriodActionFactory _periodActionFactory;

        public TimeServiceManager(IPeriodActionFactory periodActionFactory)
        {
            _periodActionFactory = periodActionFactory;
        }

        /// <summary>
        /// Finds the order by its front id or creates it, dated now in UTC. The new order and the
        /// guest are then saved in one SaveChanges.
        /// </summary>
        public void AddGuest(GuestDataRequest guestData)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                DAL.Entities.Order order = dataContext.Orders.FirstOrDefault(o => o.FrontOrderId == guestData.OrderId);
                if (order == null)
                {
                    order = new DAL.Entities.Order { Date = DateTime.UtcNow, FrontOrderId = guestData.OrderId };
                    dataContext.Orders.Add(order);
                }

                Guest guest = new Guest
                {
                    FrontGuestId = guestData.GuestId,
                    AdditionalData = guestData.AdditionalData,
                    Name = guestData.Name,
                    Order = order
                };

                dataContext.Guests.Add(guest);

                dataContext.SaveChanges();
            }
        }
         
        public void UpdateGuest(GuestDataRequest guestData)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                // The guest is matched by both guest id and order id, so the same front guest id
                // under another order is not touched.
                Guest guest = dataContext.Guests.Include(nameof(Guest.Order)).FirstOrDefault(g => g.FrontGuestId == guestData.GuestId && g.Order.FrontOrderId == guestData.OrderId);
                if (guest == null)
                {
                    throw new ArgumentException(Errors.GuestNotFound, nameof(guestData.GuestId));
                }

                // Name and AdditionalData are always overwritten, even with null. FrontGuestId
                // changes only when UpdatedGuestId has a value.
                guest.Name = guestData.Name;
                guest.AdditionalData = guestData.AdditionalData;
                if (guestData.UpdatedGuestId != null)
                {
                    guest.FrontGuestId = guestData.UpdatedGuestId.Value;
                }

                dataContext.SaveChanges();
            }
        }

        public void DeleteGuest(DeleteGuestRequest guestData)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                // Services and their periods are loaded with the guest, so the context tracks them
                // when the guest is removed.
                Guest guest = dataContext.Guests.Include(nameof(Guest.Order)).Include(nameof(Guest.Services) + "." + nameof(Service.Periods))
                    .FirstOrDefault(g => g.FrontGuestId == guestData.GuestId && g.Order.FrontOrderId == guestData.OrderId);
                if (guest == null)
                {
                    throw new ArgumentException(Errors.GuestNotFound, nameof(guestData.GuestId));
                }

                dataContext.Guests.Remove(guest);

                dataContext.SaveChanges();
            }
        }

        /// <summary>
        /// The context is disposed before the entity is returned, so guests, services and periods
        /// are included up front. Anything not included here is not loaded on the result. Returns
        /// null when no order has that front id.
        /// </summary>
        public DAL.Entities.Order GetOrder(Guid orderId)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                return dataContext.Orders.Include($"{nameof(DAL.Entities.Order.Guests)}.{nameof(Guest.Services)}.{nameof(Service.Periods)}").FirstOrDefault(o => o.FrontOrderId == orderId);
            }
        }

        public void AddServiceToGuest(AddServiceRequest request)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                // Matches only by FrontGuestId, not by order, and takes the first guest found.
                Guest guest = dataContext.Guests.FirstOrDefault(g => g.FrontGuestId == request.FrontGuestId);
                if (guest == null)
                {
                    throw new ArgumentException(Errors.GuestNotFound, nameof(request.FrontGuestId));
                }

                Service service = new Service
                {
                    FrontServiceId = request.FrontServiceId,
                    Name = request.Name,
                    TeminalId = request.TerminalId,
                    Cost = request.Cost,
                    Guest = guest,
                    OrderItemId = request.OrderItemId
                };

                dataContext.Services.Add(service);

                dataContext.SaveChanges();
            }
        }
        
        public void DeleteServiceFromGuest(DeleteServiceRequest request)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                // Looks up by the database Id of the service, not by its front id.
                Service service = dataContext.Services.FirstOrDefault(s => s.Id == request.ServiceId);
                if (service == null)
                {
                    throw new ArgumentException(Errors.GuestNotFound, nameof(request.ServiceId));
                }

                dataContext.Services.Remove(service);
                dataContext.SaveChanges();
            }
        }
        
        /// <summary>
        /// An unknown order counts as all stopped. Because All is true on an empty set, an order
        /// with no guests, or whose guests have no services, also returns true.
        /// </summary>
        public bool IsAllStopped(Guid frontOrderId)
        {
            using (PluginDbContext dataContext = new PluginDbContext())
            {
                DAL.Entities.Order order = dataContext.Orders.Include($"{nameof(DAL.Entities.Order.Guests)}.{nameof(Guest.Services)}").FirstOrDefault(o => o.FrontOrderId == frontOrderId);
                if (order == null)
                {
                    return true;
                }

                return order.Guests.All(g => g.Services.All(s => s.IsStopped));
            }
        }
        
        /// <summary>
        /// The action is disposed, and its context with it, once Execute returns. The returned
        /// Service was loaded with Guest and Periods included.
        /// </summary>
        public Service ExecuteTimerAction(TimerActionRequest request)
        {
            using (var periodAction = _periodActionFactory.CreateAction(request))
            {
                return periodAction.Execute();
            }
        }
    }
}
