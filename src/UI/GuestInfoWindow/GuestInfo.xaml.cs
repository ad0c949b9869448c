/*
 * Code-behind for the guest details dialog. It checks the entered name length and, for a new
 * guest, adds the guest through GuestService from the DI container. It then sets DialogResult to
 * true, which closes the dialog.
 */
using Resto.Front.Api.ServiceTimeManagerPlugin.Services.GuestService;
using System.Windows;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.GuestInfoWindow
{
    public partial class GuestInfo
    {
        private const int MinNameLength = 3;
        
        /// <summary>
        /// Defaults to true, so the dialog adds a guest unless a caller sets this to false first.
        /// </summary>
        public bool IsNew { get; set; } = true;

        public GuestInfo()
        {
            InitializeComponent();
        }
        
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            GuestService guestService = DIContainer.Instance.GetHostedService<GuestService>();
            
            // The length is checked after Trim, so "  ab " fails with a minimum of 3. The
            // untrimmed text is still what AddGuest receives.
            if (tb_Name.Text.Trim().Length < MinNameLength)
            {
                MessageBox.Show(string.Format("The name must be at least {0} letters long", MinNameLength), "Time service manager", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }
            // When IsNew is false, OK only closes the window, with DialogResult true.
            if (IsNew)
            {
                guestService.AddGuest(tb_Name.Text, tb_AdditionalData.Text);
            }
            
            // Setting DialogResult closes a window shown with ShowDialog and returns true to its
            // caller.
            DialogResult = true;
        }
    }
}
