namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class AddGuestRequest: BaseOperationData
    {
        /// <summary>
        /// Values are stored exactly as given, with no null, empty or range checks.
        /// </summary>
        public AddGuestRequest(
            System.Guid orderId, 
            System.Guid guestId, 
            int orderNumber, 
            string name,
            string AdditionalData)
        {
            this.OrderId = orderId;
            this.GuestId = guestId;
            this.OrderNumber = orderNumber;
            this.Name = name;
            // The parameter shares the property's name, so "this." is what makes this line set the
            // property; without it the parameter would be assigned to itself.
            this.AdditionalData = AdditionalData;
        }

        public System.Guid OrderId { get; set; }
        public System.Guid GuestId { get; set; }
        public int OrderNumber { get; set; }
        public string Name { get; set; }
        public string AdditionalData { get; set; }

    }
}
