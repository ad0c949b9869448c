/*
 * Turns a timer request into the action object for its command. Start and Pause receive the
 * configured maximum period count, Stop receives none, and any other command throws
 * NotSupportedException. The caller owns the returned action and must dispose it to release its
 * database context.
 */
using System;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.Actions;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager
{
    internal class PeriodActionFactory : IPeriodActionFactory
    {
        private readonly SettingsService _settingsService;

        public PeriodActionFactory(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }
        
        /// <summary>
        /// Reads MaxPeriodsCount at creation time, so each action uses the setting as it is when
        /// the request arrives.
        /// </summary>
        public PeriodAction CreateAction(TimerActionRequest actionRequest)
        {
            switch (actionRequest.Command)
            {
                case PeriodActionType.Start:
                    return new Start(actionRequest, _settingsService.MaxPeriodsCount);
                case PeriodActionType.Pause:
                    return new Pause(actionRequest, _settingsService.MaxPeriodsCount);
                case PeriodActionType.Stop:
                    return new Stop(actionRequest);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
