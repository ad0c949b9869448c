/*
 * Sets out the operations on timed services within an order. Callers can run a timer action and
 * get the affected service back, maintain guests and the services attached to each guest, load an
 * order by id, and ask whether every timer of a front order has stopped.
 */
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using System;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.TimeService;

internal interface ITimeServiceManager
{
    Service ExecuteTimerAction(TimerActionRequest request);
    void AddGuest(GuestDataRequest guestData);
    void UpdateGuest(GuestDataRequest guestData);
    void DeleteGuest(DeleteGuestRequest guestData);
    void DeleteServiceFromGuest(DeleteServiceRequest request);
    void AddServiceToGuest(AddServiceRequest request);
    Order GetOrder(Guid orderId);
    public bool IsAllStopped(Guid frontOrderId);
}
