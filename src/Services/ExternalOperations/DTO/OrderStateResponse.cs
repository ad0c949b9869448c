/*
 * Carries the IsAllStopped result for the order in OrderStateRequest.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class OrderStateResponse : BaseOperationData
    {
        public bool IsAllServicesStopped { get; set; }
    }
}
