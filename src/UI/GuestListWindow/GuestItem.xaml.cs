/*
 * User control for one guest row, bound to a GuestUIData value through a dependency property. Its
 * buttons open modal dialogs to add a service, to edit the guest's name and additional data, or to
 * delete the guest, and pass the guest id to the hosted GuestService. After each change it raises
 * a static event so the list can refresh. If a dialog is cancelled, the handler returns without
 * calling the service or raising an event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestInfoWindow;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.ServiceSelectorWindow;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestListWindow
{
    /// <summary>
    /// Логика взаимодействия для GuestItem.xaml
    /// </summary>
    public partial class GuestItem : UserControl
    {
        #region Dependency properties
        /// <summary>
        /// Backing store for GuestData, registered under the name "GuestData" so that XAML can bind
        /// it.
        /// </summary>
        public static DependencyProperty GuestDataProp = DependencyProperty.Register("GuestData", typeof(GuestUIData), typeof(GuestItem));
        #endregion

        #region Events
        /// <summary>
        /// These events are static, so subscribers hear from every GuestItem and cannot tell which
        /// row raised one.
        /// </summary>
        public static event Action OnServiceAdd;
        public static event Action OnGuestUpdate;
        public static event Action OnGuestDelete;
        #endregion

        internal GuestUIData GuestData
        {
            get => (GuestUIData)GetValue(GuestDataProp);
            set => SetValue(GuestDataProp, value);
        }

        /// <summary>
        /// Resolved from the container on each access, not cached in the control.
        /// </summary>
        private static GuestService GuestService => DIContainer.Instance.GetHostedService<GuestService>(); 

        public GuestItem()
        {
            InitializeComponent();
        }

        private void btn_AddService_Click(object sender, RoutedEventArgs e)
        {
            AddService();
        }

        private void AddService()
        {
            var selector = new ServiceSelector();
            selector.Activate();
            selector.Topmost = true;
            selector.ShowDialog();
            // A null LastSelected after the dialog closes counts as no choice, so nothing is added
            // and no event is raised.
            if (selector.LastSelected == null)
                return;  
            GuestService.AddService(GuestData.GuestId, selector.LastSelected.FrontProductId);
            OnServiceAdd?.Invoke();
        }

        private void btn_Remove_Click(object sender, RoutedEventArgs e)
        {
            if(MessageBox.Show($"You're going to delete {GuestData.Name} from order. This action irreversible", "Time service manager",
                MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
            {
                return;
            }

            // A second confirmation is asked for only when the guest already has order items,
            // because deleting the guest removes those items too.
            if(GuestService.GuestItems(GuestData.GuestId).Any())
            {
                var result = MessageBox.Show($"This guest already has items in their order. If you continue, this items will also be deleted. Do you want to continue?",
                    "Time service manager", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }
            GuestService.DeleteGuest(GuestData.GuestId);
            OnGuestDelete?.Invoke();
        }

        private void btn_Edit_Click(object sender, RoutedEventArgs e)
        {
            var window = new GuestInfo();
            // The dialog is filled with the current values and marked as not new before it is
            // shown.
            window.tb_Name.Text = GuestData.Name;
            window.tb_AdditionalData.Text = GuestData.AdditionalData;
            window.IsNew = false;
            window.Activate();
            window.Topmost = true;
            // Name and data are read from the dialog's text boxes only when it was closed with OK.
            if (window.ShowDialog() != true)
                return;
            GuestService.UpdateGuest(GuestData.GuestId, window.tb_Name.Text, window.tb_AdditionalData.Text);
            OnGuestUpdate?.Invoke();
        }
    }
}
