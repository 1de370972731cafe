/*
 * Main-window view model that prepares the application on load and serves the menu and toolbar
 * commands. OnLoaded applies the language, then the theme, then registers the main window routes.
 * If the database is being set up for the first time, it starts a background data migration and
 * shows the upgrade page as home; otherwise the main page is home. Outside OEM builds it then
 * starts an update check that re-arms itself with a one-shot timer. The flags for the encryption,
 * SDK and protocol-switching menus follow the selected device tree item and that device's
 * "DeviceStatusChanged"+SN messages, both tracked through oldDeviceTreeItemModel.
 */
using brireria.Core.Device.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using SixLabors.ImageSharp.Formats.Gif;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.DB;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.Navigation;
using Brireria.Base.FrameRouter.Service;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model;
using Brireria.Bll.Model.CheckUpdate;
using Brireria.Bll.Model.Device;
using Brireria.Bll.OldVersionUpgrade;
using Brireria.Bll.Software.CheckUpdate;
using Brireria.Core.CommonConfig.Config;
using Brireria.Core.CommonConfig.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.RSS;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.View.Configuration;
using Brireria.UI.Device.ViewModel.Configuration;
using Brireria.UI.Program.Helper;
using Brireria.UI.Resource.Theme;
using Brireria.UI.Toolsmenu.View;
using Brireria.UI.Toolsmenu.View.Help.CheckUpdate;
using SixLabors.ImageSharp.Metadata;

namespace Main
{
    /// <summary>
    /// Overrides OnTreeItemSelectChanged from the base class to follow the device tree selection.
    /// Most other members are command handlers that open dialogs or change app-wide settings stored
    /// in CommonAppConfig and CommonConfigSp.
    /// </summary>
    public class MainWindowViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Backing field for Title; the constructor fills it from CommonAppConfig.AppName.
        /// </summary>
        private string _title;

        /// <summary>
        /// 设备当前工作模式
        /// </summary>
        private AppWorkModel _appCurrentWorkModel = CommonAppConfig.AppCurrentWorkModel;

        /// <summary>
        /// 是否支持加密
        /// </summary>
        private bool _isSupportEncryption;

        /// <summary>
        /// 是否支持SDK
        /// </summary>
        private bool _isSupportPublicSDK;

        /// <summary>
        /// 是否支持切换协议
        /// </summary>
        private bool _isSupportSwitchingProtocol;

        /// <summary>
        /// 是否为高级登录
        /// </summary>
        private bool _isHighLevelLogin;

        /// <summary>
        /// Holds the tree item last passed to OnTreeItemSelectChanged. After each selection it is
        /// the current item, not the previous one. It serves two roles: unsubscribing that device's
        /// status key on the next selection, and letting OnDeviceStatusChanged recompute the menu
        /// flags.
        /// </summary>
        private Brireria.Bll.Model.Device.TreeItemModel oldDeviceTreeItemModel;
        /// <summary>
        /// Both flags start true. OldVersionUpagrde turns them off while the data migration runs
        /// and turns them back on in its completion callback.
        /// </summary>
        private bool _toolBarIsEnabled = true;
        private bool _closebtnIsEnabled = true;

        public MainWindowViewModel() : base(true)
        {
            _title = CommonAppConfig.AppName;
            // This channel carries both the cancellation that OnHighLevelLogin publishes and
            // messages from other publishers. This instance therefore also receives its own false
            // message, which sets IsHighLevelLogin to the value it already has.
            MessageCenter.Instance.Subscribe("IsHighLevelLoginMessage",
                OnIsHighLevelLoginMessage, false);
        }

        private void OnIsHighLevelLoginMessage(object? sender, MessageEventArgs e)
        {
            var data = e.Data;
            // Only a boolean payload changes the flag; any other payload, including null, is
            // ignored.
            if (data is bool)
            {
                var isHighLevelLogin = (bool)data;
                IsHighLevelLogin = isHighLevelLogin;
            }
        }

        /// <summary>
        /// 语言类型
        /// </summary>
        private LanguageType _currentLang = CommonAppConfig.AppCurrentLanguage;

		/// <summary>
		/// The order matters here: language, then theme, then route registration, then the choice
		/// of home route, then the OEM flags and update check. Both CheckUpdate and
		/// checkOEMUserHelp read IsOEM, so it must be set before they run.
		/// </summary>
		public override void OnLoaded()
		{
			base.OnLoaded();
            InitLang();
			//初始化主题
			var appCurThemeType = CommonConfigSp.GetInstance().GetCurAppTheme();
			// When no theme has been saved, the app falls back to Dark.
			AppCurrentThemeType = appCurThemeType ?? AppThemeType.Dark;
			// A failure while applying the theme is only logged, and loading continues with the
			// routes.
			try
			{
				//初始化主题
                CommonAppConfig.UpdateCurrentThemeType(AppCurrentThemeType);
                AppThemeManager.ChangeTheme(CommonAppConfig.AppCurrentThemeType);
			}
			catch (Exception e)
			{
				NLogHelper.LogError("init ChangeTheme error", e);
			}

			// The null-conditional calls mean that if MainWindowRouter is null, registration and
			// the home route choice are both skipped without an error.
			RouterManager.Instance.MainWindowRouter?.RegisterRoute(MainRouterName.MainPage, typeof(View.MainPage));
			RouterManager.Instance.MainWindowRouter?.RegisterRoute(MainRouterName.SelfUpgradePage, typeof(View.SelfUpgradePage));
			RouterManager.Instance.MainWindowRouter?.RegisterRoute(MainRouterName.UpgradeConfigPage, typeof(ConfigurationPage));

			// OldVersionUpagrde returns true as soon as the migration has been started, not when
			// it has finished. The upgrade page is home until the completion callback switches
			// home to MainPage.
			if (OldVersionUpagrde())
			{
				//如果进行了旧版本数据迁移，加载更新引导界面
				RouterManager.Instance.MainWindowRouter?.SetHomeRoute(MainRouterName.SelfUpgradePage);
                AppThemeManager.ChangeTheme(CommonAppConfig.AppCurrentThemeType);
            }
            else
			{
				//加载主界面
				RouterManager.Instance.MainWindowRouter?.SetHomeRoute(MainRouterName.MainPage);
			}


			IsOEM = CommonAppConfig.IsOEM;
			IsCloseAPPStore = CommonAppConfig.IsCloseAppStore;
			// Automatic update checks run only in non-OEM builds.
			if (!IsOEM)
			{
				CheckUpdate();
			}
			// This call does nothing outside OEM builds, so IsCloseUserHelp keeps its default
			// false there.
			checkOEMUserHelp();

		}

