/*
 * Data for adding a product as a time service to a stored guest; OperationListener passes it to
 * AddServiceToGuest.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class AddServiceRequest : BaseOperationData
    {
        public System.Guid FrontGuestId { get; set; }
        public System.Guid FrontServiceId { get; set; }
        public System.Guid TerminalId { get; set; }
        public string Name { get; set; }
        public decimal? Cost { get; set; }
        public System.Guid OrderItemId { get; set; }
    }
}
