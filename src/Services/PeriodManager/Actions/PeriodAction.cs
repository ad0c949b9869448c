/*
 * Base for timer commands on a single guest's service. It lazily creates one database context and
 * loads the service, with its guest and periods, on first access. Both are then cached, so every
 * step of one action works on the same tracked entities. That is what lets a subclass change
 * LastPeriod and persist it with DbContext.SaveChanges. Execute runs CanExecute and returns the
 * service. Subclasses override both and call the base first. Dispose releases the context.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.Actions
{
    internal abstract class PeriodAction : IDisposable
    {
        private readonly int _guestId;
        private readonly int _serviceId;
        private PluginDbContext _dbContext;
        /// <summary>
        /// Cached result of the Service property, filled on first access.
        /// </summary>
        protected Service _service;

        protected PeriodAction(TimerActionRequest actionRequest)
        {
            _guestId = actionRequest.GuestId;
            _serviceId = actionRequest.ServiceId;
        }

        /// <summary>
        /// Latest period by Begin, or null when the service has no periods.
        /// </summary>
        protected Period LastPeriod => Service.Periods.OrderBy(p => p.Begin).LastOrDefault();
        
        protected PluginDbContext DbContext => _dbContext ?? (_dbContext = new PluginDbContext());
        
        /// <summary>
        /// Matches both the service id and the guest id, so a service id that belongs to a
        /// different guest yields null.
        /// </summary>
        protected Service Service => _service ?? (_service = DbContext.Services.Include(nameof(Service.Guest)).Include(nameof(Service.Periods))
                                                      .FirstOrDefault(s => s.Id == _serviceId && s.Guest.Id == _guestId));
        public virtual Service Execute()
        {
            CanExecute();
            return Service;
        }
        
        /// <summary>
        /// Rejects a missing service and a stopped service; subclasses add command-specific checks
        /// after calling this.
        /// </summary>
        protected virtual void CanExecute()
        {
            if (Service == null)
            {
                throw new ArgumentException(Errors.ServiceItemNotFound, nameof(Service.OrderItemId));
            }
            
            if (Service.IsStopped)
            {
                throw new ArgumentException(Errors.ServiceAlreadyStopped, nameof(Service.IsStopped));
            }
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }
    }
}
