/*
 * Code-behind for the service item template control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.ServiceSelectorWindow
{
    public partial class ServiceItemTemplate : UserControl
    {
        public ServiceItemTemplate()
        {
            InitializeComponent();
        }
    }
}