		/// <summary>
		/// Picks the manual folder from the current language: ZH uses help\zh-cn, JP uses help\jp,
		/// and every other language uses help\en. IsCloseUserHelp is set true when that PDF is
		/// missing and false when it exists. For example, with FR the check is against StartupPath
		/// + help\en\UserManual.pdf. UpdateLanguage calls this again after every language switch.
		/// </summary>
		private void checkOEMUserHelp()
		{
			//OEM用户帮助检测
			if (IsOEM)
			{
				string lang= CommonAppConfig.AppCurrentLanguage.ToString();
				if (lang == "ZH")
				{
					var helpPath = System.Windows.Forms.Application.StartupPath + @"help\zh-cn\UserManual.pdf";
					//检查用户帮助文档是否存在
					if (!File.Exists(helpPath))
					{
                        IsCloseUserHelp = true;
                        NLogHelper.LogInfo("没有找到帮助文档"+lang);
                    }
                    else
					{
						IsCloseUserHelp = false;
					}
				}
				else if (lang == "JP")
				{
					var helpPath = System.Windows.Forms.Application.StartupPath + @"help\jp\UserManual.pdf";
					//检查用户帮助文档是否存在
					if (!File.Exists(helpPath))
					{
						IsCloseUserHelp = true;
						NLogHelper.LogInfo("没有找到帮助文档" + lang);
					}
					else
					{
						IsCloseUserHelp = false;
					}
				}
				else
				{
					string helpPath = System.Windows.Forms.Application.StartupPath + @"help\en\UserManual.pdf";
					//检查用户帮助文档是否存在
					if (!File.Exists(helpPath))
					{
						IsCloseUserHelp = true;
						NLogHelper.LogInfo("没有找到帮助文档" + lang);
					}
					else
					{
						IsCloseUserHelp = false;
					}
				}
			}
		}

		public override void OnUnLoad()
        {
			base.OnUnLoad();
            // The key is built from SelectedTreeItemModel's SN. With no selection the null SN adds
            // nothing, so the key is just "DeviceStatusChanged".
            MessageCenter.Instance.Unsubscribe(
                "DeviceStatusChanged" + SelectedTreeItemModel?.SN, OnDeviceStatusChanged);
        }

        #region properties

        /// <summary>
        /// 主Title
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool ToolBarIsEnabled
        {
            get => _toolBarIsEnabled;
            set => SetProperty(ref _toolBarIsEnabled, value);
        }
		public bool ClosebtnIsEnabled
		{
			get => _closebtnIsEnabled;
			set => SetProperty(ref _closebtnIsEnabled, value);
		}

		#endregion

		#region 旧版本升级

		//检查是否进行了数据库迁移
		private bool OldVersionUpagrde()
        {
			var isGetSuccess = SharePreference.GetInstance().TryGetValue(DataMigrationService.DB_UPGRADE, out string dbUpgrade);
			NLogHelper.LogInfo(LogModuleType.ProgramWrite, $"OldVersionUpagrde isGetSuccess={isGetSuccess}");
			NLogHelper.LogInfo(LogModuleType.ProgramWrite, $"NvDbManager.Instance.IsFirstInit={NvDbManager.Instance.IsFirstInit}");
            // The decision rests only on NvDbManager.Instance.IsFirstInit. When it is false, no
            // migration runs and the caller shows MainPage.
            if (NvDbManager.Instance.IsFirstInit)
			{
				// The toolbar and close button are disabled before the task starts, so they stay
				// unusable until the completion delegate below re-enables them.
				ToolBarIsEnabled = false;
				ClosebtnIsEnabled = false;
				// The first delegate runs DbUpgrade with the request value null. The second
				// delegate runs after it to restore the UI.
				TaskAsyncHelper.RunWithParam<object, object>(req =>
				{
					// DbUpgrade receives three callbacks. CheckIsNetworkPath decides whether a
					// record is kept. SetMetadata rewrites a record's preview and metadata to the
					// new format. ImportMedia registers a media file.
					DataMigrationService.Instance.DbUpgrade(CheckIsNetworkPath, SetMetadata, ImportMedia);
					return null;
				}, null,
				res =>
				{
					ToolBarIsEnabled = true;
					ClosebtnIsEnabled=true;
					// isClearCache: true replaces the SelfUpgradePage home that OnLoaded set while
					// the migration was running.
					RouterManager.Instance.MainWindowRouter?.SetHomeRoute(MainRouterName.MainPage,isClearCache:true);
				});
				return true;
			}
			NLogHelper.LogInfo(LogModuleType.NormalLog, "已升级过");
			return false;
        }

