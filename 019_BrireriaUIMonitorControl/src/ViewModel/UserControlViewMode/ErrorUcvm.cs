/*
 * Tracks the state of a load-or-retry panel: one image and one error text, each with its own
 * visibility. Callers drive it through SetWorking, then SetSuccess or SetFail. The last two report
 * the outcome through OnCompleteAction, and the bound RefreshCommand hands retries back to the
 * caller through RetryAction.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Composite.Presentation.Commands;

using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Visibility = System.Windows.Visibility;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class ErrorUcvm : LifecycleViewModelBase
    {
        #region Params
        /// <summary>
        /// Expression-bodied, so each read looks the resource up again instead of caching it;
        /// SetFail shows this image as the retry prompt.
        /// </summary>
        private ImageSource _refreshImage => ResourceDictionaryManager.GetResourceObj<ImageSource>("RefreshImage");
        private ImageSource _refreshingImage => ResourceDictionaryManager.GetResourceObj<ImageSource>("RefreshingImage");
        private Visibility _imgaeVisible = Visibility.Collapsed;
        /// <summary>
        /// Starts as the refreshing image, so the image shows the in-progress look if it is made
        /// visible before any Set call.
        /// </summary>
        private ImageSource _stateImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("RefreshingImage");
        private Visibility _errorVisible = Visibility.Collapsed;
        private ICommand _refreshCommand;
        public Action<bool> OnCompleteAction;
        /// <summary>
        /// 图片状态
        /// </summary>
        public Visibility ImgaeVisible
        {
            get => _imgaeVisible;
            set => SetProperty(ref _imgaeVisible, value);
        }
        /// <summary>
        /// 图片状态
        /// </summary>
        public ImageSource StateImage
        {
            get => _stateImage;
            set => SetProperty(ref _stateImage, value);
        }
        /// <summary>
        /// 错误文本
        /// </summary>
        public Visibility ErrorVisible
        {
            get => _errorVisible;
            set => SetProperty(ref _errorVisible, value);
        }

        /// <summary>
        /// 刷新动作
        /// </summary>
        public Action RetryAction { get; set; }

        #endregion

        #region Commands
        /// <summary>
        /// Created once on first read and always executable. It only invokes RetryAction, so the
        /// caller must set that, and must call SetWorking itself if the busy image should show.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??= new DelegateCommand<object>(AgainCommand, arg => true);
        #endregion

        #region Commands-methods
        /// <summary>
        /// Leaves ErrorVisible as it is, so after a failure the error text stays visible while the
        /// retry runs.
        /// </summary>
        public void SetWorking()
        {
            StateImage = _refreshingImage;
            ImgaeVisible = Visibility.Visible;
        }

        public void SetSuccess()
        {
            ErrorVisible = Visibility.Collapsed;
            ImgaeVisible = Visibility.Collapsed;
            OnCompleteAction?.Invoke(true);
        }

        public void SetFail()
        {
            ErrorVisible = Visibility.Visible;
            StateImage = _refreshImage;
            ImgaeVisible = Visibility.Visible;
            OnCompleteAction?.Invoke(false);
        }
        /// <summary>
        /// 刷新功能
        /// </summary>
        /// <param name="obj"></param>
        private void AgainCommand(object obj)
        {
            //刷新当前所在界面。
            RetryAction?.Invoke();
        }
        #endregion



    }
}
