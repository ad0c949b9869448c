/*
 * Starts a new timing period for a service. CanExecute adds two rules to the base checks: the
 * period limit must not be reached, and the last period must be closed. Execute then stores a
 * period beginning at the current UTC time.
 */
using System;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.Actions
{
    internal class Start : PeriodAction
    {
        private readonly int _maxPeriodCount;

        public Start(TimerActionRequest actionRequest, int maxPeriodCount) : base(actionRequest)
        {
            _maxPeriodCount = maxPeriodCount;
        }

        public override Service Execute()
        {
            base.Execute();
            var newPeriod = new Period
            {
                Begin = DateTime.UtcNow,
                Service = Service,
            };
            DbContext.Periods.Add(newPeriod);
            DbContext.SaveChanges();
            return Service;
        }

        protected override void CanExecute()
        {
            base.CanExecute();
            // Counts every period, open or closed; with a limit of 3, a service with 3 periods
            // cannot start a fourth.
            if (Service.Periods.Count >= _maxPeriodCount)
            {
                throw new ArgumentException(Errors.MaxPeriodsCount);
            }
            // No periods, or a closed last period such as after a pause, lets a new period start.
            if (LastPeriod != null)
            {
                if (!LastPeriod.End.HasValue)
                {
                    throw new ArgumentException(Errors.LastPeriodRunning, nameof(Period.End));
                }
            }
        }
    }
}
