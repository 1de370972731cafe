/*
 * WPF converters that turn task type, task status, progress and device serial values into icons,
 * visibilities, brushes and localized text for the task grids, together with an empty
 * CommonDataGridVM that those grids use as DataContext. Images, brushes and strings are looked up
 * by key through ResourceDictionaryManager, so what appears depends on the loaded resource
 * dictionaries. Every ConvertBack throws NotSupportedException, so the converters suit one-way
 * bindings only. The status converters group TaskDistributionWaiting, TransCodeWaiting,
 * TransCoding and TaskTransCodeCompleted together as running, so a row's text and color stay in
 * step.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.TaskCenter;

namespace Brireria.UI.TaskCenter.ViewModel
{
    /// <summary>
    /// 任务数据表格视图模型
    /// 这是一个空的视图模型类，作为CommonDataGrid.xaml的数据上下文
    /// 实际的数据绑定在CommonDataGrid.xaml.cs的构造函数中完成
    /// </summary>
    public class CommonDataGridVM
    {
        /// <summary>
        /// The constructor holds no state, and no bindable members are defined here.
        /// </summary>
        public CommonDataGridVM()
        {
        }
    }

    /// <summary>
    /// 任务类型到图标转换器
    /// </summary>
    public class TaskTypeToIconConverter : IValueConverter
    {
        /// <summary>
        /// Both publishing task types map to the same image key, so the icon does not tell single
        /// and batch publishing apart. Any other type, or a value that is not a TaskType, returns
        /// an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TaskType type)
            {
                switch (type)
                {
                    case TaskType.PublishDrawing:
                        return ResourceDictionaryManager.GetResourceObj<ImageSource>("TaskCenter_TaskType_PublishDrawingImage");
                    case TaskType.BatchPublishDrawing:
                        return ResourceDictionaryManager.GetResourceObj<ImageSource>("TaskCenter_TaskType_PublishDrawingImage");
                    default:
                        return "";
                }
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            throw new NotSupportedException(); 
        }
    }

    /// <summary>
    /// Lets two elements share one task type binding: the parameter picks which one shows. "1" is
    /// visible for PublishDrawing and "-1" for BatchPublishDrawing. For example, a PublishDrawing
    /// row with parameter "-1" is Collapsed.
    /// </summary>
    public class TaskTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TaskType type)
            {
                switch (type)
                {
                    case TaskType.PublishDrawing:
                        // The parameter is compared through its string form, so a XAML literal "1"
                        // and a boxed integer 1 both match.
                        return parameter.ToString() == "1" ? Visibility.Visible : Visibility.Collapsed;
                    case TaskType.BatchPublishDrawing:
                        return parameter.ToString() == "-1" ? Visibility.Visible : Visibility.Collapsed;
                    default:
                        return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 任务状态到颜色转换器
    /// </summary>
    public class TaskStatusColorConverter : IValueConverter
    {
        /// <summary>
        /// The four in-progress statuses share one brush key. Statuses not listed here, and values
        /// that are not a CustomTaskStatus, get a new gray brush built on each call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CustomTaskStatus status)
            {
                switch (status)
                {
                    case CustomTaskStatus.Pending:
                        return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("TextColor3");
                    case CustomTaskStatus.TaskDistributionWaiting:
                    case CustomTaskStatus.TransCodeWaiting:
                    case CustomTaskStatus.TransCoding:
                    case CustomTaskStatus.TaskTransCodeCompleted:
                        return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ButtonBackgroud");
                    case CustomTaskStatus.Completed:
                        return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor1");
                    case CustomTaskStatus.Failed:
                        return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DialogErrorTipColor");
                    default:
                        return new SolidColorBrush(System.Windows.Media.Colors.Gray);
                }
            }
            return new SolidColorBrush(System.Windows.Media.Colors.Gray);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 任务状态到文本转换器
    /// </summary>
    public class TaskStatusTextConverter : IValueConverter
    {
        /// <summary>
        /// Maps status to a localized string key with the same grouping as
        /// TaskStatusColorConverter, so a running row gets both the running text and the running
        /// color. Any other value gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CustomTaskStatus status)
            {
                switch (status)
                {
                    case CustomTaskStatus.Pending:
                        return ResourceDictionaryManager.GetResource("TaskCenter_Pending");
                    case CustomTaskStatus.TaskDistributionWaiting:
                    case CustomTaskStatus.TransCodeWaiting:
                    case CustomTaskStatus.TransCoding:
                    case CustomTaskStatus.TaskTransCodeCompleted:
                        return ResourceDictionaryManager.GetResource("TaskCenter_Running");
                    case CustomTaskStatus.Failed:
                        return ResourceDictionaryManager.GetResource("TaskCenter_Failed");
                    case CustomTaskStatus.Completed:
                        return ResourceDictionaryManager.GetResource("TaskCenter_Completed");
                    default:
                        return "";
                }
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 任务状态到下载状态文本转换器（用于DownloadCommonDataGrid）
    /// </summary>
    public class DownloadTaskStatusTextConverter : IValueConverter
    {
        /// <summary>
        /// Follows the same status grouping as TaskStatusTextConverter but uses the
        /// download-specific resource keys.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CustomTaskStatus status)
            {
                switch (status)
                {
                    case CustomTaskStatus.Pending:
                        return ResourceDictionaryManager.GetResource("TaskCenter_DownloadPending");
                    case CustomTaskStatus.TaskDistributionWaiting:
                    case CustomTaskStatus.TransCodeWaiting:
                    case CustomTaskStatus.TransCoding:
                    case CustomTaskStatus.TaskTransCodeCompleted:
                        return ResourceDictionaryManager.GetResource("TaskCenter_DownloadRunning");
                    case CustomTaskStatus.Failed:
                        return ResourceDictionaryManager.GetResource("TaskCenter_DownloadFailed");
                    case CustomTaskStatus.Completed:
                        return ResourceDictionaryManager.GetResource("TaskCenter_DownloadCompleted");
                    default:
                        return "";
                }
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Produces sub-status text only for TransCodeWaiting and TransCoding. Every other status, and
    /// any value that is not a status, gives an empty string.
    /// </summary>
    public class TranscodingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CustomTaskStatus status)
            {
                if (status == CustomTaskStatus.TransCodeWaiting)
                    return ResourceDictionaryManager.GetResource("TaskCenter_TransCodeWaiting")?.ToString();

                if (status == CustomTaskStatus.TransCoding)
                    return ResourceDictionaryManager.GetResource("TaskCenter_TransCoding")?.ToString();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 失败原因可见性转换器
    /// </summary>
    public class FailureReasonVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Only Failed makes the failure reason visible; every other status, and any value that is
        /// not a status, collapses it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CustomTaskStatus status)
            {
                if (status == CustomTaskStatus.Failed)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the Cancel button on a task not yet completed or failed.
    /// </summary>
    public class TaskCancelVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Pending and the four in-progress statuses pass this check. Null, or any value that
            // is not a CustomTaskStatus, collapses the button.
            if (value is CustomTaskStatus status && status != CustomTaskStatus.Completed && status != CustomTaskStatus.Failed)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Draws progress as a left-to-right fill: the theme color covers the finished fraction and the
    /// rest stays transparent.
    /// </summary>
    public class ProgressToGradientConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int strictly between 0 and 100 gets a gradient. The values 0 and 100,
            // values out of range and non-int values such as a double 50.0 get the
            // PublishRowBackground brush instead.
            if (value is int progress && progress > 0 && progress < 100)
            {
                var gradientBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 0)
                };

                // 获取动态资源颜色
                var baseBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor6");
                // Falls back to light gray when the theme color key is not found, so the fill
                // still shows.
                if(baseBrush == null)
                {
                    baseBrush = new SolidColorBrush(Colors.LightGray);
                }
                var baseColor = baseBrush.Color;
                // Worked example: a progress of 35 gives a stop at 0.35.
                double progressStop = progress / 100.0;

                // Two stops at the same offset (the base color and Transparent at progressStop)
                // give a hard edge and not a blend. At 35, the bar is solid from 0 to 35% and
                // transparent from there to the right end.
                gradientBrush.GradientStops.Add(new GradientStop(baseColor, 0));
                gradientBrush.GradientStops.Add(new GradientStop(baseColor, progressStop));
                gradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, progressStop));
                gradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 1));

                return gradientBrush;
            }
            return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("PublishRowBackground");
        }

        public object ConvertBack(object value, Type targetType,
                                 object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Picks the name to show for a device. It uses the alias held by DeviceManager when the device
    /// is found and the alias is not empty; otherwise it uses the bound DeviceName.
    /// </summary>
    public class DeviceNameMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, 
            object parameter, CultureInfo culture)
        {
            // The binding must supply exactly two values, in order: the serial, then the device
            // name. The as casts turn non-string values into null.
            if (values != null && values.Length == 2)
            {
                // 第一个值：设备序列号
                var deviceSerial = values[0] as string;
                //第二个值：DeviceName
                var deviceName = values[1] as string;

                if (!string.IsNullOrEmpty(deviceSerial))
                {
                    DeviceModel device;
                    // Looks the device up by serial; device is checked for null below for the case
                    // where no device matches.
                    DeviceManager.Instance.QueryDeviceModelsBySn(deviceSerial, out device);
                    if (device == null)
                    {
                        // An unknown serial is logged under the DevCenter module on each
                        // conversion, then the bound name is shown.
                        LogModuleType logModuleType = LogModuleType.DevCenter;
                        NLogHelper.LogError(logModuleType, deviceSerial + " not exsit");
                        return deviceName;
                    }
                    else
                    {
                        // An empty or null alias falls back to the bound name, so a device with no
                        // alias still shows a name.
                        if (string.IsNullOrEmpty(device.AliasName))
                        {
                            return deviceName;
                        }
                        else
                        {
                            return device.AliasName;
                        }
                    }
                }
            }
            // Reached when the serial is null, empty or not a string. The second value is returned
            // as it is, without the string cast.
            return values[1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, 
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