        /// <summary>
        /// 修正换格式的模版数据，根据需要添加代码
        /// </summary>
        /// <param name="oldDbWidgetData"></param>
        private static void SetMetadata(WidgetData oldDbWidgetData)
        {
            // A record whose Type string does not parse into MediaTypeEnum is left completely
            // untouched, including ShowPic.
            if (!Enum.TryParse<MediaTypeEnum>(oldDbWidgetData.Type, out var mediaType))
            {
                return;
            }
            // The default preview is the old icon. The picture/video/GIF, OfficeControl and
            // COUNT_DOWNER cases overwrite it below.
            oldDbWidgetData.ShowPic = oldDbWidgetData.IconSource;
            switch (mediaType)
            {
                //图片，视频，GIF 占位图改为 jpg
                case MediaTypeEnum.PICTURE or MediaTypeEnum.VIDEO  or MediaTypeEnum.GIF:
                    // The preview is the media thumbnail named after the source file with a .jpg
                    // extension. For example, a DataSource of "...\clip.mp4" gives previewFileName
                    // "clip" and the thumbnail path for "clip.jpg".
                    var previewFileName = Path.GetFileNameWithoutExtension(oldDbWidgetData.DataSource);
                    oldDbWidgetData.ShowPic = oldDbWidgetData.ShowPic = CommonFolderHelper.GetMediasThumbnailPath(previewFileName + ".jpg");
                    break;
                case MediaTypeEnum.RT_MEDIA:
                    // Here and in most cases below, the result of GetMetadata<T> is discarded and
                    // the call is kept for its effect on the record. The OfficeControl and
                    // COUNT_DOWNER cases read Metadata back as the typed object right after the
                    // call.
                    _ = oldDbWidgetData.GetMetadata<RealTimeMediaInfo>();
                    break;
                case MediaTypeEnum.SIMPLE_WEATHER:
                    _ = oldDbWidgetData.GetMetadata<WeatherMediaInfo>();
                    break;
                case MediaTypeEnum.RICH_TEXT:
                    var richTextInfo = oldDbWidgetData.GetMetadata<RichTextInfo>();
                    if (richTextInfo != null)
                    {
                        // Rebuilds richTextInfo from its stored RichText before the duration fix
                        // below reads its Content.
                        new RichTextInfoAndFlowDocConverter().ConvertToRichTextInfo(richTextInfo.RichText, richTextInfo, false);
                        // Page-switch duration is multiplied by 1000, so 5 becomes 5000. Running
                        // the same record through this again would multiply it a second time.
                        if (richTextInfo.Type == SwitchingType.PAGE_SWITCH)
                        {
                            //之前是秒，现改为ms
                            richTextInfo.Content.DisplayStyle.PageSwitchAttributes.RemainDuration =
                                richTextInfo.Content.DisplayStyle.PageSwitchAttributes.RemainDuration * 1000;
                        }
                    }
                    break;
                case MediaTypeEnum.OfficeControl:
                    _ = oldDbWidgetData.GetMetadata<OfficeData>();
                    // Applies the same seconds-to-milliseconds scaling to OnePageDuration, so 10
                    // becomes 10000, and takes the preview from the office data.
                    if (oldDbWidgetData.Metadata is OfficeData od)
                    {
                        //之前是秒，现改为ms
                        od.OnePageDuration = od.OnePageDuration * 1000;
						oldDbWidgetData.ShowPic = od.GetShowPic();
					}
                    break;
                case MediaTypeEnum.COLORFUL_TEXT:
                    _ = oldDbWidgetData.GetMetadata<ColorfulTextMediaInfo>();
                    break;
                case MediaTypeEnum.STREAM_MEDIA:
                    _ = oldDbWidgetData.GetMetadata<SteamMediaData>();
                    break;
                case MediaTypeEnum.SIMPLE_RSS:
                    _ = oldDbWidgetData.GetMetadata<RssMediaInfo>();
                    break;
                case MediaTypeEnum.TABLE:
                    _ = oldDbWidgetData.GetMetadata<TableInfo>();
                    break;
                case MediaTypeEnum.DATABASE:
                    _ = oldDbWidgetData.GetMetadata<DataBaseInfos>();
                    break;
                case MediaTypeEnum.ANALOG_CLOCK:
                    _ = oldDbWidgetData.GetMetadata<AnalogClock>();
                    break;
                case MediaTypeEnum.DIGITAL_CLOCK:
                    _ = oldDbWidgetData.GetMetadata<DigitalClock>();
                    break;
                case MediaTypeEnum.COUNT_DOWNER:
                    _ = oldDbWidgetData.GetMetadata<TimerMedia>();
                    if (oldDbWidgetData.Metadata is TimerMedia timerDatas)
                    {
						// Countdown records take their preview from the timer data rather than
						// from the icon.
						oldDbWidgetData.ShowPic = timerDatas.GetShowPic();
					}
					break;
				//新增媒体类型时，如果视频预览和源文件地址在一起，需要写这里，重新设置图片地址
			}
            // A Metadata object whose ToString() yields the text "null" is replaced with a real
            // null reference.
            if (oldDbWidgetData.Metadata?.ToString() == "null")
            {
                oldDbWidgetData.Metadata = null;
            }
        }

        /// <summary>
        /// 导入 多媒体文件
        /// </summary>
        /// <param name="url"></param>
        private static void ImportMedia(string url, string dataSource)
        {
            //远程桌面背景图片为空时
            if (string.IsNullOrWhiteSpace(url)) return;
            // The dataSource argument is stored as Md5, and the type is always VIDEO whatever kind
            // of media the url points to.
            ProgramMediaHelper.ImportMediumFileInfo(new DesUnit { Url = url, Md5 = dataSource, Type = MediaTypeEnum.VIDEO.ToString() });
        }

