/*
 * Lets the user pick one file through a CommonOpenFileDialog and stores the chosen path in
 * SelectedFile. The click handler uses SelectedFile to choose the starting folder and FileFilter
 * with FileFilterDescription to build a single filter. It activates OwnerWindow before and after
 * the dialog so the host window comes forward. If OwnerWindow is unset, a click fills it from the
 * window that contains the control.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// FileSelector.xaml 的交互逻辑
    /// </summary>
    public partial class FileSelector : UserControl
    {
        public FileSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 已选择的文件路径
        /// </summary>
        public static readonly DependencyProperty SelectedFileProperty =
            DependencyProperty.Register(
                nameof(SelectedFile),
                typeof(string),
                typeof(FileSelector),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Feeds both the dialog's starting folder and its result. A cancelled dialog leaves it
        /// unchanged.
        /// </summary>
        public string SelectedFile
        {
            get => (string)GetValue(SelectedFileProperty);
            set => SetValue(SelectedFileProperty, value);
        }

        /// <summary>
        /// 父窗口引用
        /// </summary>
        public static readonly DependencyProperty OwnerWindowProperty =
            DependencyProperty.Register(
                nameof(OwnerWindow),
                typeof(Window),
                typeof(FileSelector),
                new PropertyMetadata(null));

        /// <summary>
        /// When this is null at click time, SelectFile_Click assigns it from Window.GetWindow. From
        /// then on it keeps that window even if it was never bound.
        /// </summary>
        public Window OwnerWindow
        {
            get => (Window)GetValue(OwnerWindowProperty);
            set => SetValue(OwnerWindowProperty, value);
        }

        /// <summary>
        /// 文件过滤器
        /// </summary>
        public static readonly DependencyProperty FileFilterProperty =
            DependencyProperty.Register(
                nameof(FileFilter),
                typeof(string),
                typeof(FileSelector),
                new PropertyMetadata("*.apk"));

        /// <summary>
        /// The default "*.apk" limits the dialog to that extension. An empty or whitespace value
        /// adds no filter, so every file is shown.
        /// </summary>
        public string FileFilter
        {
            get => (string)GetValue(FileFilterProperty);
            set => SetValue(FileFilterProperty, value);
        }

        /// <summary>
        /// 文件过滤器描述
        /// </summary>
        public static readonly DependencyProperty FileFilterDescriptionProperty =
            DependencyProperty.Register(
                nameof(FileFilterDescription),
                typeof(string),
                typeof(FileSelector),
                new PropertyMetadata(string.Empty));

        public string FileFilterDescription
        {
            get => (string)GetValue(FileFilterDescriptionProperty);
            set => SetValue(FileFilterDescriptionProperty, value);
        }

        /// <summary>
        /// Activating the owner before the dialog opens and again after it closes keeps the host
        /// window in front, whatever the dialog returns.
        /// </summary>
        private void SelectFile_Click(object sender, RoutedEventArgs e)
        {
            if (OwnerWindow == null)
            {
                OwnerWindow = Window.GetWindow(this);
            }

            if (OwnerWindow != null)
            {
                OwnerWindow.Activate();
            }

            // Starts in the folder of the current SelectedFile. It falls back to the Desktop when
            // SelectedFile is empty or when GetDirectoryName returns null, as it does for a root
            // path such as C:\.
            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = false,
                Title = $"选择文件".ToString(),
                InitialDirectory = !string.IsNullOrEmpty(SelectedFile) ?
                    System.IO.Path.GetDirectoryName(SelectedFile) ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) :
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop)
            };

            if (!string.IsNullOrWhiteSpace(FileFilter))
            {
                // A whitespace-only description is passed on as an empty string rather than as
                // typed.
                string description = string.IsNullOrWhiteSpace(FileFilterDescription) ?
                    string.Empty : FileFilterDescription;
                dialog.Filters.Add(new CommonFileDialogFilter(description, FileFilter));
            }

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                SelectedFile = dialog.FileName;
            }

            if (OwnerWindow != null)
            {
                OwnerWindow.Activate();
            }
        }
    }
}
