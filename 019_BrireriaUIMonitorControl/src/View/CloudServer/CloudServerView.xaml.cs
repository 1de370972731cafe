/*
 * Sends text pasted into the user name and password boxes to the CloudServerVM before the boxes
 * receive it. When the view model's OnPaste returns true, the default paste is cancelled, so the
 * box does not insert the text itself.
 */
using Brireria.UI.Common.Component.CheckMatter;
using Brireria.UI.MonitorControl.ViewModel.CloudServerViewMode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.View.CloudServer
{
    /// <summary>
    /// CloudServerView.xaml 的交互逻辑
    /// </summary>
    public partial class CloudServerView
    {
        public CloudServerView()
        {
            InitializeComponent();

            //————————添加粘贴事件————————//
            DataObject.AddPastingHandler(UserName, OnPaste);
            DataObject.AddPastingHandler(PasswordBox, OnPaste);
        }
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                var pastedText = (string)e.DataObject.GetData(DataFormats.Text);
                // Missing or empty clipboard text lets the normal paste go ahead untouched.
                if (string.IsNullOrEmpty(pastedText))
                    return;


                if (DataContext is CloudServerVM cloudVM && cloudVM.OnPaste(pastedText))
                {
                    e.CancelCommand(); // 阻止粘贴操作
                    e.Handled = true; // 标记为已处理
                }
            }
        }
    }
}
