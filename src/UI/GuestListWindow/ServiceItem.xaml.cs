/*
 * Code-behind for one service row in the guest list. Its DataContext supplies the guest and
 * service ids sent to GuestService for Start, Pause, Stop and Delete. Each successful operation
 * raises the static OnTimerAction event, so a single subscriber hears every row and can refresh
 * the list. When the row loads, its buttons and background are set from the timer state in the
 * data.
 */
using Resto.Front.Api.ServiceTimeManagerPlugin.Services;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.PeriodManager;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestListWindow
{
    public partial class ServiceItem
    {
        /// <summary>
        /// Resolved from the DI container when the control is constructed.
        /// </summary>
        private readonly GuestService _guestService = DIContainer.Instance.GetHostedService<GuestService>();

        /// <summary>
        /// DataContext must be a GuestServiceUIData before the row loads or any button is clicked.
        /// Otherwise the cast or the member access throws.
        /// </summary>
        private GuestServiceUIData OrderItemData => (GuestServiceUIData)DataContext;

        /// <summary>
        /// Static, so handlers are shared by all rows and stay attached after a row is gone until
        /// they are removed.
        /// </summary>
        public static event Action OnTimerAction;
        public static event Action OnDeleteAction;

        public ServiceItem()
        {
            InitializeComponent();
        }

        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            TimerAction(PeriodActionType.Start);
        }

        private void btn_Pause_Click(object sender, RoutedEventArgs e)
        {
            TimerAction(PeriodActionType.Pause);
        }

        private void btn_Stop_Click(object sender, RoutedEventArgs e)
        {
            TimerAction(PeriodActionType.Stop);
        }

        /// <summary>
        /// Raises OnTimerAction only when GuestService reports success, so a failed command causes
        /// no refresh.
        /// </summary>
        private bool TimerAction(PeriodActionType actionType)
        {
            var result = _guestService.TimerAction(actionType, OrderItemData.GuestId, OrderItemData.ServiceId);
            if (result)
            {
                OnTimerAction?.Invoke();
            }

            return result;
        }

        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            DeleteService();
        }

        /// <summary>
        /// On success this raises OnTimerAction, the same refresh signal the timer commands use.
        /// </summary>
        private bool DeleteService()
        {
            var result = _guestService.DeleteService(OrderItemData.GuestId, OrderItemData.ServiceId);
            if (result)
            {
                OnTimerAction?.Invoke();
            }

            return result;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateControlsState();
        }

        /// <summary>
        /// Called only from Loaded, so the buttons show the state as it was at load. A new state
        /// shows once the row is rebuilt. Running disables Start and Paused disables Pause. Stopped
        /// disables the whole control, so Delete is disabled too. Any other state leaves the
        /// defaults from the markup.
        /// </summary>
        private void UpdateControlsState()
        {
            switch (OrderItemData.State)
            {
                case TimerState.Running:

                    btn_Start.IsEnabled = false;
                    btn_Stop.IsEnabled = true;
                    btn_Pause.IsEnabled = true;
                    gr_ServiceItem.Background = new SolidColorBrush(Colors.AliceBlue);
                    break;

                case TimerState.Paused:

                    btn_Start.IsEnabled = true;
                    btn_Stop.IsEnabled = true;
                    btn_Pause.IsEnabled = false;
                    gr_ServiceItem.Background = new SolidColorBrush(Colors.LightYellow);
                    break;

                case TimerState.Stopped:
                    IsEnabled = false;
                    gr_ServiceItem.Background = null;
                    break;
            }
        }
    }
}
