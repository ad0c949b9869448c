using System;
using System.Threading;
using System.Windows;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI
{
	internal static class WindowStarter
	{
		/// <summary>
		/// Shows a window of the given type on its own STA thread and returns when it closes.
		/// </summary>
		internal static void StartWindow(Type windowType)
		{
			var thread = new Thread(() => ((Window)Activator.CreateInstance(windowType)).ShowDialog());
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}
	}
}
