/*
 * Names the external operations the plugin handles.
 */
namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations
{
	internal static class ExternalOperation
	{
		/// <summary>
		/// nameof makes each constant equal its own name, for example AddGuest is "AddGuest", and
		/// these names match the IOperationRequestor methods.
		/// </summary>
		internal const string AddGuest = nameof(AddGuest);
		internal const string UpdateGuest = nameof(UpdateGuest);
		internal const string DeleteGuest = nameof(DeleteGuest);
		internal const string GetOrder = nameof(GetOrder);
		internal const string AddService = nameof(AddService);
		internal const string TimerAction = nameof(TimerAction);
		internal const string IsAllStopped = nameof(IsAllStopped);
		internal const string DeleteService = nameof(DeleteService);
	}
}
