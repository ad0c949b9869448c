namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class OrderResponse : BaseOperationData
    {
        /// <summary>
        /// The stored order with its guests, services and periods; null when nothing is stored.
        /// </summary>
        public DAL.Entities.Order Order { get; set; }
    }
}
