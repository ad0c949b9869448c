/*
 * Lets terminals reach this terminal's time service manager: StartAsync registers eight handlers
 * through Register, so the host calls Run with the raw request bytes. Run turns the bytes into the
 * request type, calls the handler and returns the JSON of a CommonResponse holding the handler's
 * result. The disposables of all registrations sit in _registrations, so StopAsync and Dispose end
 * them together. OperationRequestor sends to the same ExternalOperation names, so each name must
 * keep one request and response type on both sides.
 */
using System;
using System.Reactive.Disposables;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.TimeService;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationListener
{
	/// <summary>
	/// Runs on the group's main terminal: registers one external operation per ExternalOperation
	/// name, runs each request on ITimeServiceManager and answers a CommonResponse. A failure is
	/// logged and answered with IsSuccess == false.
	/// </summary>
	internal class OperationListener : IHostedService, IDisposable
	{
		/// <summary>
		/// Entities refer back to their parents, so loops are skipped.
		/// </summary>
		private static readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		private readonly ITimeServiceManager _timeServiceManager;
		/// <summary>
		/// Holds each registration's disposable; StopAsync and Dispose act on all of them through
		/// it.
		/// </summary>
		private readonly CompositeDisposable _registrations = new CompositeDisposable();

		public OperationListener(ITimeServiceManager timeServiceManager)
		{
			_timeServiceManager = timeServiceManager;
		}

		public Task StartAsync(CancellationToken cancellationToken)
		{
			Register<GuestDataRequest, GuestResponse>(ExternalOperation.AddGuest, request =>
			{
				_timeServiceManager.AddGuest(request);
				return new GuestResponse();
			});
			Register<GuestDataRequest, GuestResponse>(ExternalOperation.UpdateGuest, request =>
			{
				_timeServiceManager.UpdateGuest(request);
				return new GuestResponse();
			});
			Register<DeleteGuestRequest, GuestResponse>(ExternalOperation.DeleteGuest, request =>
			{
				_timeServiceManager.DeleteGuest(request);
				return new GuestResponse();
			});
			// Order may be null; when present, its graph is serialized with loops skipped, so back
			// references to objects already being written are left out.
			Register<OrderRequest, OrderResponse>(ExternalOperation.GetOrder, request =>
				new OrderResponse { Order = _timeServiceManager.GetOrder(request.OrderId) });
			Register<AddServiceRequest, AddServiceResponse>(ExternalOperation.AddService, request =>
			{
				_timeServiceManager.AddServiceToGuest(request);
				return new AddServiceResponse();
			});
			// If ExecuteTimerAction returns null or a service without its Guest, reading
			// service.Guest throws; Run catches it and answers IsSuccess false.
			Register<TimerActionRequest, TimerActionResponse>(ExternalOperation.TimerAction, request =>
			{
				var service = _timeServiceManager.ExecuteTimerAction(request);
				return new TimerActionResponse
				{
					Periods = service.Periods,
					FrontGuestId = service.Guest.FrontGuestId,
					FrontProductId = service.FrontServiceId
				};
			});
			Register<OrderStateRequest, OrderStateResponse>(ExternalOperation.IsAllStopped, request =>
				new OrderStateResponse { IsAllServicesStopped = _timeServiceManager.IsAllStopped(request.OrderFrontId) });
			Register<DeleteServiceRequest, DeleteServiceResponse>(ExternalOperation.DeleteService, request =>
			{
				_timeServiceManager.DeleteServiceFromGuest(request);
				return new DeleteServiceResponse();
			});

			return Task.CompletedTask;
		}

		public Task StopAsync(CancellationToken cancellationToken)
		{
			// Clear disposes every registration but keeps the collection usable, so a later
			// StartAsync can register again; after Dispose, Rx disposes any added item at once.
			_registrations.Clear();
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			_registrations.Dispose();
		}

		private void Register<TRequest, TResponse>(string operationName, Func<TRequest, TResponse> operation) where TRequest : class
		{
			_registrations.Add(PluginContext.Operations.RegisterExternalOperation(SettingsService.ServiceName, operationName,
				data => Run(operationName, data, operation)));
		}

		/// <summary>
		/// IsSuccess starts false and turns true only after the handler returns, so a failed
		/// deserialization and a throwing handler give the same answer, e.g.
		/// {"IsSuccess":false,"Response":null} for DeleteGuest.
		/// </summary>
		private static byte[] Run<TRequest, TResponse>(string operationName, byte[] data, Func<TRequest, TResponse> operation) where TRequest : class
		{
			var response = new CommonResponse<TResponse>();
			try
			{
				response.Response = operation(data.FromBytes<TRequest>());
				response.IsSuccess = true;
			}
			catch (Exception e)
			{
				PluginContext.Log.DebugError($"External operation {operationName} failed", e);
			}

			// Encoded with Encoding.Default, as OperationRequestor encodes its requests; both
			// terminals must share that code page for non-ASCII names to survive.
			return Encoding.Default.GetBytes(JsonConvert.SerializeObject(response, _jsonSerializerSettings));
		}
	}
}
