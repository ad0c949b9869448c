using System.Reactive.Disposables;
using System.Threading;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;

namespace Resto.Front.Api.ServiceTimeManagerPlugin
{
	/// <summary>
	/// The class the host creates: it subscribes the plugin when created and unsubscribes it when
	/// disposed.
	/// </summary>
	public sealed class ServiceTimeManagerPlugin : IFrontPlugin
	{
		private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

		/// <summary>
		/// The context of the thread that created the plugin; errors of background tasks are
		/// rethrown there.
		/// </summary>
		internal static SynchronizationContext MainSynchronizationContext { get; private set; }

		public ServiceTimeManagerPlugin()
		{
			MainSynchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();
			_subscriptions.Subscribe();
		}

		public void Dispose()
		{
			_subscriptions.Unsubscribe();
		}
	}
}
