/*
 * Code behind the window that lists the current order's stored guests. Window_Loaded first makes
 * GuestService bring the order up to date, then Reload builds one GuestItem per guest from the
 * stored order, and a timer starts that advances running times locally. Static events of
 * ServiceItem and GuestItem, and the add and stop-all buttons, call Reload after each change;
 * Window_Closed stops the timer and unhooks the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestInfoWindow;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestListWindow
{
    /// <summary>
    /// The stored guests of the order being edited, each with its time services.
    /// </summary>
    public partial class GuestList
    {
        private readonly GuestService _guestService = DIContainer.Instance.GetHostedService<GuestService>();
        /// <summary>
        /// Each tick adds exactly this interval to every running time, e.g. 1000 ms adds one second
        /// per tick; late ticks are not made up until the next Reload rebuilds the items.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(SettingsService.GuestListUpdateTimeMs) };
        private List<GuestUIData> _guests = new List<GuestUIData>();

        public GuestList()
        {
            InitializeComponent();
            _timer.Tick += (sender, e) => UpdateTimes();
            ServiceItem.OnTimerAction += Reload;
            ServiceItem.OnDeleteAction += Reload;
            GuestItem.OnServiceAdd += Reload;
            GuestItem.OnGuestUpdate += Reload;
            GuestItem.OnGuestDelete += Reload;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Stored guests missing from the POS order are added back before the list is shown.
            _guestService.UpdateCurrentOrder();
            Reload();
            _timer.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _timer.Stop();
            // The events are static, so without these removals a closed window would stay
            // referenced and keep rebuilding its items.
            ServiceItem.OnTimerAction -= Reload;
            ServiceItem.OnDeleteAction -= Reload;
            GuestItem.OnServiceAdd -= Reload;
            GuestItem.OnGuestUpdate -= Reload;
            GuestItem.OnGuestDelete -= Reload;
        }

        private void Reload()
        {
            // An empty list stands in when GetCurrentOrderData returns null or an answer without
            // an order.
            var order = _guestService.GetCurrentOrderData()?.Order;
            _guests = order?.Guests.Select(g => new GuestUIData
            {
                GuestId = g.FrontGuestId,
                Name = g.Name,
                AdditionalData = g.AdditionalData,
                Services = g.Services.Select(s => new GuestServiceUIData(s, g)).ToList()
            }).ToList() ?? new List<GuestUIData>();

            sp_Guests.Children.Clear();
            foreach (var guest in _guests)
            {
                sp_Guests.Children.Add(new GuestItem { GuestData = guest, DataContext = guest });
            }
        }

        /// <summary>
        /// Running services count on between reloads.
        /// </summary>
        private void UpdateTimes()
        {
            foreach (var service in _guests.SelectMany(g => g.Services).Where(s => s.IsRunning))
            {
                service.Time += _timer.Interval;
            }
        }

        private void btn_AddGuest_Click(object sender, RoutedEventArgs e)
        {
            var window = new GuestInfo { IsNew = true, Topmost = true };
            window.ShowDialog();
            Reload();
        }

        private void btn_StopAll_Click(object sender, RoutedEventArgs e)
        {
            // Every service not yet stopped is sent, as seen at the last Reload; Reload afterwards
            // shows the new states.
            _guestService.StopAllServices(_guests.SelectMany(g => g.Services).Where(s => s.State != TimerState.Stopped).ToList());
            Reload();
        }
    }
}
