/*
 * An add-guest response with no members beyond those inherited from BaseOperationData.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    internal class AddGuestResponse: BaseOperationData
    {
        public AddGuestResponse()
        {
            
        }
    }
}
