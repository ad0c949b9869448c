/*
 * Client side of OperationListener: each public method only pairs an ExternalOperation name with
 * its response type and hands the request to Request. Request serializes it, calls the main
 * terminal of the host's terminal group and reads back a CommonResponse. Callers must test
 * IsSuccess before reading Response, which is null on any failure.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationRequestor
{
	/// <summary>
	/// Sends every request as JSON to the external operation of the same name on the group's main
	/// terminal, whose OperationListener runs it. A failed call is logged and answered with
	/// IsSuccess == false.
	/// </summary>
	internal class OperationRequestor : IOperationRequestor
	{
		public CommonResponse<GuestResponse> AddGuest(GuestDataRequest request) => Request<GuestResponse>(ExternalOperation.AddGuest, request);

		public CommonResponse<AddServiceResponse> AddService(AddServiceRequest request) => Request<AddServiceResponse>(ExternalOperation.AddService, request);

		public CommonResponse<GuestResponse> DeleteGuest(DeleteGuestRequest request) => Request<GuestResponse>(ExternalOperation.DeleteGuest, request);

		public CommonResponse<DeleteServiceResponse> DeleteService(DeleteServiceRequest request) => Request<DeleteServiceResponse>(ExternalOperation.DeleteService, request);

		public CommonResponse<OrderResponse> GetOrder(OrderRequest request) => Request<OrderResponse>(ExternalOperation.GetOrder, request);

		public CommonResponse<OrderStateResponse> IsAllStopped(OrderStateRequest request) => Request<OrderStateResponse>(ExternalOperation.IsAllStopped, request);

		public CommonResponse<TimerActionResponse> TimerAction(TimerActionRequest request) => Request<TimerActionResponse>(ExternalOperation.TimerAction, request);

		public CommonResponse<GuestResponse> UpdateGuest(GuestDataRequest request) => Request<GuestResponse>(ExternalOperation.UpdateGuest, request);

		private static CommonResponse<TResponse> Request<TResponse>(string operationName, BaseOperationData request)
		{
			try
			{
				var operations = PluginContext.Operations;
				// Default Json settings are enough here because the request types hold only ids,
				// text, numbers and an enum, with no back references.
				var data = Encoding.Default.GetBytes(JsonConvert.SerializeObject(request));
				var answer = operations.CallExternalOperation(SettingsService.ModuleId, SettingsService.ServiceName, operationName, data,
					operations.GetHostTerminalsGroup().MainTerminal);
				var response = answer.FromBytes<CommonResponse<TResponse>>();
				if (!response.IsSuccess)
				{
					// The handler's exception was already logged by the listener on the main
					// terminal; only the request is logged here, and the failed answer is still
					// returned.
					PluginContext.Log.DebugError($"External operation {operationName} failed on the main terminal", request);
				}

				return response;
			}
			catch (Exception e)
			{
				PluginContext.Log.DebugError($"External operation {operationName} failed", e);
				// Covers failures to serialize, to call or to read the answer; Response is left at
				// its default, null for these response classes.
				return new CommonResponse<TResponse> { IsSuccess = false };
			}
		}
	}
}
