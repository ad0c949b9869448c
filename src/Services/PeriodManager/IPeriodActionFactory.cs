/*
 * Declares the three kinds of period action and a factory contract that turns a timer action
 * request into a PeriodAction object.
 */
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager.Actions;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager;

internal enum PeriodActionType
{
    Start,
    Pause,
    Stop
}

internal interface IPeriodActionFactory
{
    PeriodAction CreateAction(TimerActionRequest actionRequest);
}
