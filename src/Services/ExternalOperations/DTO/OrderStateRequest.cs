/*
 * Asks IsAllStopped about the order with this front id.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class OrderStateRequest : BaseOperationData
    {
        public System.Guid OrderFrontId { get; set; }
    }
}
