using Brireria.Base.Log;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.ViewModel;
using Config;
using System.Collections.Generic;

namespace Brireria.UI.Common.View
{
	/// <summary>
	/// UDiskPlayWindow.xaml 的交互逻辑
	/// </summary>
	public partial class UDiskPlayWindow : MaskWindow
	{

        #region 依赖属性定义

        public static readonly DependencyProperty WindowTitleProperty =
			DependencyProperty.Register("WindowTitle", typeof(string), typeof(UDiskPlayWindow), new PropertyMetadata("Default Title"));

		public static readonly DependencyProperty PlayModeProperty =
			DependencyProperty.Register("PlayMode", typeof(bool), typeof(UDiskPlayWindow), new PropertyMetadata(false));

		public static readonly DependencyProperty CopyModeProperty =
			DependencyProperty.Register("CopyMode", typeof(bool), typeof(UDiskPlayWindow), new PropertyMetadata(false));

		public static readonly DependencyProperty SelectedPathProperty =
			DependencyProperty.Register("SelectedPath", typeof(string), typeof(UDiskPlayWindow), new PropertyMetadata(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)));

        public static readonly DependencyProperty CanConfirmProperty =
            DependencyProperty.Register("CanConfirm", typeof(bool), typeof(UDiskPlayWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty PlayPasswordProperty =
        DependencyProperty.Register("PlayPassword", typeof(string), typeof(UDiskPlayWindow), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ConfirmCommandProperty =
          DependencyProperty.Register("ConfirmCommand", typeof(ICommand), typeof(UDiskPlayWindow));

        #endregion

        #region 变量
        /// <summary>
        /// 保存内存路径。
        /// </summary>
        private Dictionary<string, string> MemoryDevices = new Dictionary<string, string>();

		private string _selectedPath = string.Empty;

		public ObservableCollection<string> MemoryPaths { get; set; } = new();

		private string _selectedMemoryPath = string.Empty;
        #endregion

        #region 属性定义

        public string SelectedMemoryPath
		{
			get => _selectedMemoryPath;
			// Also sets _selectedPath so LanguageChanged can try to restore this selection after
			// rebuilding the list.
			set
			{
				_selectedMemoryPath = value;
				_selectedPath = value;
                // Confirm stays disabled until an entry is chosen, which keeps the dictionary
                // lookup on confirm from running with an empty key.
                CanConfirm = !(string.IsNullOrEmpty(value));
            }
		}

        public bool CanConfirm
        {
            get { return (bool)GetValue(CanConfirmProperty); }
            set { SetValue(CanConfirmProperty, value); }
        }

        public string WindowTitle
        {
            get { return (string)GetValue(WindowTitleProperty); }
            set { SetValue(WindowTitleProperty, value); }
        }

        public bool PlayMode
        {
            get { return (bool)GetValue(PlayModeProperty); }
            set { SetValue(PlayModeProperty, value); }
        }

        public bool CopyMode
        {
            get { return (bool)GetValue(CopyModeProperty); }
            set { SetValue(CopyModeProperty, value); }
        }

        public string SelectedPath
        {
            get { return (string)GetValue(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }

        public string PlayPassword
        {
            get { return (string)GetValue(PlayPasswordProperty); }
            set { SetValue(PlayPasswordProperty, value); }
        }

        public ICommand ConfirmCommand
        {
            get { return (ICommand)GetValue(ConfirmCommandProperty); }
            set { SetValue(ConfirmCommandProperty, value); }
        }
        #endregion

        public UDiskPlayWindow()
		{
			InitializeComponent();

			// Requires a main window; the dialog takes its owner's current size to cover it.
			this.Owner = Application.Current.MainWindow;
            this.Width = Application.Current.MainWindow.ActualWidth;
			this.Height = Application.Current.MainWindow.ActualHeight;

            // Unsubscribing first keeps the handler from being attached twice to the static event.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;

			PlayMode = false;
			CopyMode= false;
			// Fills the list at construction, so drives inserted later appear only after a
			// language change.
			GetUSBDrives();
		}

        private void LanguageChanged(object sender, LanguageType e)
        {
            GetUSBDrives();
            // MemoryPaths always holds at least the desktop entry, so [0] exists unless drive
            // enumeration threw before that entry was added. Keeps the earlier choice only if its
            // display text is unchanged in the new language.
            SelectedMemoryPath = MemoryPaths.FirstOrDefault(x => x == _selectedPath) ?? MemoryPaths[0];
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void ConfirmButton_Click(object sender, RoutedEventArgs e)
		{
			// Turns the chosen display text into a filesystem path before the command runs, so the
			// command reads SelectedPath, not the label.
			SelectedPath = MemoryDevices[SelectedMemoryPath];

			// The window is passed as the command parameter; this handler does not close the
			// window, so closing is up to the command.
			ConfirmCommand?.Execute(this);
		}

		/// <summary>
		/// Any mouse press inside the dialog grid closes it, including presses that a child control
		/// does not handle.
		/// </summary>
		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.Close();
		}

		private void GetUSBDrives()
		{
            try
            {
                MemoryDevices.Clear();
                MemoryPaths.Clear();

				// Keyed by the localized display text so the text the user picked maps back to a
				// real path; both collections are rebuilt whenever the language changes.
				MemoryDevices[ResourceDictionaryManager.GetResource("SaveToDesktop")] = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) ?? "";

                // 获取可移动驱动器
                var removableDrives = DriveInfo.GetDrives()
                    .Where(d => d.DriveType == DriveType.Removable && d.IsReady)
                    .ToList();

                foreach (var drive in removableDrives)
                {
                    string displayName;
                    // A drive with no volume label shows a generic localized name plus its letter,
                    // e.g. "E:\" becomes "(E:)".
                    if (!string.IsNullOrEmpty(drive.VolumeLabel))
                    {
                        displayName = drive.VolumeLabel + "(" + drive.Name.TrimEnd('\\') + ")";
                    }
                    else
                    {
                        displayName = ResourceDictionaryManager.GetResource("RemovableDisc") + "(" + drive.Name.TrimEnd('\\') + ")";
                    }
                    MemoryDevices[displayName] = drive.RootDirectory.FullName;
					MemoryPaths.Add(displayName);
                }

				// The desktop entry is added last, so removable drives come first in the list.
				MemoryPaths.Add(ResourceDictionaryManager.GetResource("SaveToDesktop"));
            }
            catch (Exception e)
            {
                NLogHelper.LogInfo("获取U盘信息失败 " + e.Message);
            }
        }
    }
}
