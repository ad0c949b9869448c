/*
 * Empty answer to DeleteService; only the wrapping CommonResponse.IsSuccess counts.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class DeleteServiceResponse : BaseOperationData
    {
    }
}
