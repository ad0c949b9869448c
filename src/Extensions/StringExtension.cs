/*
 * Deserializes JSON into a reference type, and on failure logs the error and then rethrows it with
 * its original stack trace.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Extensions
{
	internal static class StringExtension
	{
		internal static TResponse TryDeserialize<TResponse>(this string jsonString) where TResponse : class
		{
			try
			{
				return JsonConvert.DeserializeObject<TResponse>(jsonString);
			}
			catch (System.Exception e)
			{
				PluginContext.Log.DebugError($"TryDeserialize :: { e.Message }", e);
				throw;
			}
		}
	}
}
