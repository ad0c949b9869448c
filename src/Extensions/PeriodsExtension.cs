/*
 * Adds up the durations of periods. A period with no End is counted up to the current UTC time, so
 * one begun at 10:00 and still open at 10:30 adds 30 minutes.
 */
using System;
using System.Collections.Generic;
using Entities = Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Extensions
{
	internal static class PeriodsExtension
	{
		internal static TimeSpan Sum(this IEnumerable<Entities.Period> times)
		{
			var timeSpan = TimeSpan.Zero;

			foreach (var time in times)
			{
				timeSpan += (time.End ?? DateTime.UtcNow) - time.Begin;
			}
			return timeSpan;
		}
	}
}
