/*
 * A toast-style result box that shows a message in one of three looks: loading, success or
 * failure. The constructor stores an optional detail callback and then calls SetUpStatus, which
 * takes images and brushes from the shared resource dictionary by key. ShowResult and ShowLoading
 * run their work on the application dispatcher: directly when the caller is already on that
 * thread, and through a blocking Invoke otherwise. Clicking the detail text runs the stored
 * callback and then calls Hide.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brireria.UI.Common.Enum;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// BatchOperationResultBox.xaml 的交互逻辑
    /// </summary>
    public partial class BatchOperationResultBox : UserControl
    {
        /// <summary>
        /// Callback run when the detail text is clicked. The constructor sets it and ShowResult
        /// replaces it. In the Failed look, whether it is null decides whether the detail text is
        /// shown.
        /// </summary>
        private Action _detailAction;
        public enum OperationStatus
        {
            Loading,
            Success,
            Failed
        }

        /// <summary>
        /// The callback must be stored before SetUpStatus runs, because the Failed branch reads it
        /// to decide whether the detail text is visible.
        /// </summary>
        public BatchOperationResultBox(string tipMessage, OperationStatus status, Action detailAction = null, int second = 2)
        {
            InitializeComponent();
            _detailAction = detailAction;
            SetUpStatus(status, tipMessage);
        }

        /// <summary>
        /// Each branch fills one of the two images and collapses the other. Loading fills
        /// ImageLoading and hides Image; Success and Failed fill Image and hide ImageLoading. Only
        /// the Loading branch sets the message foreground, so the result looks keep whatever
        /// foreground the text already had.
        /// </summary>
        private void SetUpStatus(OperationStatus status, string tipMessage)
        {
            txtMessage.Text = tipMessage;
            switch (status)
            {
                case OperationStatus.Loading:
                    ImageLoading.Source= ResourceDictionaryManager.GetResourceObj<ImageSource>("RotateLoading_DrawingImage");
                    Image.Visibility = Visibility.Collapsed;
                    ResultTip.Background = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor6");
                    ResultTip.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor1");
                    txtMessage.Foreground = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("TextColor1");
                    txtDetail.Visibility= Visibility.Collapsed;
                    break;
                case OperationStatus.Success:
                    Image.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Common_DrawingSuccessImage");
                    ImageLoading.Visibility = Visibility.Collapsed;
                    ResultTip.Background = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor6");
                    ResultTip.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor5");
                    txtDetail.Visibility = Visibility.Collapsed;
                    break;
                case OperationStatus.Failed:
                    // The detail text appears only on failure and only when a callback exists, so
                    // a failed box with no callback shows just the message.
                    if (_detailAction != null)
                    {
                        txtDetail.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtDetail.Visibility = Visibility.Collapsed;
                    }
                    ImageLoading.Visibility = Visibility.Collapsed;
                    Image.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Common_DrawingErrorImage");
                    ResultTip.Background = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DangerColor6");
                    ResultTip.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DangerColor1");
                    break;
            }
        }

        /// <summary>
        /// Parameterless form: the look stays as the XAML defines it and no callback is set.
        /// </summary>
        public BatchOperationResultBox()
        {
            InitializeComponent();
        }


        private void Hide()
        {
        }

        /// <summary>
        /// On the UI thread the work runs inline. From another thread, Invoke blocks the caller
        /// until the dispatcher has run it, so in both cases the callback is stored before this
        /// method returns.
        /// </summary>
        public void ShowResult(string tip, ResultType result, Action detailAction = null, int second = 2)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                _detailAction = detailAction;
                ShowMessage(tip, result, second);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _detailAction = detailAction;
                    ShowMessage(tip, result, second);
                });
            }
        }

        /// <summary>
        /// Uses the same thread check as ShowResult, so worker threads can call it.
        /// </summary>
        public void ShowLoading()
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                ShowLoadingMessage();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoadingMessage();
                });
            }
        }

        private void ShowMessage(string tip, ResultType result, int second)
        {
        }

        /// <summary>
        /// Switches the toast to the loading look and keeps the message it shows.
        /// </summary>
        private void ShowLoadingMessage()
        {
            SetUpStatus(OperationStatus.Loading, txtMessage.Text);
        }

        /// <summary>
        /// The callback runs before Hide. When no callback was given, the null-conditional call
        /// skips it and only Hide runs.
        /// </summary>
        private void Detail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 处理点击事件
            _detailAction?.Invoke();
            Hide();
        }
    }
}
