/*
 * Asks GetOrder for the stored order with this OrderId.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class OrderRequest : BaseOperationData
    {
        public System.Guid OrderId { get; set; }
    }
}
