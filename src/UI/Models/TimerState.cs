/*
 * Fixed numeric values for each state a displayed service timer can show.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;

public enum TimerState
{
    Running = 0,
    Paused = 1,
    Stopped = 2,
}
