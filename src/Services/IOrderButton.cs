/*
 * Gives implementers' current operation service and order to code working on orders.
 */
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services
{
    internal interface IOrderButton
    {
        IOperationService CurrentOperationService { get; }
        IOrder CurrentOrder { get; }
    }
}
