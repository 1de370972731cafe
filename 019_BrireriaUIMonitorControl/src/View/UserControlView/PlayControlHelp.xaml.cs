/*
 * Shows a help image that matches the current application language and replaces it whenever the
 * language changes. HelpImg stores the image through SetProperty, which raises PropertyChanged so
 * bindings refresh. The image is looked up by the key "playControlHelp_" plus the lowercased
 * language name. The constructor loads the image and then subscribes to
 * CommonAppConfig.AppLanguageChanged. Both button handlers close the window.
 */
using Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// PlayControlHelp.xaml 的交互逻辑
    /// </summary>
    public partial class PlayControlHelp : Window, INotifyPropertyChanged
    {

        private ImageSource _helpImg;

        public ImageSource HelpImg
        {
            set
            {
                this.SetProperty(ref _helpImg, value);
            }
            get
            {
                return this._helpImg;
            }
        }


        #region 属性管理
        public event PropertyChangedEventHandler PropertyChanged;

        //设置属性支持通知
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // When the new value equals the stored one, nothing changes, no event is raised and
            // the method returns false.
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
            backingStore = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        //使属性支持通知
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new(propertyName));
        }
        #endregion

        public PlayControlHelp()
        {
            InitializeComponent();
            string s = CommonAppConfig.AppCurrentLanguage.ToString();
            // For example, a language value named English would look up the key
            // "playControlHelp_english".
            HelpImg = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("playControlHelp_" + s.ToLower());
            // Removing the handler before adding it means this instance is subscribed at most
            // once.
            CommonAppConfig.AppLanguageChanged -= LangChanged;
            CommonAppConfig.AppLanguageChanged += LangChanged;
        }

        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                // If the lookup throws, the error is logged and HelpImg keeps its previous image.
                HelpImg = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("playControlHelp_" + e.ToString().ToLower());
            }
            catch (Exception ex)
            {
                Base.Log.NLogHelper.LogError($"多语言异常", ex);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
