// Example host: does the front host's part for the plugin and no more. It sets up the stand-in
// PluginContext (this terminal is the group's main terminal), creates the plugin as the host
// does, asks it whether an order may go to payment, changes the culture and disposes it. The
// button's window is WPF, which does not run here, so the button is not pressed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Resto.Front.Api.Stub;

namespace ExampleHost
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ServiceTimeManagerExample");
            var host = new FrontHost(dataFolder).Install();
            var group = host.AddProductGroup("TimeServices");
            host.AddProduct(group, "Billiards, 30 min", 300m);
            host.AddProduct(group, "Karaoke, 30 min", 250m);
            var order = host.CreateOrder();

            var plugin = new Resto.Front.Api.ServiceTimeManagerPlugin.ServiceTimeManagerPlugin();
            foreach (var button in host.Buttons)
                Console.WriteLine($"Order screen button: {button.Caption}");
            Console.WriteLine($"External operations: {string.Join(", ", host.ExternalOperationNames)}");

            var viewManager = new ViewManager();
            Console.WriteLine(host.NavigateToPaymentScreen(order, viewManager)
                ? $"Payment of order {order.Id}: allowed"
                : $"Payment of order {order.Id}: refused ({string.Join("; ", viewManager.Popups)})");

            host.ChangeCulture(new CultureInfo("de-DE"), new CultureInfo("de-DE"));
            Console.WriteLine($"Culture after the host's change: {CultureInfo.CurrentCulture.Name}");

            plugin.Dispose();
            Console.WriteLine($"Plugin stopped: {host.Buttons.Count} buttons and {host.ExternalOperationNames.Count()} external operations left");
            foreach (var line in host.LogLines.Where(l => l.StartsWith("ERROR")))
                Console.Error.WriteLine(line);
        }
    }
}
