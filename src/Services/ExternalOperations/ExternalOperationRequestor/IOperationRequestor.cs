/*
 * Declares one method for each external operation name. Each method takes a request DTO and
 * returns a CommonResponse that wraps a typed result. AddGuest and UpdateGuest share
 * GuestDataRequest, and all three guest operations return GuestResponse.
 */
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationRequestor
{
	internal interface IOperationRequestor
	{
		CommonResponse<GuestResponse> AddGuest(GuestDataRequest request);

		CommonResponse<AddServiceResponse> AddService(AddServiceRequest request);

		CommonResponse<GuestResponse> DeleteGuest(DeleteGuestRequest request);

		CommonResponse<DeleteServiceResponse> DeleteService(DeleteServiceRequest request);

		CommonResponse<OrderResponse> GetOrder(OrderRequest request);

		CommonResponse<OrderStateResponse> IsAllStopped(OrderStateRequest request);

		CommonResponse<TimerActionResponse> TimerAction(TimerActionRequest request);

		CommonResponse<GuestResponse> UpdateGuest(GuestDataRequest request);
	}
}
