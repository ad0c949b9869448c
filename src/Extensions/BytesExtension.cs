/*
 * Decodes bytes with Encoding.Default and deserializes the resulting JSON text through
 * TryDeserialize.
 */
using System.Text;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Extensions
{
	internal static class BytesExtension
	{
		internal static TResult FromBytes<TResult>(this byte[] bytes) where TResult : class
		{
			return Encoding.Default.GetString(bytes).TryDeserialize<TResult>();
		}
	}
}
