/*
 * One PeriodManager.PeriodActionType command for one service of one guest, both named by integer
 * ids; OperationListener runs it through ExecuteTimerAction.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class TimerActionRequest : BaseOperationData
    {
        public TimerActionRequest(PeriodManager.PeriodActionType command, int guestId, int serviceId)
        {
            Command = command;
            GuestId = guestId;
            ServiceId = serviceId;
        }

        public PeriodManager.PeriodActionType Command { get; set; }
        public int GuestId { get; set; }
        public int ServiceId { get; set; }
    }
}
