/*
 * Code-behind for an options box that creates its own view model and closes either from the close
 * button or from a mouse press on its border.
 */
using Brireria.UI.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// ApkInstallOptionsBox.xaml 的交互逻辑
    /// </summary>
    public partial class ApkInstallOptionsBox : MaskWindow
    {
        public ApkInstallOptionsBox()
        {
            InitializeComponent();
            DataContext = new ApkInstallOptionsBoxViewModel();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any mouse button pressed on the border this handler is attached to closes the box, just
        /// as the close button does.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
