using System.Linq;
using System.Windows;
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.ServiceSelectorWindow
{
    /// <summary>
    /// Lists the products that can be added as time services; LastSelected stays null when the
    /// window closes without a choice.
    /// </summary>
    public partial class ServiceSelector
    {
        public ServiceItemUIData LastSelected { get; private set; }

        public ServiceSelector()
        {
            InitializeComponent();
            lb_Services.ItemsSource = DIContainer.Instance.GetHostedService<GuestService>().GetAvailableServices().ToList();
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (lb_Services.SelectedItem is ServiceItemUIData selected)
            {
                LastSelected = selected;
                Close();
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
