/*
 * Code-behind for a login-style form that watches text on the clipboard. Pasting into UserName or
 * PasswordBox is passed to the view model's OnPaste, and a true result cancels the normal paste.
 * When the main window is activated while the form is visible, or when the view model runs
 * AfterInitAction, clipboard text that CheckPasteData accepts brings up a modal notice. Confirming
 * applies the text through OnPaste; either choice clears the clipboard. The shared isOpen flag
 * keeps these two prompt paths from stacking dialogs. Copy and cut keys are also blocked in a
 * password box.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// CloudServerControlView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(CloudServerControlVM))]
    public partial class CloudServerControlView : Common.Component.Lifecycle.LifecycleUserControl
    {
        /// <summary>
        /// Set to true just before ShowDialog and returned to false only in the confirm and cancel
        /// callbacks. Both prompt paths share it.
        /// </summary>
        private bool isOpen = false;

        public CloudServerControlView()
        {
            InitializeComponent();
            // 监听粘贴事件
            DataObject.AddPastingHandler(UserName, OnPaste);
            DataObject.AddPastingHandler(PasswordBox, OnPaste);
            // Runs each time the main window regains focus. For example, switching to another
            // program, copying text and switching back can bring up the prompt.
            System.Windows.Application.Current.MainWindow.Activated += MainWindow_Activated;
        }

        private void MainWindow_Activated(object sender, EventArgs e)
        {
            // A hidden instance ignores activation, so only a visible form prompts.
            if (!this.IsVisible)
            {
                return;
            }
            string pastedText = string.Empty;
            if (Clipboard.ContainsText())
            {
                // Reading the clipboard can throw, for example when another process holds it open.
                // The error is logged and the text stays empty, which ends the handler below.
                try
                {
                    pastedText = Clipboard.GetText();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"获取剪贴板内容失败: {ex.Message}");
                }
            }
            if (string.IsNullOrEmpty(pastedText))
            {
                return;
            }
            // A prompt needs both a CloudServerControlVM DataContext and text that CheckPasteData
            // accepts.
            if (base.DataContext is CloudServerControlVM cloudServerVM
                && cloudServerVM.CheckPasteData(pastedText))
            {
                DialogWindow dialogWindow = new DialogWindow(false);
                if (dialogWindow.DataContext is DialogBoxViewModel dialogViewModel)
                {
                    dialogViewModel.SetDialogType(Common.Enum.DialogType.Notice, string.Empty);
                    dialogViewModel.Content = ResourceDictionaryManager.GetResource("Control_CloudServerPaste");
                    dialogViewModel.TipsVisibility = Visibility.Visible;
                    // Clearing the clipboard after applying the text stops the same text from
                    // prompting again on the next activation. Hiding the validation tips is queued
                    // on the dispatcher, so it runs after the current work.
                    dialogViewModel.ConfirmCallback = () =>
                    {
                        cloudServerVM.OnPaste(pastedText);
                        Clipboard.Clear();
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // 隐藏错误提示
                            UserNameCheckTips.IsOpen = false;
                            PasswordBoxCheckTips.IsOpen = false;
                        }));
                        isOpen = false;
                    };
                    // Cancelling also clears the clipboard, so declined text does not prompt
                    // again.
                    dialogViewModel.CancelCallback = () =>
                    {
                        Clipboard.Clear();
                        isOpen = false;
                    };
                    // The dialog is built on every match, but it is shown only when no other
                    // prompt is open. ShowDialog blocks until it closes.
                    if (!isOpen)
                    {
                        isOpen = true;
                        dialogWindow.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// 粘贴事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // 确保粘贴数据是文本
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                // Only the Text format is read. Non-text pastes never reach the view model.
                string pastedText = (string)e.DataObject.GetData(DataFormats.Text);
                // Empty text returns without cancelling the command. The same applies when
                // DataContext is not the view model or its OnPaste returns false: in those cases
                // the default paste goes into the field unchanged.
                if (string.IsNullOrEmpty(pastedText))
                {
                    return;
                }
                // 检查数据是否完整
                if (base.DataContext is CloudServerControlVM cloudServerVM
                    && cloudServerVM.OnPaste(pastedText))
                {
                    // 阻止默认粘贴行为
                    e.CancelCommand();
                    // 停止进一步处理
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Loaded shows nothing by itself. It assigns AfterInitAction, so the clipboard check runs
        /// whenever the view model invokes that delegate. Each Loaded replaces the previous
        /// delegate rather than adding another, and nothing is registered if DataContext is not a
        /// CloudServerControlVM at that point.
        /// </summary>
        private void LifecycleUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (base.DataContext is CloudServerControlVM cloudServerVM)
            {
                cloudServerVM.AfterInitAction = () =>
                {
                    // 获取剪贴板文本
                    string pastedText = string.Empty;
                    if (Clipboard.ContainsText())
                    {
                        try
                        {
                            pastedText = Clipboard.GetText();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"获取剪贴板内容失败: {ex.Message}");
                        }
                    }
                    if (string.IsNullOrEmpty(pastedText))
                    {
                        return;
                    }
                    // 检查数据是否完整
                    if (cloudServerVM.CheckPasteData(pastedText))
                    {
                        // Same flow as the activation path, with a different constructor argument.
                        // Because it shares isOpen, only one of the two prompts can be open at a
                        // time.
                        DialogWindow dialogWindow = new DialogWindow(true);
                        if (dialogWindow.DataContext is DialogBoxViewModel dialogViewModel)
                        {
                            dialogViewModel.SetDialogType(Common.Enum.DialogType.Notice, string.Empty);
                            dialogViewModel.Content = ResourceDictionaryManager.GetResource("Control_CloudServerPaste");
                            dialogViewModel.TipsVisibility = Visibility.Visible;
                            dialogViewModel.ConfirmCallback = () =>
                            {
                                cloudServerVM.OnPaste(pastedText);
                                Clipboard.Clear();
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // 隐藏错误提示
                                    UserNameCheckTips.IsOpen = false;
                                    PasswordBoxCheckTips.IsOpen = false;
                                }));
                                isOpen = false;
                            };
                            dialogViewModel.CancelCallback = () =>
                            {
                                Clipboard.Clear();
                                isOpen = false;
                            };
                            if (!isOpen)
                            {
                                isOpen = true;
                                dialogWindow.ShowDialog();
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Marking the preview event handled stops Ctrl+C, Shift+Insert and Ctrl+X from reaching
        /// the box. The modifier test is a bit mask, so Ctrl+Shift+C is blocked too.
        /// </summary>
        private void ConfirmPasswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }
    }
}
