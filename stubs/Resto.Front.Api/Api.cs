// Stand-in for the POS front host's plugin API (Resto.Front.Api): only the members that the
// plugin calls, in the namespaces that its usings name. FrontHost.cs is a plain in-memory host
// behind it; a real POS host is not rebuilt here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Resto.Front.Api.V9Preview4;

namespace Resto.Front.Api
{
    /// <summary>The class a plugin offers to the host; the host creates it and disposes it.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>What the host hands to the plugin; the host sets it before it creates the plugin.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }
        public static INotificationService Notifications { get; private set; }
        public static ILog Log { get; private set; }
        public static IIntegrationService Integration { get; private set; }

        public static void Initialize(IOperationService operations, INotificationService notifications, ILog log, IIntegrationService integration)
        {
            Operations = operations;
            Notifications = notifications;
            Log = log;
            Integration = integration;
        }
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public interface ITerminalSettings
    {
        CultureInfo Culture { get; }
        CultureInfo UICulture { get; }
    }

    public interface IOperationService : IExternalOperationService
    {
        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback, string iconGeometry);
        ITerminal GetHostTerminal();
        ITerminalsGroup GetHostTerminalsGroup();
        ITerminalSettings GetHostTerminalSettings();
        ICredentials GetDefaultCredentials();
        IEnumerable<IProductGroup> GetProductGroups();
        IEnumerable<IProduct> GetProducts();
        IProduct GetProductById(Guid productId);
        IOrderGuestItem AddOrderGuest(string name, IOrder order, ICredentials credentials);
        void RenameOrderGuest(Guid guestId, string name, IOrder order, ICredentials credentials);
        void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials);
        void DeleteOrderItem(IOrder order, IOrderRootItem item, ICredentials credentials);
        IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize size, ICredentials credentials);
    }

    public interface INotificationService
    {
        IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        /// <summary>A handler that throws OperationCanceledException cancels the navigation.</summary>
        IObservable<(IOrder order, IPointOfSale pos, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; }
        IObservable<(IOrder parentOrder, IOrder childOrder, IOperationService operationService, IViewManager viewManager)> ChildOrderCreated { get; }
    }
}

namespace Resto.Front.Api.V9Preview4
{
    /// <summary>Operations that one terminal's plugin offers to the plugins of the other terminals.</summary>
    public interface IExternalOperationService
    {
        /// <summary>Registers a handler of request bytes under a service and operation name; disposing it unregisters.</summary>
        IDisposable RegisterExternalOperation(string serviceName, string operationName, Func<byte[], byte[]> handler);

        /// <summary>Runs the operation registered on the given terminal and returns its answer; fails when none is registered.</summary>
        byte[] CallExternalOperation(int moduleId, string serviceName, string operationName, byte[] data, ITerminal terminal);
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class ProductGroupExtensions
    {
        public static IEnumerable<IProduct> GetChildProducts(this IProductGroup group) =>
            PluginContext.Operations.GetProducts().Where(p => p.Parent?.Id == group.Id);
    }
}

namespace Resto.Front.Api.Data.Common
{
    public sealed class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity) => Entity = entity;

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminal
    {
        Guid Id { get; }
    }

    public interface ITerminalsGroup
    {
        ITerminal MainTerminal { get; }
    }

    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProductGroup
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        decimal Price { get; }
        IProductGroup Parent { get; }
    }

    public interface IProductSize
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>A snapshot: every change to an order makes a new IOrder.</summary>
    public interface IOrder
    {
        Guid Id { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
    }

    public interface IOrderGuestItem
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IOrderRootItem
    {
        Guid Id { get; }
        IOrderGuestItem Guest { get; }
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
    }
}
