/*
 * Builds and starts a generic host the first time the shared instance is read, and registers the
 * plugin's services into it. Other code then either gets a hosted service from that host or builds
 * an object whose constructor arguments come from it. Hosted services start running during
 * construction, because the constructor starts the host. The listener, the time-service manager
 * and the period-action factory are registered only on the main terminal of the host terminal
 * group, so other terminals cannot resolve them. Disposing the instance disposes the host.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationListener;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationRequestor;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.TimeService;

namespace Resto.Front.Api.ServiceTimeManagerPlugin
{
	internal class DIContainer : IDisposable
    {
        private bool disposedValue;

        private static DIContainer _instance;

        /// <summary>
        /// Created on first access, so the first caller pays for building and starting the host.
        /// </summary>
        internal static DIContainer Instance => _instance ?? (_instance = new DIContainer());

        internal IHost ServiceHost { get; private set; }

        private DIContainer()
        {
            var builder = Host.CreateDefaultBuilder();
            builder.ConfigureServices(RegisterServices);
            ServiceHost = builder.Build();
            ServiceHost.Start();
        }

        private static void RegisterServices(HostBuilderContext context, IServiceCollection services)
        {
            services.AddSingleton<SettingsService>();
            services.AddSingleton<IOrderButton, OrderButton>();

            services.AddSingleton<IOperationRequestor, OperationRequestor>();
            services.AddHostedService<GuestService>();


            if (PluginContext.Operations.GetHostTerminal().Id == PluginContext.Operations.GetHostTerminalsGroup().MainTerminal.Id)
            {
                services.AddHostedService<OperationListener>();
                services.AddSingleton<ITimeServiceManager, TimeServiceManager>();
                services.AddSingleton<IPeriodActionFactory, PeriodActionFactory>();
            }
        }

        /// <summary>
        /// Checks each registered hosted service in turn and casts the first one assignable to T,
        /// or the default when none matches, for example OperationListener on a terminal that is
        /// not the main one.
        /// </summary>
        public T GetHostedService<T>() => (T)ServiceHost.Services.GetServices<IHostedService>().FirstOrDefault(s => s is T);
        /// <summary>
        /// T need not be registered, because its constructor parameters are filled from the host's
        /// services.
        /// </summary>
        public T CreateService<T>() => ActivatorUtilities.CreateInstance<T>(Instance.ServiceHost.Services);


		protected virtual void Dispose(bool disposing)
		{
			// This flag makes a second Dispose call do nothing, so the host is disposed at most
			// once.
			if (!disposedValue)
			{
				if (disposing)
				{
					ServiceHost.Dispose();
				}

				disposedValue = true;
			}
		}


		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
