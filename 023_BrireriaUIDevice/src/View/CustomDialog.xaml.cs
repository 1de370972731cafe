/*
 * Each button sets DialogResult before closing, so a ShowDialog call returns true for OK and false
 * for Cancel.
 */
using System.Windows;

namespace Brireria.UI.Device.View
{
    public partial class CustomDialog
    {
        public CustomDialog()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
           
        }
    }
}
