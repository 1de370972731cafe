/*
 * A masked prompt bound to a GeneralPromptBoxViewModel; it closes on the close button or a
 * mouse-down on its border, and it forwards each text change to the view model.
 */
using Brireria.UI.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// GeneralPromptBox.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralPromptBox : MaskWindow
    {
        public GeneralPromptBox()
        {
            InitializeComponent();
            this.DataContext = new GeneralPromptBoxViewModel(null);
        }

        /// <summary>
        /// Each edit runs TextBoxChangedCommand with a null parameter; if the DataContext is not
        /// that view model, nothing happens.
        /// </summary>
        private void WaterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as GeneralPromptBoxViewModel)?.TextBoxChangedCommand.Execute(null);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
