/*
 * Holds what is needed to add a guest to an order: the order's identifier and number, the guest's
 * identifier, a name and extra data.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class AddGuestRequest: BaseOperationData
    {
        /// <summary>
        /// Copies each argument into its property unchanged, with no checks, so a null name or
        /// additional data is stored as null.
        /// </summary>
        public AddGuestRequest(
            System.Guid orderId, 
            System.Guid guestId, 
            int orderNumber, 
            string name,
            string additionalData)
        {
            this.OrderId = orderId;
            this.GuestId = guestId;
            this.OrderNumber = orderNumber;
            this.Name = name;
            this.AdditionalData = additionalData;
        }

        public System.Guid OrderId { get; set; }
        public System.Guid GuestId { get; set; }
        public int OrderNumber { get; set; }
        public string Name { get; set; }
        public string AdditionalData { get; set; }

    }
}
