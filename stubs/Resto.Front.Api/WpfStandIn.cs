// Stand-in for WPF's PresentationFramework, which Mono does not have: the host runs the plugin
// on Windows, where WPF is there. Here the host answers a request for that assembly with an
// empty one that holds only the classes that the plugin's windows derive from or keep in fields, so that reflection over
// the plugin's types (Entity Framework's model builder scans them) works. No window can be shown.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Resto.Front.Api.Stub
{
    internal static class WpfStandIn
    {
        private static Assembly _presentationFramework;

        internal static void Register()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            if (new AssemblyName(args.Name).Name != "PresentationFramework")
                return null;
            if (_presentationFramework == null)
            {
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                var module = assembly.DefineDynamicModule("PresentationFramework");
                foreach (var name in new[] { "Window", "Controls.UserControl", "Controls.Button", "Controls.TextBox", "Controls.Grid", "Controls.StackPanel", "Controls.ListBox" })
                    module.DefineType("System.Windows." + name, TypeAttributes.Public | TypeAttributes.Class).CreateType();
                _presentationFramework = assembly;
            }

            return _presentationFramework;
        }
    }
}