        /// <summary>
        /// 跳过使用网络素材的模版
        /// </summary>
        /// <param name="oldDbWidgetData"></param>
        /// <returns></returns>
        private static bool CheckIsNetworkPath(WidgetData oldDbWidgetData)
        {
            // The return value means "keep this record". Returning false skips the record, which
            // happens when Type does not parse.
            if (!Enum.TryParse<MediaTypeEnum>(oldDbWidgetData.Type, out var mediaType))
            {
                return false;
            }
            switch (mediaType)
            {
                // RT_MEDIA, and every type without a case here, is kept without any path check.
                case MediaTypeEnum.RT_MEDIA:
                    break;
                case MediaTypeEnum.PICTURE:
                    if (FileHelper.IsNetworkPath(oldDbWidgetData.OriginalDataSource))
                    {
                        return false;
                    }
                    break;
                case MediaTypeEnum.VIDEO:
                    if (FileHelper.IsNetworkPath(oldDbWidgetData.OriginalDataSource))
                    {
                        return false;
                    }
                    _ = oldDbWidgetData.GetMetadata<VideoMediaData>();
                    break;
                case MediaTypeEnum.GIF:
                    if (FileHelper.IsNetworkPath(oldDbWidgetData.OriginalDataSource))
                    {
                        return false;
                    }
                    _ = oldDbWidgetData.GetMetadata<GifMetadata>();
                    break;
                //判断是否使用网络素材媒介,添加新媒体类型后，检查此方法
            }

            // Reached by any parsed type that was not rejected. Video and GIF records also have
            // their metadata read as VideoMediaData or GifMetadata on the way.
            return true;
        }
        #endregion

        #region 调试器打开

        /// <summary>
        /// 进入调试窗口
        /// </summary>
        public ICommand OpenDebugCommand => new DelegateCommand<object>(OnOpenDebug, arg => true);

        /// <summary>
        /// OpenDebugCommand's getter builds a new DelegateCommand on each access. Its can-execute
        /// check always returns true, as with the other commands in this class.
        /// </summary>
        public void OnOpenDebug(object obj)
        {
            ShowDebugWindow();
        }

        public void ShowDebugWindow()
        {
            // The tracking event is recorded before navigation. If MainBasePageRouter is null, the
            // navigation is skipped.
            TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.DebugTool, () =>
                TrackingPointBuilder.BuildDebugToolProperties());

            NLogHelper.LogDebug("调试窗口打开");

