using System.Globalization;
using System.Resources;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Resources
{
	/// <summary>
	/// Strongly typed access to the strings of Errors.resx.
	/// </summary>
	internal class Errors
	{
		private static ResourceManager _resourceManager;

		internal static ResourceManager ResourceManager => _resourceManager ?? (_resourceManager = new ResourceManager(typeof(Errors).FullName, typeof(Errors).Assembly));

		internal static CultureInfo Culture { get; set; }

		internal static string GuestNotFound => ResourceManager.GetString(nameof(GuestNotFound), Culture);
		internal static string ServiceItemNotFound => ResourceManager.GetString(nameof(ServiceItemNotFound), Culture);
		internal static string ServiceAlreadyStopped => ResourceManager.GetString(nameof(ServiceAlreadyStopped), Culture);
		internal static string MaxPeriodsCount => ResourceManager.GetString(nameof(MaxPeriodsCount), Culture);
		internal static string LastPeriodRunning => ResourceManager.GetString(nameof(LastPeriodRunning), Culture);
		internal static string ServiceNotStarted => ResourceManager.GetString(nameof(ServiceNotStarted), Culture);
		internal static string ServiceAlreadyPaused => ResourceManager.GetString(nameof(ServiceAlreadyPaused), Culture);
		internal static string PeriodNotStarted => ResourceManager.GetString(nameof(PeriodNotStarted), Culture);
		internal static string GetOrderStateFailed => ResourceManager.GetString(nameof(GetOrderStateFailed), Culture);
		internal static string TimersNotStopped => ResourceManager.GetString(nameof(TimersNotStopped), Culture);
		internal static string GuestListsNotMatch => ResourceManager.GetString(nameof(GuestListsNotMatch), Culture);
		internal static string NavigateToPaymentScreenFailed => ResourceManager.GetString(nameof(NavigateToPaymentScreenFailed), Culture);
	}
}
