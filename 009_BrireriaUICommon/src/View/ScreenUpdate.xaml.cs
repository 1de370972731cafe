/*
 * A control with one button that sends the main window router to the upgrade configuration page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Brireria.UI.Common.Component;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// ScreenUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenUpdate : UserControl
    {
        public ScreenUpdate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 更新按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Click handlers already run on the UI thread, so Invoke runs the navigation at once;
            // nothing happens when MainWindowRouter is null.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                RouterManager.Instance.MainWindowRouter?.NavigateTo(MainRouterName.UpgradeConfigPage);
            }));
        }
    }
}
