/*
 * Manages the plugin's subscriptions as one CompositeDisposable. Subscribe adds the DI container
 * and a culture-change handler, and Unsubscribe disposes all of them together. On each culture
 * change, the new cultures are applied to the current thread and also set as the defaults for new
 * threads.
 */
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;
using System;
using System.Globalization;
using System.Reactive.Disposables;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Extensions
{
	internal static class SubscriptionExtension
	{
		private static readonly IOperationService operationService = PluginContext.Operations;
		private static readonly INotificationService notificationService = PluginContext.Notifications;

		internal static void Subscribe(this CompositeDisposable subscriptions)
		{
			subscriptions.
				Add(DIContainer.Instance);
			subscriptions.Add(notificationService.CurrentCultureChanged.Subscribe((cultures) =>
			{
				ReinitializeCultureSubscribe(cultures.Item1, cultures.Item2);
			}));
		}

		private static void ReinitializeCultureSubscribe(CultureInfo culture = null, CultureInfo uiCulture = null)
		{
			// When both cultures are null, the host terminal settings supply them instead.
			if (culture == null && uiCulture == null)
			{
				var settings = operationService.GetHostTerminalSettings();
				culture = settings.Culture;
				uiCulture = settings.UICulture;
			}

			CultureInfo.CurrentCulture = culture;
			CultureInfo.CurrentUICulture = uiCulture;

			CultureInfo.DefaultThreadCurrentCulture = culture;
			CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
		}

		internal static void Unsubscribe(this CompositeDisposable subscriptions)
		{
			subscriptions.Dispose();
		}
	}
}
