/*
 * Opens a window for editing environment data over the main window and hands the item collection
 * and media flags to a view model that becomes its binding context. Its button handlers either
 * pass a select-all request to that view model or close the window.
 */
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.UI.Program.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Program.View
{
    public partial class EnvironMentEdit : Brireria.UI.Common.ViewModel.MaskWindow
    {
        public EnviromentDataViewModel ViewModel { get; set; }
        public EnvironMentEdit(ObservableCollection<EnvironmentDataItem> items, MediaTypeEnum mediaType, bool isWeather = false,bool isJtProgram=false)
        {
            InitializeComponent();
            ViewModel = new EnviromentDataViewModel(items, mediaType,isWeather, isJtProgram);
            // The size is copied from the main window once, so a later resize of the main window
            // is not followed.
            Owner = Application.Current.MainWindow;
            this.Height = Application.Current.MainWindow.ActualHeight;
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.DataContext = ViewModel;
        }
        public event EventHandler CloseRequested;

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers are notified before Close runs. The mouse-down path below closes without
            // raising this event.
            CloseRequested?.Invoke(this, EventArgs.Empty);
            this.Close(); // 关闭窗口
        }
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AllSelected = true;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close(); // 关闭窗口
        }
    }
}
