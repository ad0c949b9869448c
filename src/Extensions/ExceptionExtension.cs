/*
 * Moves the faults of background tasks onto the main synchronization context, so they surface
 * there instead of being lost with the task.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Extensions
{
	internal static class ExceptionExtension
	{
		private static void RethrowExceptionToMainThread(AggregateException aggregateException)
		{
			if (aggregateException == null)
			{
				return;
			}

			// GetBaseException unwraps the aggregate, and ExceptionDispatchInfo rethrows the
			// exception in the posted callback with its original stack trace kept.
			var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(aggregateException.GetBaseException());
			ServiceTimeManagerPlugin.MainSynchronizationContext.Post((ex) => ((ExceptionDispatchInfo)ex).Throw(), exceptionDispatchInfo);
		}

		internal static void RethrowExceptionToMainThread(this System.Threading.Tasks.Task task)
		{
			task.ContinueWith(failedTask => RethrowExceptionToMainThread(failedTask.Exception),
				System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
		}
	}
}
