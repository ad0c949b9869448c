/*
 * Adds a button to the order edit screen and opens the guest list window when it is clicked. While
 * the click is handled, the clicked order and its operation service are exposed through
 * CurrentOrder and CurrentOperationService. Both are cleared once StartWindow returns. The button
 * and an order-change subscription are held in one CompositeDisposable, so Dispose removes both.
 * Order-change notifications replace CurrentOrder only when the Id matches, so the window sees the
 * latest version of the order it was opened for.
 */
using System;
using System.Reactive.Disposables;
using Resto.Front.Api.UI;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.ExternalOperationRequestor;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestListWindow;
using Resto.Front.Api.V9Preview4;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services
{
    internal sealed class OrderButton : IDisposable, IOrderButton
    {
        /// <summary>
        /// Path markup passed as the button icon to AddButtonToOrderEditScreen.
        /// </summary>
        private const string iconGeometry = "M302,2169 C302,2164.589 298.411,2161 294,2161 C289.589,2161 286,2164.589 286,2169 C286," +
            "2173.411 289.589,2177 294,2177 C298.411,2177 302,2173.411 302,2169 M304,2169 C304,2174.523 299.523,2179 294,2179 C288." +
            "477,2179 284,2174.523 284,2169 C284,2163.477 288.477,2159 294,2159 C299.523,2159 304,2163.477 304,2169 M300,2170 C300," +
            "2170.552 299.552,2171 299,2171 L295,2171 C293.895,2171 293,2170.105 293,2169 L293,2164 C293,2163.448 293.448,2163 294,21" +
            "63 C294.552,2163 295,2163.448 295,2164 L295,2168 C295,2168.55 295.45,2169 296,2169 L299,2169 C299.552,2169 300,2169.448" +
            " 300,2170";

        public IOrder CurrentOrder { get; private set; }

        public IOperationService CurrentOperationService { get; private set; }

        /// <summary>
        /// Holds the button registration and the OrderChanged subscription so one Dispose releases
        /// both.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public OrderButton(IOperationRequestor operationRequestor)
        {
            _subscriptions.Add(PluginContext.Operations.AddButtonToOrderEditScreen(Resources.Language.btnOrderCaption, OnClick, iconGeometry));
            _subscriptions.Add(PluginContext.Notifications.OrderChanged.Subscribe(OnOrderChanged));
        }

        /// <summary>
        /// The order and operation service are stored before the window opens so code running
        /// inside it can read them. They are reset after StartWindow returns, so they are non-null
        /// only during this call.
        /// </summary>
        private void OnClick((IOrder order, IOperationService operationService, IViewManager viewManager) callbackParams)
        {
            PluginContext.Log.StartMethod();
            CurrentOrder = callbackParams.order;
            CurrentOperationService = callbackParams.operationService;
            WindowStarter.StartWindow(typeof(GuestList));

            CurrentOrder = null;
            CurrentOperationService = null;
            PluginContext.Log.FinishMethod();
        }

        private void OnOrderChanged(EntityChangedEventArgs<IOrder> args)
        {
            // When no click is in progress CurrentOrder is null. The null-conditional comparison
            // then yields false and the notification is ignored.
            if (CurrentOrder?.Id == args.Entity.Id)
            {
                CurrentOrder = args.Entity;
            }
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }
    }
}
