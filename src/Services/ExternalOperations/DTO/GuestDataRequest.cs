/*
 * Guest data shared by the AddGuest and UpdateGuest operations; OperationListener hands the same
 * request type to both manager methods, so any field added here reaches both.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class GuestDataRequest : BaseOperationData
    {
        /// <param name="updatedGuestId">The new front guest id, when the guest was added to the POS again.</param>
        public GuestDataRequest(System.Guid orderId, System.Guid guestId, string name, string additionalData, System.Guid? updatedGuestId = null)
        {
            OrderId = orderId;
            GuestId = guestId;
            Name = name;
            AdditionalData = additionalData;
            // Null unless the caller passes an id, so requests built without it carry no
            // replacement front guest id.
            UpdatedGuestId = updatedGuestId;
        }

        public System.Guid OrderId { get; set; }
        public System.Guid GuestId { get; set; }
        public string Name { get; set; }
        public string AdditionalData { get; set; }
        public System.Guid? UpdatedGuestId { get; set; }
    }
}
