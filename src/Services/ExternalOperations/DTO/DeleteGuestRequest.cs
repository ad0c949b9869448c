/*
 * Names the guest to delete by two Guids, unlike DeleteServiceRequest, which uses integer ids.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class DeleteGuestRequest : BaseOperationData
    {
        public DeleteGuestRequest(System.Guid orderId, System.Guid guestId)
        {
            OrderId = orderId;
            GuestId = guestId;
        }

        public System.Guid OrderId { get; set; }
        public System.Guid GuestId { get; set; }
    }
}
