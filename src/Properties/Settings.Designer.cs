using System;
using System.Configuration;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Properties
{
	/// <summary>
	/// The plugin's settings; the defaults stand unless the host's configuration overrides them.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		internal static Settings Default { get; } = (Settings)Synchronized(new Settings());

		[ApplicationScopedSetting]
		[DefaultSettingValue("False")]
		public bool IsSandbox => (bool)this[nameof(IsSandbox)];

		[ApplicationScopedSetting]
		[DefaultSettingValue("3")]
		public int MaxPeriodsCount => (int)this[nameof(MaxPeriodsCount)];

		[ApplicationScopedSetting]
		[DefaultSettingValue("00:05:00")]
		public TimeSpan ServiceGap => (TimeSpan)this[nameof(ServiceGap)];

		[ApplicationScopedSetting]
		[DefaultSettingValue("00:30:00")]
		public TimeSpan ServiceDuration => (TimeSpan)this[nameof(ServiceDuration)];

		[ApplicationScopedSetting]
		[DefaultSettingValue("TimeServices")]
		public string ServiceProductsGroup => (string)this[nameof(ServiceProductsGroup)];
	}
}
