// Stand-in for the POS front host: a plain in-memory host that does the host's part for the
// plugin's code (buttons, orders as snapshots, products, external operations, notifications,
// log, data folder). It is not a POS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Stub
{
    public sealed class FrontHost : IOperationService, INotificationService, ILog, IIntegrationService, ITerminalsGroup, ITerminalSettings
    {
        private readonly string _dataFolder;
        private readonly Dictionary<Guid, Order> _orders = new Dictionary<Guid, Order>();
        private readonly List<Product> _products = new List<Product>();
        private readonly List<ProductGroup> _groups = new List<ProductGroup>();
        private readonly Dictionary<(string, string), Func<byte[], byte[]>> _externalOperations = new Dictionary<(string, string), Func<byte[], byte[]>>();
        private readonly Subject<(CultureInfo, CultureInfo)> _cultureChanged = new Subject<(CultureInfo, CultureInfo)>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> _navigatingToPayment =
            new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        private readonly Subject<(IOrder, IOrder, IOperationService, IViewManager)> _childOrderCreated = new Subject<(IOrder, IOrder, IOperationService, IViewManager)>();

        /// <param name="mainTerminal">The group's main terminal; this terminal when null.</param>
        public FrontHost(string dataFolder, ITerminal mainTerminal = null)
        {
            _dataFolder = dataFolder;
            MainTerminal = mainTerminal ?? Terminal;
        }

        public ITerminal Terminal { get; } = new TerminalItem(Guid.NewGuid());
        public ITerminal MainTerminal { get; }
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
        public CultureInfo UICulture { get; set; } = CultureInfo.InvariantCulture;
        public List<(string Caption, Action<(IOrder, IOperationService, IViewManager)> Callback)> Buttons { get; } = new List<(string, Action<(IOrder, IOperationService, IViewManager)>)>();
        public List<string> LogLines { get; } = new List<string>();
        public IEnumerable<string> ExternalOperationNames => _externalOperations.Keys.Select(k => k.Item1 + "/" + k.Item2);

        /// <summary>Sets this host as the plugin's context, as the host does before it creates a plugin.</summary>
        public FrontHost Install()
        {
            WpfStandIn.Register();
            PluginContext.Initialize(this, this, this, this);
            return this;
        }

        public IProductGroup AddProductGroup(string name)
        {
            var group = new ProductGroup(Guid.NewGuid(), name);
            _groups.Add(group);
            return group;
        }

        public IProduct AddProduct(IProductGroup group, string name, decimal price)
        {
            var product = new Product(Guid.NewGuid(), name, price, group);
            _products.Add(product);
            return product;
        }

        public IOrder CreateOrder() => Save(new Order(Guid.NewGuid(), new IOrderGuestItem[0], new IOrderRootItem[0]));

        public IOrder GetOrderById(Guid orderId) => _orders[orderId];

        /// <summary>Asks the plugins whether the order may go to payment; a handler's OperationCanceledException cancels it.</summary>
        public bool NavigateToPaymentScreen(IOrder order, IViewManager viewManager)
        {
            try
            {
                // The point of sale and the operation context are passed as null here, where the
                // real host hands the plugin both.
                _navigatingToPayment.OnNext((GetOrderById(order.Id), null, this, viewManager, null));
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        public void ChangeCulture(CultureInfo culture, CultureInfo uiCulture)
        {
            Culture = culture;
            UICulture = uiCulture;
            _cultureChanged.OnNext((culture, uiCulture));
        }

        /// <summary>
        /// The icon geometry is ignored and no button is drawn: the caption and callback are only
        /// kept in Buttons until the returned handle is disposed.
        /// </summary>
        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback, string iconGeometry)
        {
            var button = (caption, callback);
            Buttons.Add(button);
            return Disposable.Create(() => Buttons.Remove(button));
        }

        public IDisposable RegisterExternalOperation(string serviceName, string operationName, Func<byte[], byte[]> handler)
        {
            var key = (serviceName, operationName);
            if (_externalOperations.ContainsKey(key))
                throw new InvalidOperationException($"External operation {serviceName}/{operationName} is already registered");
            _externalOperations.Add(key, handler);
            return Disposable.Create(() => _externalOperations.Remove(key));
        }

        public byte[] CallExternalOperation(int moduleId, string serviceName, string operationName, byte[] data, ITerminal terminal)
        {
            // Only operations registered on this same terminal can be called; the real host passes
            // a call for another terminal on to that terminal, which this stub refuses with
            // InvalidOperationException.
            if (terminal?.Id != Terminal.Id)
                throw new InvalidOperationException($"Terminal {terminal?.Id} is not reachable from terminal {Terminal.Id}");
            if (!_externalOperations.TryGetValue((serviceName, operationName), out var handler))
                throw new InvalidOperationException($"External operation {serviceName}/{operationName} is not registered");
            return handler(data);
        }

        public ITerminal GetHostTerminal() => Terminal;
        public ITerminalsGroup GetHostTerminalsGroup() => this;
        public ITerminalSettings GetHostTerminalSettings() => this;
        /// <summary>
        /// Gives null where the real host gives credentials, and the order edits below never read
        /// the credentials they are passed.
        /// </summary>
        public ICredentials GetDefaultCredentials() => null;
        public IEnumerable<IProductGroup> GetProductGroups() => _groups;
        public IEnumerable<IProduct> GetProducts() => _products;
        public IProduct GetProductById(Guid productId) => _products.Single(p => p.Id == productId);

        public IOrderGuestItem AddOrderGuest(string name, IOrder order, ICredentials credentials)
        {
            var current = GetOrderById(order.Id);
            var guest = new GuestItem(Guid.NewGuid(), name);
            Save(new Order(current.Id, current.Guests.Append(guest), current.Items));
            return guest;
        }

        public void RenameOrderGuest(Guid guestId, string name, IOrder order, ICredentials credentials)
        {
            var current = GetOrderById(order.Id);
            var guests = current.Guests.Select(g => g.Id == guestId ? new GuestItem(guestId, name) : g).ToList();
            if (guests.All(g => g.Id != guestId))
                throw new InvalidOperationException($"Guest {guestId} is not in order {order.Id}");
            Save(new Order(current.Id, guests, current.Items));
        }

        public void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials)
        {
            var current = GetOrderById(order.Id);
            if (current.Guests.All(g => g.Id != guest.Id))
                throw new InvalidOperationException($"Guest {guest.Id} is not in order {order.Id}");
            Save(new Order(current.Id, current.Guests.Where(g => g.Id != guest.Id), current.Items));
        }

        public void DeleteOrderItem(IOrder order, IOrderRootItem item, ICredentials credentials)
        {
            var current = GetOrderById(order.Id);
            if (current.Items.All(i => i.Id != item.Id))
                throw new InvalidOperationException($"Item {item.Id} is not in order {order.Id}");
            Save(new Order(current.Id, current.Guests, current.Items.Where(i => i.Id != item.Id)));
        }

        /// <summary>
        /// The size argument is ignored, so every item is stored without a size.
        /// </summary>
        public IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize size, ICredentials credentials)
        {
            var current = GetOrderById(order.Id);
            var item = new ProductItem(Guid.NewGuid(), guest, product, amount);
            Save(new Order(current.Id, current.Guests, current.Items.Append(item)));
            return item;
        }

        public IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged => _cultureChanged;
        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged;
        public IObservable<(IOrder order, IPointOfSale pos, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen => _navigatingToPayment;
        /// <summary>
        /// This stub never raises ChildOrderCreated, so a plugin's handler for it does not run
        /// here, while the real host raises it when a child order is created.
        /// </summary>
        public IObservable<(IOrder parentOrder, IOrder childOrder, IOperationService operationService, IViewManager viewManager)> ChildOrderCreated => _childOrderCreated;

        public void Info(string message) => LogLines.Add("INFO " + message);
        public void Warn(string message) => LogLines.Add("WARN " + message);
        public void Error(string message) => LogLines.Add("ERROR " + message);

        public string GetDataStorageDirectoryPath() => _dataFolder;

        /// <summary>Stores the new snapshot and raises OrderChanged before the change returns.</summary>
        private IOrder Save(Order order)
        {
            _orders[order.Id] = order;
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
            return order;
        }

        private sealed class Order : IOrder
        {
            public Order(Guid id, IEnumerable<IOrderGuestItem> guests, IEnumerable<IOrderRootItem> items)
            {
                Id = id;
                Guests = guests.ToList();
                Items = items.ToList();
            }

            public Guid Id { get; }
            public IReadOnlyList<IOrderGuestItem> Guests { get; }
            public IReadOnlyList<IOrderRootItem> Items { get; }
        }

        private sealed class GuestItem : IOrderGuestItem
        {
            public GuestItem(Guid id, string name) => (Id, Name) = (id, name);
            public Guid Id { get; }
            public string Name { get; }
        }

        private sealed class ProductItem : IOrderProductItem
        {
            public ProductItem(Guid id, IOrderGuestItem guest, IProduct product, decimal amount) => (Id, Guest, Product, Amount) = (id, guest, product, amount);
            public Guid Id { get; }
            public IOrderGuestItem Guest { get; }
            public IProduct Product { get; }
            public decimal Amount { get; }
        }

        private sealed class ProductGroup : IProductGroup
        {
            public ProductGroup(Guid id, string name) => (Id, Name) = (id, name);
            public Guid Id { get; }
            public string Name { get; }
        }

        private sealed class Product : IProduct
        {
            public Product(Guid id, string name, decimal price, IProductGroup parent) => (Id, Name, Price, Parent) = (id, name, price, parent);
            public Guid Id { get; }
            public string Name { get; }
            public decimal Price { get; }
            public IProductGroup Parent { get; }
        }
    }

    public sealed class TerminalItem : ITerminal
    {
        public TerminalItem(Guid id) => Id = id;
        public Guid Id { get; }
    }

    /// <summary>Keeps the popups the host would show.</summary>
    public sealed class ViewManager : IViewManager
    {
        public List<string> Popups { get; } = new List<string>();

        public void ShowOkPopup(string title, string message) => Popups.Add(title + ": " + message);
    }
}
