/*
 * Exposes fixed plugin constants and reads the configurable values from Settings.Default on every
 * access. A changed setting is seen by the next read without any caching here.
 */
using System;
using Resto.Front.Api.ServiceTimeManagerPlugin.Properties;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services
{
    internal class SettingsService
    {
        internal const int ModuleId = 21089701;
        internal const string ServiceName = "ServiceTimeManager";
        /// <summary>
        /// Interval in milliseconds.
        /// </summary>
        internal const int GuestListUpdateTimeMs = 5000;

        internal bool IsSandbox => Settings.Default.IsSandbox;

        internal int MaxPeriodsCount => Settings.Default.MaxPeriodsCount;

        internal TimeSpan ServiceGap => Settings.Default.ServiceGap;

        internal TimeSpan ServiceDuration => Settings.Default.ServiceDuration;

        /// <summary>
        /// Falls back to "TimeServices" only when the stored setting is null.
        /// </summary>
        internal string ServiceProductsGroup => Settings.Default.ServiceProductsGroup ?? "TimeServices";
    }
}
