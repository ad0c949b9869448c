/*
 * Pauses a running service timer by closing its latest period with the current UTC time. Base
 * Execute runs CanExecute first, so every check throws before any write.
 */
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using System;
using System.Linq;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.Actions
{
    internal class Pause : PeriodAction
    {
        private readonly int _maxPeriodCount;
        public Pause(TimerActionRequest actionRequest, int maxPeriodCount) : base(actionRequest)
        {
            _maxPeriodCount = maxPeriodCount;
        }

        public override Service Execute()
        {
            base.Execute();

            // Closing the latest period is what marks the service as paused. A later Start
            // presumably opens a new period.
            LastPeriod.End = DateTime.UtcNow;
            DbContext.SaveChanges();

            return Service;
        }

        protected override void CanExecute()
        {
            base.CanExecute();

            // Uses > rather than >=, so with a maximum of 3 a service with 3 periods passes and
            // one with 4 throws.
            if (Service.Periods.Count() > _maxPeriodCount)
            {
                throw new ArgumentException(Errors.MaxPeriodsCount);
            }

            if (LastPeriod == null)
            {
                throw new ArgumentException(Errors.ServiceNotStarted);
            }

            // A set End means the latest period is already closed, so the service is already
            // paused.
            if (LastPeriod.End != null)
            {
                throw new ArgumentException(Errors.ServiceAlreadyPaused);
            }
        }
    }
}
