/*
 * Lets the user pick a folder through a CommonOpenFileDialog in folder mode and stores it in
 * SelectedPath. The dialog title comes from ResourceDictionaryManager, and the start folder comes
 * from SelectedPath or the Desktop. As with OwnerWindow elsewhere, the containing window is looked
 * up if unset and activated around the dialog. A folder on a removable drive is cut back to that
 * drive's root.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.Base.Utils.Helper;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// PathSelector.xaml 的交互逻辑
    /// </summary>
    public partial class PathSelector : UserControl
    {
        public PathSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 已选择的路径
        /// </summary>
        public static readonly DependencyProperty SelectedPathProperty =
            DependencyProperty.Register(
                nameof(SelectedPath),
                typeof(string),
                typeof(PathSelector),
                new PropertyMetadata(string.Empty));
        public string SelectedPath
        {
            get => (string)GetValue(SelectedPathProperty);
            set => SetValue(SelectedPathProperty, value);
        }

        /// <summary>
        /// 父窗口引用
        /// </summary>
        public static readonly DependencyProperty OwnerWindowProperty =
            DependencyProperty.Register(
                nameof(OwnerWindow),
                typeof(Window),
                typeof(PathSelector),
                new PropertyMetadata(null));
        /// <summary>
        /// When this is null at click time, SelectPath_Click fills it from Window.GetWindow. That
        /// value then persists for later clicks.
        /// </summary>
        public Window OwnerWindow
        {
            get => (Window)GetValue(OwnerWindowProperty);
            set => SetValue(OwnerWindowProperty, value);
        }

        private void SelectPath_Click(object sender, RoutedEventArgs e)
        {
            if (OwnerWindow == null)
            {
                OwnerWindow = Window.GetWindow(this);
            }

            if (OwnerWindow != null)
            {
                OwnerWindow.Activate();
            }

            // An empty SelectedPath starts at the Desktop. Any other value is passed as the start
            // folder unchanged, without checking that it still exists.
            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                Title = ResourceDictionaryManager.GetResource("UDiskPlay_SelectSavePath", null),
                InitialDirectory = string.IsNullOrEmpty(SelectedPath) ?
                                  System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) :
                                  SelectedPath
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                SelectedPath = dialog.FileName;
                // Paths starting with \\ are network shares. DriveInfo accepts only drive-letter
                // roots, so for these driveInfo stays null and the removable check below is false.
                System.IO.DriveInfo driveInfo = SelectedPath.StartsWith(@"\\") ? null : new System.IO.DriveInfo(SelectedPath);
                if (driveInfo?.DriveType == System.IO.DriveType.Removable)
                {
                    // For example, picking E:\Music\Live on a removable E: drive stores E:\, so
                    // the stored target is the drive root.
                    SelectedPath = System.IO.Directory.GetDirectoryRoot(SelectedPath);
                }
            }

            if (OwnerWindow != null)
            {
                OwnerWindow.Activate();
            }
        }
    }
}