            RouterManager.Instance.MainBasePageRouter?.NavigateTo(MainBasePageRouterName.DebugToolsPage);
        }
        #endregion

        #region 加密
        /// <summary>
        /// 是否支持加密
        /// </summary>
        public bool IsSupportEncryption
        {
            get => _isSupportEncryption;
            set => SetProperty(ref _isSupportEncryption, value);
        }

        /// <summary>
        /// Holds the encryption window last opened by OnOpenEncryption; it is null until the first
        /// open.
        /// </summary>
        public Brireria.UI.Toolsmenu.View.Encryption? Encryption { get; set; } = null;

        /// <summary>
        /// 加密加载
        /// </summary>
        public ICommand OpenEncryptionCommand => new DelegateCommand<object>(OnOpenEncryption, arg => true);


        /// <summary>
        /// Always ends with a fresh window. When there is no window or it is hidden, a new one is
        /// created. When one is visible, it is hidden and then replaced. ShowDialog blocks until
        /// the user closes the dialog.
        /// </summary>
        public void OnOpenEncryption(object obj)
        {
            if (Encryption == null || !Encryption.IsVisible)
            {
                Encryption = new Brireria.UI.Toolsmenu.View.Encryption();
            }
            else
                if (Encryption.IsVisible)
            {
                Encryption.Hide();
                Encryption = new Brireria.UI.Toolsmenu.View.Encryption();
            }
            Encryption.Owner = Application.Current.MainWindow;
            Encryption.ShowDialog();
        }


        #endregion


        #region public sdk
        /// <summary>
        /// 是否支持 public sdk
        /// </summary>
        public bool IsSupportPublicSDK
        {
            get => _isSupportPublicSDK;
            set => SetProperty(ref _isSupportPublicSDK, value);
        }

        /// <summary>
        /// Holds the SDK window last opened by OnOpenPublicSDK; it is null until the first open.
        /// </summary>
        public PublicSDK? PublicSDK { get; set; } = null;

        /// <summary>
        /// SDK加载
        /// </summary>
        public ICommand OpenPublicSDKCommand => new DelegateCommand<object>(OnOpenPublicSDK, arg => true);


        /// <summary>
        /// Follows the same replace-then-show-modally pattern as OnOpenEncryption, with Owner set
        /// so the dialog stays on top of the main window.
        /// </summary>
        public void OnOpenPublicSDK(object obj)
        {
            if (PublicSDK == null || !PublicSDK.IsVisible)
            {
                PublicSDK = new PublicSDK();
            }
            else
            {
                PublicSDK.Hide();
                PublicSDK = new PublicSDK();
            }
            PublicSDK.Owner = Application.Current.MainWindow;
            PublicSDK.ShowDialog();
        }
        #endregion


        #region Switching Protocol
        /// <summary>
        /// 是否支持切换协议
        /// </summary>
        public bool IsSupportSwitchingProtocol
        {
            get => _isSupportSwitchingProtocol;
            set => SetProperty(ref _isSupportSwitchingProtocol, value);
        }

        /// <summary>
        /// Holds the protocol-switching window last opened by OnOpenSwitchingProtocol; it is null
        /// until the first open.
        /// </summary>
        public SwitchingProtocol? SwitchingProtocol { get; set; } = null;

        /// <summary>
        /// 切换协议加载
        /// </summary>
        public ICommand OpenSwitchingProtocolCommand => new DelegateCommand<object>(OnOpenSwitchingProtocol, arg => true);


        /// <summary>
        /// Follows the same replace-then-show-modally pattern as OnOpenEncryption.
        /// </summary>
        public void OnOpenSwitchingProtocol(object obj)
        {
            if (SwitchingProtocol == null || !SwitchingProtocol.IsVisible)
            {
                SwitchingProtocol = new SwitchingProtocol();
            }
            else
            {
                SwitchingProtocol.Hide();
                SwitchingProtocol = new SwitchingProtocol();
            }
            SwitchingProtocol.Owner = Application.Current.MainWindow;
            SwitchingProtocol.ShowDialog();
        }
        #endregion

        #region 高级登录

        public bool IsHighLevelLogin
        {
            get => _isHighLevelLogin;
            set => SetProperty(ref _isHighLevelLogin, value);
        }

        /// <summary>
        /// 高级登录Command
        /// </summary>
        public ICommand HighLevelLoginCommand => new DelegateCommand<object>(OnHighLevelLogin, arg => true);

        /// <summary>
        /// 高级登录方法
        /// </summary>
        /// <param name="obj"></param>
        private void OnHighLevelLogin(object obj)
        {
            // The command parameter must read as "true" or "false"; bool.TryParse ignores case.
            // Any other text does nothing, and no tracking event is recorded.
            if (bool.TryParse(obj.ToString(), out var value))
            {
                if (value)
                {
                    // The flag is set only when the login dialog returns true. Cancelling or
                    // closing the dialog keeps the previous value.
                    var highLevelLoginView = new HighLevelLoginView(new HighLoginAuthAction());
                    var result = highLevelLoginView.ShowDialog();
                    if (result == true)
                    {
                        IsHighLevelLogin = true;
                    }
                }
                else
                {
                    // Logging out clears the local flag and CommonAppConfig, then publishes false
                    // so that other subscribers, including this view model's own handler, update.
                    IsHighLevelLogin = false; 
                    CommonAppConfig.IsHighLevelLogin = false;
                    //发出取消高级登录消息
                    MessageCenter.Instance.Publish("IsHighLevelLoginMessage", new MessageEventArgs("IsHighLevelLoginMessage", false), DispatcherPriority.DataBind);
                }

                // Tracking runs for both login and logout, including a login dialog that was
                // cancelled.
                TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.AdvancedLogin, () =>
                    TrackingPointBuilder.BuildAdvancedLoginProperties());
            }
        }
		#endregion

		#region 应用模式更改

		/// <summary>
		/// 当前工作模式
		/// </summary>
		public AppWorkModel AppCurrentWorkModel
        {
            get => _appCurrentWorkModel;
            set => SetProperty(ref _appCurrentWorkModel, value);
        }

        /// <summary>
        /// 工作模式切换
        /// </summary>
        public ICommand WorkModelCommand => new DelegateCommand<object>(OnWorkModelAction, arg => true);

        private void OnWorkModelAction(object obj)
        {
            // The parameter must be a string naming an AppWorkModel member; anything else is
            // ignored. The tracking event uses the mode's display name, and the new mode is then
            // stored both on the property and in CommonAppConfig.
            if (obj is string modelKey && Enum.TryParse<AppWorkModel>(modelKey, out var target))
            {
                TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.WorkModeSwitch, () =>
                    TrackingPointBuilder.BuildWorkModeSwitchProperties(target.GetAppWorkModelName()));
                AppCurrentWorkModel = target;
                //APP当前模式配置更改
                CommonAppConfig.UpdateCurrentWorkModel(target);
            }
        }

        #endregion

        #region 固件升级
        public ICommand UpgradeCommand => new DelegateCommand<object>(OnUpgrade, arg => true);

        /// <summary>
        /// 固件升级
        /// </summary>
        /// <param name="obj"></param>
        private async void OnUpgrade(object obj)
        {
            TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.FirmwareUpdate, () =>
                TrackingPointBuilder.BuildFirmwareUpdateProperties());

            if (RouterManager.Instance.MainWindowRouter != null)
            {
                // The handler is async void, so no caller awaits it. If the page is not a
                // ConfigurationPage whose DataContext is a ConfigurationViewModel, the failure is
                // only logged.
                var page = await RouterManager.Instance.MainWindowRouter.NavigateTo(MainRouterName.UpgradeConfigPage)
                    as ConfigurationPage;
                //判断数据是否加载完成
                if (page == null || page.DataContext is not ConfigurationViewModel)
                {
                    NLogHelper.LogInfo(LogModuleType.ProgramWrite, "配置页面加载失败");
                }
            }
            else
            {
                NLogHelper.LogInfo("MainRouter is null");
            }

        }
        #endregion

        #region 本体高级登录
        /// <summary>
        /// Moves the status subscription from the previously tracked device to the new selection,
        /// then recomputes the three menu flags. Anything other than a TreeDeviceItemModel turns
        /// all three flags off.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (oldDeviceTreeItemModel is TreeDeviceItemModel oldDeviceItem)
            {
                MessageCenter.Instance.Unsubscribe(
                    "DeviceStatusChanged" + oldDeviceItem.DeviceModel.Sn, OnDeviceStatusChanged);
            }
            oldDeviceTreeItemModel = model;
            if (model is TreeDeviceItemModel deviceItemModel)
            {
                // Unsubscribing before subscribing clears any handler already registered under
                // this key, so selecting the same device again starts with one subscription.
                MessageCenter.Instance.Unsubscribe(
                    "DeviceStatusChanged" + deviceItemModel.DeviceModel.Sn, OnDeviceStatusChanged);
                MessageCenter.Instance.Subscribe(
                    "DeviceStatusChanged" + deviceItemModel.DeviceModel.Sn, OnDeviceStatusChanged, false);

                // All three menus appear only for a DPOPlayer that is OnlineLogged, has an
                // SFConfig, and has Traffic.Monitoring_Control set. OnDeviceStatusChanged repeats
                // this exact condition, so the two places must be changed together.
                if (deviceItemModel.DeviceModel != null 
                    && deviceItemModel.DeviceModel.DeviceType == DeviceType.DPOPlayer 
                    && deviceItemModel.DeviceModel.Status == DeviceStatus.OnlineLogged
                    && deviceItemModel.DeviceModel.SFConfig != null
                    && deviceItemModel.DeviceModel.SFConfig.ConfigInfo.Traffic.Monitoring_Control)
                {
                    IsSupportEncryption = true;
                    IsSupportPublicSDK = true;
                    IsSupportSwitchingProtocol = true;
                }
                else 
                {
                    IsSupportEncryption = false;
                    IsSupportPublicSDK = false;
                    IsSupportSwitchingProtocol = false;
                }
            }
            else
            {
                IsSupportEncryption = false;
                IsSupportPublicSDK = false;
                IsSupportSwitchingProtocol = false;
            }
        }

        /// <summary>
        /// The message data is ignored. The handler re-reads the tracked item's DeviceModel and
        /// applies the same rule as OnTreeItemSelectChanged.
        /// </summary>
        private void OnDeviceStatusChanged(object? sender, MessageEventArgs e)
        {
            if (oldDeviceTreeItemModel is TreeDeviceItemModel deviceItemModel)
            {
                NLogHelper.LogDebug("设备状态改变,设置加密、SDK、切换协议菜单可见性");
                if (deviceItemModel.DeviceModel != null
                    && deviceItemModel.DeviceModel.DeviceType == DeviceType.DPOPlayer
                    && deviceItemModel.DeviceModel.Status == DeviceStatus.OnlineLogged
                    && deviceItemModel.DeviceModel.SFConfig != null
                    && deviceItemModel.DeviceModel.SFConfig.ConfigInfo.Traffic.Monitoring_Control)
                {
                    IsSupportEncryption = true;
                    IsSupportPublicSDK = true;
                    IsSupportSwitchingProtocol = true;
                }
                else
                {
                    IsSupportEncryption = false;
                    IsSupportPublicSDK = false;
                    IsSupportSwitchingProtocol = false;
                }
            }
        }

		#endregion

		/// <summary>
		/// 是否为OEM
		/// </summary>
		private bool _isOEM;
        /// <summary>
        /// These are badge flags for the help and check-update menus. CheckUpdate sets both when an
        /// update is found, and OnHelpAction clears only the help badge.
        /// </summary>
        private bool _isShowHelpBad, _isShowCheckUpdateBad;

        public bool IsOEM
        {
            get => _isOEM;
            set => SetProperty(ref _isOEM, value);
        }

        /// <summary>
        /// 根据是否是OEM，去控制控制更新，帮助菜单是否显示小红点
        /// </summary>
        public bool IsShowHelpBad
        {
            get => _isShowHelpBad;
            set => SetProperty(ref _isShowHelpBad, value);
        }

        public bool IsShowCheckUpdateBad
        {
            get => _isShowCheckUpdateBad;
            set => SetProperty(ref _isShowCheckUpdateBad, value);
        }

        /// <summary>
        /// A one-shot timer that runs CheckUpdate again after the number of minutes the update
        /// service returned. It is disposed and replaced on every check.
        /// </summary>
        private Timer? _nextCheckUpdateTimer;
        /// <summary>
        /// Non-null while an update dialog is open. Both ShowUpdateDialog and OnCheckUpdate check
        /// it, so only one such dialog is open at a time.
        /// </summary>
        private CheckUpdateWindow? _checkUpdateWindow;

        /// <summary>
        /// Each call asks the service once, then re-arms the timer from the returned minutes. A
        /// return of 60 runs the next check in 60 minutes. Zero or a negative value stops further
        /// automatic checks. An exception skips the re-arm, which also ends the automatic checks.
        /// </summary>
        private void CheckUpdate()
        {

            // The timer callback runs on a thread-pool thread, and going through ToUiDispatcher
            // here brings the property changes and dialog back onto the UI dispatcher.
            TaskAsyncHelper.ToUiDispatcher(async void () =>
            {
                try
                {
                    int nextMinutes = await CheckUpdateService.Instance.CheckUpdate(result =>
                    {
                        // An update counts as available only when the call succeeded, data is
                        // present, and IsUpdateAvailable reports true for the current VersionCode.
                        if (result.IsSuccess && result.Data != null && result.Data.IsUpdateAvailable(CommonAppConfig.VersionCode))
                        {
                            IsShowCheckUpdateBad = true;
                            IsShowHelpBad = true;
                            // The dialog is queued at Background priority rather than shown inside
                            // the service callback.
                            TaskAsyncHelper.ToUiDispatcher(() =>
                            {
                                ShowUpdateDialog(result);
                            }, true, DispatcherPriority.Background);
                        }
                    });
                    // The previous timer is disposed before a new one is created, so only one
                    // pending check is scheduled at a time.
                    if (_nextCheckUpdateTimer != null)
                    {
                        await _nextCheckUpdateTimer.DisposeAsync();
                        _nextCheckUpdateTimer = null;
                    }
                    if (nextMinutes > 0)
                    {
                        // An infinite period makes the timer fire once. Later checks come only
                        // from the next CheckUpdate arming a new timer.
                        _nextCheckUpdateTimer = new Timer(_ =>
                        {
                            CheckUpdate();
                        }, null, TimeSpan.FromMinutes(nextMinutes), Timeout.InfiniteTimeSpan);
                    }
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.ProgramWrite, "CheckUpdate exception", e);
                }
            }, false, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Does nothing if a dialog is already open. ShowDialog blocks, and the field is cleared
        /// only after the window closes.
        /// </summary>
        private void ShowUpdateDialog(ResultData<CheckUpdateResult> result)
        {
            if (_checkUpdateWindow == null)
            {
                _checkUpdateWindow = new CheckUpdateWindow(result.Data);
                _checkUpdateWindow.ShowDialog();
                _checkUpdateWindow = null;
            }
        }

        #region 检查更新，用户帮助，关于
        public ICommand CheckUpdateCommand => new DelegateCommand<object>(OnCheckUpdate, arg => true);

        private void OnCheckUpdate(object obj)
        {
            // A manual check is ignored while an update dialog, automatic or manual, is already
            // open.
            if (_checkUpdateWindow != null)
            {
                return;
            }
            TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.CheckUpdate, () =>
                TrackingPointBuilder.BuildCheckUpdateProperties());
            // The manual window is given no result data, unlike the automatic path, which passes
            // the service result.
            _checkUpdateWindow = new CheckUpdateWindow(null);
            _checkUpdateWindow.ShowDialog();
            _checkUpdateWindow = null;
        }

        /// <summary>
        /// Clears only the help badge; the check-update badge stays as it was.
        /// </summary>
        public void OnHelpAction()
        {
            IsShowHelpBad = false;
        }

		/// <summary>
		/// 是否关闭用户帮助
		/// </summary>
		private bool _isCloseUserHelp;
		/// <summary>
		/// Set by checkOEMUserHelp in OEM builds when the manual for the current language is
		/// missing.
		/// </summary>
		public bool IsCloseUserHelp
		{
			get => _isCloseUserHelp;
			set => SetProperty(ref _isCloseUserHelp, value);
		}

		public ICommand UserHelpCommand => new DelegateCommand<object>(OnUserHelp, arg => true);

        /// <summary>
        /// Uses the same language-to-folder rule as checkOEMUserHelp. A missing PDF is logged and
        /// nothing opens. UseShellExecute hands the PDF to the program the shell associates with
        /// it.
        /// </summary>
        private void OnUserHelp(object obj)
        {
            TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.UserManual, () =>
                TrackingPointBuilder.BuildUserManualProperties());
            string lang = CommonAppConfig.AppCurrentLanguage.ToString();
            if (lang == "ZH")
            {
                var helpPath = System.Windows.Forms.Application.StartupPath + @"help\zh-cn\UserManual.pdf";
                //检查用户帮助文档是否存在
                if (!File.Exists(helpPath))
                {
                    NLogHelper.LogInfo("没有找到帮助文档" + lang);
                    return;
                }
                Process.Start(new ProcessStartInfo(helpPath) { UseShellExecute = true });
                return;
            }
            else if (lang == "JP")
            {
                var helpPath = System.Windows.Forms.Application.StartupPath + @"help\jp\UserManual.pdf";
                //检查用户帮助文档是否存在
                if (!File.Exists(helpPath))
                {
                    NLogHelper.LogInfo("没有找到帮助文档" + lang);
                    return;
                }
                Process.Start(new ProcessStartInfo(helpPath) { UseShellExecute = true });
                return;
            }
            else
            { 
                string helpPath = System.Windows.Forms.Application.StartupPath + @"help\en\UserManual.pdf";
                //检查用户帮助文档是否存在
                if (!File.Exists(helpPath))
                {
                    NLogHelper.LogInfo("没有找到帮助文档" + lang);
                    return;
                }
                Process.Start(new ProcessStartInfo(helpPath) { UseShellExecute = true });
                return;
            }

        }

		/// <summary>
		/// 是否关闭APPStore
		/// </summary>
		private bool _isCloseAPPStore;
		public bool IsCloseAPPStore
		{
			get => _isCloseAPPStore;
			set => SetProperty(ref _isCloseAPPStore, value);
		}
		public ICommand ShowAboutWnd => new DelegateCommand<object>(OnShowAboutWnd, arg => true);
        /// <summary>
        /// Records the AboutUs tracking event, then shows a window owned by the main window
        /// modally.
        /// </summary>
        public void OnShowAboutWnd(object obj)
        {
            TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.AboutUs, () =>
                TrackingPointBuilder.BuildAboutUsProperties());
            var aboutWnd = new Window();
            aboutWnd.Owner = Application.Current.MainWindow;
            aboutWnd.ShowDialog();
		}

        #endregion


        #region Theme

        /// <summary>
        /// 当前主题
        /// </summary>
        private AppThemeType _appCurrentThemeType = CommonAppConfig.AppCurrentThemeType;

        public AppThemeType AppCurrentThemeType
        {
            get => _appCurrentThemeType;
            set => SetProperty(ref _appCurrentThemeType, value);
        }

        public ICommand AppThemeChangeCommand => new DelegateCommand<object>(OnAppThemeChangeAction, arg => true);

        /// <summary>
        /// The parameter must be a string naming an AppThemeType member. The steps run in order:
        /// tracking, BeforeChanged, applying the theme, the property, the config, the stored
        /// setting, the "appThemeChanged" message, and AfterChanged. An exception stops the
        /// remaining steps, so a failed ChangeTheme leaves the property and stored theme unchanged.
        /// </summary>
        private void OnAppThemeChangeAction(object obj)
        {
            if (obj is string modelKey && Enum.TryParse<AppThemeType>(modelKey, out var target))
            {
				try
				{
					// The tracking label is the light-mode text for Light and the dark-mode text
					// for every other value.
					string appearance = target == AppThemeType.Light ? "浅色模式" : "深色模式";
					TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.AppearanceSwitch, () =>
						TrackingPointBuilder.BuildAppearanceSwitchProperties(appearance));
                    CommonAppConfig.BeforeChanged(target);
					AppThemeManager.ChangeTheme(target);
					AppCurrentThemeType = target;
					//APP当前主题配置更改
					CommonAppConfig.UpdateCurrentThemeType(target);
                    CommonConfigSp.GetInstance().UpdateCurAppTheme(target);

                    MessageCenter.Instance.Publish(this,new MessageEventArgs("appThemeChanged", target), DispatcherPriority.DataBind);
                    CommonAppConfig.AfterChanged(target);
				}
				catch (Exception e)
				{
					NLogHelper.LogError("OnAppThemeChangeAction error", e);
				}

			}
        }

        #endregion

        #region 语言
        /// <summary>
        /// 修改应用程序的语言
        /// </summary>
        public LanguageType CurrentLang
        {
            get { return _currentLang; }
            // Unlike the SetProperty-based properties, this raises the change notification on
            // every assignment, even when the value is the same.
            set
            {
                _currentLang = value;
                RaisePropertyChanged("CurrentLang");
            }
        }

        public ICommand LangCommand => new DelegateCommand<object>(SetLang, arg => true);

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="obj"></param>
        public void SetLang(object obj)
        {
            // A null or unparseable parameter falls back to EN. For example, "FR" selects FR and
            // "xx" selects EN.
            try
            {
                
                //设置语言，针对新开窗口使用
                if (!Enum.TryParse(obj?.ToString() ?? "", out LanguageType languageType))
                {
                    languageType = LanguageType.EN;
                }

                UpdateLanguage(languageType);
            }
            catch (Exception error)
            {
                NLogHelper.LogError("切换语言出现异常", error);
            }
        }

        private void UpdateLanguage(LanguageType changelangType)
        {
            try
            {
                //更新数据绑定源属性
                string language = changelangType switch
                {
                    LanguageType.ZH => "中文",
                    LanguageType.EN => "英文",
                    LanguageType.FR => "法语",
                    LanguageType.ES => "西班牙语",
                    LanguageType.JP => "日本语",
                    LanguageType.KO => "韩语",
                    LanguageType.AR => "阿拉伯语",
                    LanguageType.IT => "意大利语",
                    LanguageType.PT => "葡萄牙语",
                    _ => changelangType.ToString(),
                };
                TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.LanguageSwitch, () =>
                    TrackingPointBuilder.BuildLanguageSwitchProperties(language));

                CurrentLang = changelangType;

                // The pack URI is built from the enum name, so every LanguageType value needs a
                // matching Language/<Name>.xaml in UI.Resource. For example, LanguageType.FR
                // loads Language/FR.xaml.
                ResourceDictionary resourceDictionary = new ResourceDictionary { Source = new Uri($"pack://application:,,,/UI.Resource;component/Language/{changelangType.ToString()}.xaml") };
                // Walking backwards keeps RemoveAt from skipping entries. Only dictionaries with
                // the same Source as the new one are removed, so choosing the same language again
                // does not stack copies.
                for (int i = Application.Current.Resources.MergedDictionaries.Count - 1; i >= 0; i--)
                {
                    if (resourceDictionary.Source == Application.Current.Resources.MergedDictionaries[i].Source)
                        Application.Current.Resources.MergedDictionaries.RemoveAt(i);
                }
                // The new dictionary is added last, and in WPF the last merged dictionary wins a
                // key lookup, so its strings take precedence.
                ResourceDictionary newRes = resourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(newRes);

                //设置语言
                CommonAppConfig.UpdateCurrentLanguage(changelangType);

				// Must run after UpdateCurrentLanguage, because checkOEMUserHelp reads
				// CommonAppConfig.AppCurrentLanguage.
				checkOEMUserHelp();
                CommonConfigSp.GetInstance().UpdateCurLanguage(changelangType);
                LangUsedToView.Instance.CurrentLang = changelangType;
                NLogHelper.LogInfo("change language to " + changelangType.ToString());
            }
            catch (Exception e)
            {
                NLogHelper.LogError("UpdateLanguage异常", e);
            }
        }
        /// <summary>
        /// Chooses the startup language in priority order. An installer language file wins first,
        /// and the file is deleted after use. Otherwise the saved language is used, then the system
        /// language, then EN. For example, a file containing "JP" selects JP, and the next start
        /// uses the saved JP.
        /// </summary>
        private void InitLang()
        {
            try
            {
                //如果存在安装器指定的语言配置文件
                if (File.Exists(CommonFolderHelper.InstallLanConfigFile))
                {
					NLogHelper.LogInfo($"InstallLanConfigFile exsit {CommonFolderHelper.InstallLanConfigFile}");

					var language = File.ReadAllText(CommonFolderHelper.InstallLanConfigFile);

					NLogHelper.LogInfo($"InstallLanConfigFile exsit ,language is {language} ");

					// Installer text that is not a LanguageType name falls back to the system
					// language, then EN. The file is deleted in either case.
					if (Enum.TryParse<LanguageType>(language, out var installLanguageType))
                    {
                        //指定语言
                        UpdateLanguage(installLanguageType);
                    }
                    else
                    {
						//系统语言
						var sysLanguage = LocalCurrentLanguageHelper.GetLocalLanguageType();
						if (sysLanguage != null)
						{
							var type = sysLanguage.Value;
							UpdateLanguage(type);
						}
						else
						{
							//英语
							UpdateLanguage(LanguageType.EN);
						}
					}
					//删除配置文件,控制只执行一次；如果删除失败，最坏即下次打开应用，检测到语言配置文件存在->设置指定语言
					FileHelper.TryDeleteFile(CommonFolderHelper.InstallLanConfigFile);
				}
                //无安装器指定语言的配置文件
                else
                {
                    NLogHelper.LogInfo($"InstallLanConfigFile not exsit ");

                    // This is the language that UpdateLanguage saved through UpdateCurLanguage on
                    // an earlier run.
                    var langType = CommonConfigSp.GetInstance().GetCurLanguage();
					NLogHelper.LogInfo($"InstallLanConfigFile exsit ,language is {langType.ToString()} ");
					// With no saved language, the system language is used, and EN when the system
					// language is not recognized.
					if (langType != null)
                    {
                        UpdateLanguage(langType.Value);
                    }
                    else
                    {
						//系统语言
						var sysLanguage = LocalCurrentLanguageHelper.GetLocalLanguageType();
						if (sysLanguage != null)
						{
							UpdateLanguage(sysLanguage.Value);
						}
						else
						{
							//英语
							UpdateLanguage(LanguageType.EN);
						}
					}
				}
            }
            catch (Exception e)
            {
                NLogHelper.LogError("init language error ", e);
            }
        }
        #endregion
    }
}
