using System;
using Resto.Front.Api.ServiceTimeManagerPlugin.Resources;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.Actions
{
    internal class Stop : PeriodAction
    {
        public Stop(TimerActionRequest actionRequest) : base(actionRequest)
        {
        }

        public override DAL.Entities.Service Execute()
        {
            base.Execute();
            // Closes only the last period, and only when it is still open, so a pause keeps its
            // recorded end time.
            LastPeriod.End = LastPeriod.End ?? DateTime.UtcNow;
            Service.IsStopped = true;
            DbContext.SaveChanges();
            return Service;
        }

        protected override void CanExecute()
        {
            base.CanExecute();
            // Stopping needs a started period, otherwise there is no LastPeriod to close.
            if (LastPeriod == null)
            {
                throw new ArgumentException(Errors.PeriodNotStarted);
            }
        }
    }
}
