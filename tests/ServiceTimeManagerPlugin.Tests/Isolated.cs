using System;
using System.IO;

namespace ServiceTimeManagerPlugin.Tests
{
    /// <summary>
    /// Runs a static test body in a new application domain with a new stand-in host: the plugin
    /// keeps process-wide state (PluginContext, DIContainer.Instance), as a host loads it once.
    /// </summary>
    internal static class Isolated
    {
        public static void Run(CrossAppDomainDelegate body)
        {
            var domain = AppDomain.CreateDomain(body.Method.Name, null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(body);
        }

        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "ServiceTimeManagerTests", Guid.NewGuid().ToString("N"));
    }
}
