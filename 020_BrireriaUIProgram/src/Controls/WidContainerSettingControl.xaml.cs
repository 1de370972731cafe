/*
 * Edits the background-audio list of the selected scene's page in a playlist editor and saves each
 * change through PlayListEditViewModel. It imports up to five MP3 files, deletes entries after a
 * confirmation dialog, sets the play policy, and recomputes item durations and the scene's total
 * duration. It also hosts a page-selection popup. While that popup is open, a window-level preview
 * handler closes it on any outside click and replays a click that landed on the
 * ReusableProgramList, so that click still selects a program. Popup Opened/Closed subscriptions
 * are made at Loaded, and the window handler is attached only between Opened and Closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Config;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel;

namespace Brireria.UI.Program.Controls
{
    /// <summary>
    /// A class for managing the widget container settings 
    /// </summary>
    public partial class WidContainerSettingControl : UserControl
    {
        /// <summary>
        /// Static, so every instance shares one dialog and the InitialDirectory it remembers
        /// between imports.
        /// </summary>
        private static System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
        /// <summary>
        /// Defaults to true; only the CLR wrapper below reads or writes it here.
        /// </summary>
        public static readonly DependencyProperty IsEnableProperty = DependencyProperty.Register(
            nameof(IsEnable), typeof(bool), typeof(WidContainerSettingControl), new PropertyMetadata(true));

        /// <summary>
        /// Taken from DataContext in UserControl_Loaded and null before that, which is why most
        /// handlers go through null-conditional access.
        /// </summary>
        private PlayListEditViewModel _vm;
        /// <summary>
        /// Captured at Loaded so the window-wide mouse handler can be attached and detached later.
        /// </summary>
        private Window _parentWindow;

        public WidContainerSettingControl()
        {
            InitializeComponent();
            Loaded += WidContainerSettingControl_Loaded;
            Unloaded += WidContainerSettingControl_Unloaded;
        }

        private void WidContainerSettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not hosted in a Window; the popup events
            // are then never subscribed and outside-click handling stays off.
            _parentWindow = Window.GetWindow(this);
            if (_parentWindow != null)
            {
                popup.Opened += Popup_Opened;
                popup.Closed += Popup_Closed;
            }
        }

        private void WidContainerSettingControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parentWindow != null)
            {
                // Also detached here in case the control unloads while the popup is still open;
                // removing a handler that is not attached does nothing.
                _parentWindow.PreviewMouseLeftButtonDown -= ParentWindow_PreviewMouseLeftButtonDown;
            }
            popup.Opened -= Popup_Opened;
            popup.Closed -= Popup_Closed;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (_parentWindow != null)
            {
                // Attached only while the popup is open, so window clicks are not inspected at
                // other times.
                _parentWindow.PreviewMouseLeftButtonDown += ParentWindow_PreviewMouseLeftButtonDown;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (_parentWindow != null)
            {
                _parentWindow.PreviewMouseLeftButtonDown -= ParentWindow_PreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Window PreviewMouseLeftButtonDown handler, ensures the first left click is correctly received.
        /// When popup is open and user clicks on the ReusableProgramList, close popup and re-dispatch the click.
        /// </summary>
        private void ParentWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!popup.IsOpen) return;

            if (IsClickInsidePopup(e)) return;

            // Click is outside popup, check if it's on ReusableProgramList
            var clickPoint = e.GetPosition(_parentWindow);
            // The list hit is computed before the popup is closed, while the point still refers to
            // the layout the user clicked on.
            bool isOnProgramList = IsClickInProgramList(clickPoint);

            // Close popup
            popup.IsOpen = false;

            if (isOnProgramList)
            {
                // Marking the event handled stops the original click from also reaching the list.
                // The click is then replayed at Input priority, after the popup has closed and the
                // UI has updated.
                e.Handled = true; // Prevent duplicate handling
                // Re-dispatch click asynchronously to let UI refresh after popup closes
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TryTriggerProgramListClick(clickPoint);
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Walks up the visual parents from the clicked element and reports true only if the walk
        /// reaches the popup's child. Popup content sits in its own visual tree, so a click on the
        /// window never reaches it.
        /// </summary>
        private bool IsClickInsidePopup(MouseButtonEventArgs e)
        {
            if (popup.Child == null) return false;
            var originalSource = e.OriginalSource as DependencyObject;
            var popupChild = popup.Child as DependencyObject;
            if (originalSource == null || popupChild == null) return false;

            DependencyObject current = originalSource;
            while (current != null)
            {
                if (current == popupChild) return true;
                current = VisualTreeHelper.GetParent(current);
            }
            return false;
        }

        private bool IsClickInProgramList(Point clickPoint)
        {
            if (_parentWindow == null) return false;
            // Takes the first ReusableProgramList found by a depth-first search of the window.
            var programList = FindVisualChild<ReusableProgramList>(_parentWindow);
            if (programList == null) return false;

            // Window coordinates go through screen coordinates into list-local ones. The bounds
            // are inclusive: for a list 300 wide, a local X of 300 counts as inside and 300.5 does
            // not.
            var localPoint = programList.PointFromScreen(_parentWindow.PointToScreen(clickPoint));
            return localPoint.X >= 0 && localPoint.X <= programList.ActualWidth &&
                   localPoint.Y >= 0 && localPoint.Y <= programList.ActualHeight;
        }

        private void TryTriggerProgramListClick(Point clickPoint)
        {
            if (_parentWindow == null) return;
            var programList = FindVisualChild<ReusableProgramList>(_parentWindow);
            if (programList == null) return;

            var localPoint = programList.PointFromScreen(_parentWindow.PointToScreen(clickPoint));
            // The bounds are checked again because layout can change between the original click
            // and this deferred replay.
            if (localPoint.X < 0 || localPoint.X > programList.ActualWidth ||
                localPoint.Y < 0 || localPoint.Y > programList.ActualHeight) return;

            // Hit-tests for the deepest visual under the point. Its nearest ListViewItem ancestor
            // supplies the DataContext item that is passed to ItemClickCommand.
            var result = VisualTreeHelper.HitTest(programList, localPoint);
            if (result?.VisualHit == null) return;

            // Find ListViewItem from hit element
            var listViewItem = FindAncestor<ListViewItem>(result.VisualHit);
            if (listViewItem == null) return;

            // Get data context and trigger command
            var item = listViewItem.DataContext;
            if (item == null) return;

            var command = programList.ItemClickCommand;
            if (command != null && command.CanExecute(item))
            {
                NLogHelper.LogDebug($"[WidContainerSettingControl] Popup关闭后手动触发 ItemClickCommand, item={item.GetType().Name}");
                command.Execute(item);
            }
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first descendant of type T, or null when
        /// there is none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result) return result;
                var childResult = FindVisualChild<T>(child);
                if (childResult != null) return childResult;
            }
            return default(T);
        }

        /// <summary>
        /// Checks the starting element itself before its parents, so a hit that is already a T is
        /// returned as is.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T result) return result;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }


        public bool IsEnable
        {
            get { return (bool)GetValue(IsEnableProperty); }
            set { SetValue(IsEnableProperty, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var audioData = _vm?.SelectedSceneListItem?.Page.Border.AudioListData;
            // Counting starts from the current list size, and the five-file cap is checked before
            // each file. With 3 existing entries and 4 files selected, only the first 2 are added
            // and the add button is disabled.
            int audioCount = audioData == null ? 0 : audioData.audioList.Count();
            if (string.IsNullOrWhiteSpace(openFileDialog.InitialDirectory) || !System.IO.Directory.Exists(openFileDialog.InitialDirectory))
            {
                // Falls back to the desktop when no folder is remembered or the remembered one no
                // longer exists.
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            openFileDialog.FileName = "";
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "MP3 |*.mp3";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // FileName holds the first selected file, so its folder becomes the starting
                // folder of the next import.
                openFileDialog.InitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                foreach (var filePath in openFileDialog.FileNames)
                {
                    if (audioCount == 5) break;
                    try
                    {
                        AudioDetail audioModel = new AudioDetail();
                        audioModel.name = Path.GetFileNameWithoutExtension(filePath);
                        // The copy is named with the MD5 string from FileManager plus the original
                        // extension. dataSource keeps that name and originalDataSource keeps the
                        // full path of the copy.
                        string md5 = FileManager.GetMD5WithFilePath(filePath);
                        var extension = Path.GetExtension(filePath);
                        var audioPath = Config.CommonFolderHelper.GetAudioPath(md5 + extension);
                        FileManager.CopyFile(filePath, audioPath);
                        audioModel.dataSource = md5 + extension;
                        audioModel.originalDataSource = audioPath;
                        FileManager.CopyFile(audioPath, Config.CommonFolderHelper.GetAudioPath(audioModel.dataSource));
                        audioData?.audioList.Add(audioModel);
                        audioCount++;
                        if (audioCount == 5)
                        {
                            btn_add.IsEnabled = false;
                        }
                    }
                    catch (Exception exception)
                    {
                        // A file that fails is logged and skipped, and the loop goes on with the
                        // next one.
                        NLogHelper.LogError("导入音频", exception);
                    }

                    // Delete is enabled as soon as any file in the selection has been processed.
                    btn_delete.IsEnabled = true;
                }

                // Durations are read off the UI thread with ffmpeg and keyed by "Index-name", for
                // example "2-intro".
                TaskAsyncHelper.RunAsync(() =>
                {
                    var helper = new AudioHelper();
                    var durations = new List<(string Key, int Duration)>();

                    var list = _vm?.SelectedSceneListItem?.Page.Border.AudioListData.audioList.ToList() ?? new List<AudioDetail>();
                    foreach (var item in list)
                    {
                        durations.Add(($"{item.Index}-{item.name}", helper.GetMP3DurationByffmpeg(item.originalDataSource).ConverteToMillSecond()));
                    }

                    // Results are written back on the dispatcher because the list is bound to the
                    // UI. Each entry is matched by rebuilding the same "Index-name" key, and then
                    // durations, the total and the saved data are refreshed.
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        foreach (var entry in durations)
                        {
                            var match = _vm?.SelectedSceneListItem?.Page.Border.AudioListData.audioList
                                .FirstOrDefault(x => entry.Key == $"{x.Index}-{x.name}");
                            if (match != null)
                            {
                                match.duration = entry.Duration;
                            }
                        }
                        audioData?.SetDurationTime();
                        if (_vm?.SelectedSceneListItem != null) { Brireria.Core.Program.Utils.SetTotalDurationByPlayListData(_vm.SelectedSceneListItem, _vm.ProgramType==ProgramType.JtProgram);}
                        _vm?.SaveData();
                    });
                    _vm?.SaveData();
                });
                UpdateIndex();
            }
        }

        /// <summary>
        /// Renumbers from 1 in list order. Three items get 1, 2 and 3; after the middle one is
        /// deleted, the remaining two get 1 and 2.
        /// </summary>
        private void UpdateIndex()
        {
            var audioData = _vm?.SelectedSceneListItem?.Page.Border.AudioListData;
            if (audioData == null) return;
            int index = 1;
            foreach (var audio in audioData.audioList)
            {
                audio.Index = index++;
            }
        }

        /// <summary>
        /// Pulls the view model from DataContext and disables add when five entries already exist.
        /// It then numbers the entries and recomputes both the per-list and the total durations so
        /// the widget shows consistent values.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = DataContext as PlayListEditViewModel;
            if (_vm == null)
                return;

            if (_vm.SelectedSceneListItem == null)
                return;

            if (_vm.SelectedSceneListItem.Page.Border.AudioListData.audioList.Count == 5)
            {
                btn_add.IsEnabled = false;
            }
            var audioData = _vm.SelectedSceneListItem.Page.Border.AudioListData;
            UpdateIndex();
            audioData.SetDurationTime();
            // widget加载时统一设置totalDuration
            Brireria.Core.Program.Utils.SetTotalDurationByPlayListData(_vm.SelectedSceneListItem, _vm.ProgramType==ProgramType.JtProgram);
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the AudioDetail of its row.
            var detail = (AudioDetail)(sender as Button).DataContext;
            if (detail == null) return;
            
            DialogWindow dialog = new DialogWindow(true);
            DialogBoxViewModel viewModel = dialog.DataContext as DialogBoxViewModel;
            if (viewModel != null)
            {
                viewModel.SetDialogType(DialogType.Warning);
                // Inserts the quoted audio name into the localized delete message; an empty
                // template is used when the resource is missing.
                viewModel.Content = string.Format(ResourceDictionaryManager.GetResource("PlayList_Delete") ?? "", "\"" + detail?.name + "\"");
                viewModel.TipsVisibility = Visibility.Visible;
                // Runs only on confirm. It removes the entry and re-enables add, since the list is
                // now below five entries. When the list becomes empty, delete is disabled.
                // Durations are recomputed, the list is renumbered and the data is saved.
                viewModel.ConfirmCallback = () =>
                {
                    var audioData = _vm?.SelectedSceneListItem?.Page.Border.AudioListData;
                    audioData?.audioList.Remove(detail);
                    btn_add.IsEnabled = true;
                    if (audioData.audioList.Count == 0)
                    {
                        btn_delete.IsEnabled = false;
                        audioData.audioList.Clear();
                    }
                    audioData.SetDurationTime();
                    // audio删除后统一设置totalDuration
                    if (_vm?.SelectedSceneListItem != null) { Brireria.Core.Program.Utils.SetTotalDurationByPlayListData(_vm.SelectedSceneListItem, _vm.ProgramType==ProgramType.JtProgram);}
                    UpdateIndex();
                    _vm.SaveData(true);
                };
                dialog.ShowDialog();
            }
        }

        private void Order_Click(object sender, RoutedEventArgs e)
        {
            if (_vm?.SelectedSceneListItem != null && _vm.SelectedSceneListItem.Page != null && _vm.SelectedSceneListItem.Page.Border != null)
            {
                // The policy is stored as the literal "ORDER", and Random_Click stores "RANDOM".
                _vm.SelectedSceneListItem.Page.Border.AudioListData.playPolicy = "ORDER";
                _vm.SaveData(true);
            }
        }

        private void Random_Click(object sender, RoutedEventArgs e)
        {
            if (_vm?.SelectedSceneListItem != null && _vm.SelectedSceneListItem.Page != null && _vm.SelectedSceneListItem.Page.Border != null)
            {
                _vm.SelectedSceneListItem.Page.Border.AudioListData.playPolicy = "RANDOM";
                _vm.SaveData(true);
            }
        }

        private void durationSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 音频时长选择变化后统一设置totalDuration
            if (_vm == null || _vm.SelectedSceneListItem == null) return;
            // The total is recomputed from the current playlist data whenever the duration choice
            // changes.
            Brireria.Core.Program.Utils.SetTotalDurationByPlayListData(_vm.SelectedSceneListItem, _vm.ProgramType==ProgramType.JtProgram);
            _vm.SaveData(true);
        }

        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as System.Windows.Controls.Border;
            if (border == null) return;

            // The Border's DataContext is the PageInfo it shows;
            // WidContainerSettingControlViewModel does the actual selection.
            var page = border.DataContext as PageInfo;
            if (_vm == null || page == null) return;

            _vm.WidContainerSettingControlViewModel?.SelectPage(page);

            // Close popup after selection
            Dispatcher.Invoke(() =>
            {
                // Closing the popup also fires Popup_Closed, which detaches the window-wide click
                // handler.
                popup.IsOpen = false;
                e.Handled = true;
            });
        }
    }
}
