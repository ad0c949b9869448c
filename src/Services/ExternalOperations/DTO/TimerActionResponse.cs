/*
 * The service's periods after the timer action, with the front ids of its guest and product.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class TimerActionResponse : BaseOperationData
    {
        public System.Collections.Generic.List<DAL.Entities.Period> Periods { get; set; }
        public System.Guid FrontGuestId { get; set; }
        public System.Guid FrontProductId { get; set; }
    }
}
