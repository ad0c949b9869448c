using System.Globalization;
using System.Resources;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Resources
{
	/// <summary>
	/// Strongly typed access to the strings of Language.resx.
	/// </summary>
	internal class Language
	{
		private static ResourceManager _resourceManager;

		internal static ResourceManager ResourceManager => _resourceManager ?? (_resourceManager = new ResourceManager(typeof(Language).FullName, typeof(Language).Assembly));

		internal static CultureInfo Culture { get; set; }

		internal static string btnOrderCaption => ResourceManager.GetString(nameof(btnOrderCaption), Culture);
	}
}
