/*
 * Names the service by the integer ids of guest and service.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class DeleteServiceRequest : BaseOperationData
    {
        public int GuestId { get; set; }
        public int ServiceId { get; set; }
    }
}
