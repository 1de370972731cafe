/*
 * Drives a sensor selection view. The vendor combo box is built from the distinct VendorAliasName
 * values of a SensorList and extended with vendors read from JSON files in the sensor config
 * folder; choosing a vendor rebuilds FilteredSensors with that vendor's sensors. FilteredSensors
 * subscribes to each sensor's PropertyChanged, so a Connected change recomputes CanSensorApply,
 * which is true while at least one filtered sensor is connected. LoadSensorList and ReloadComboBox
 * run the same sequence: build Vendors, merge local files, then pick the vendor of the first
 * connected sensor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Brireria.Core.Device.Control.ExternalDevice.Model;
using Brireria.UI.Common.Component.Controls;
using Brireria.Base.Utils.Helper;
using Config;
using Brireria.Base.Uitls.Models;
using System.IO;

namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 传感器视图模型类
/// 继承自ViewModelBase,实现传感器下拉框逻辑
/// </summary>
public class SensorModel : ViewModelBase
{
    /// <summary>
    /// Vendors, SelectedVendor and FilteredSensors stay null until LoadSensorList or ReloadComboBox
    /// runs, so CanSensorApply stays false until then.
    /// </summary>
    public SensorModel()
    {
        SensorList = new SensorList();
    }

    /// <summary>
    /// 加载传感器列表并初始化供应商下拉框
    /// </summary>
    /// <param name="sensorList">传感器列表数据</param>
    public void LoadSensorList(SensorList sensorList)
    {
        // Vendors is rebuilt as a new collection from the distinct alias names in sensor order,
        // dropping any earlier entries. For example, aliases A, B, A give items A and B.
        SensorList = sensorList;
        Vendors =
        [
            .. SensorList.Sensors.Select(s => s.VendorAliasName).Distinct().Select(v => new ComboBoxMenuItem { Name = v })
        ];
        // Must run after Vendors exists, since it checks and extends that collection. It must also
        // run before SelectedVendor is set, so the sensors it adds are included when the filter is
        // built.
        LoadLocalSensors();
        // Assigning SelectedVendor always triggers UpdateFilteredSensors, which builds
        // FilteredSensors for the chosen vendor.
        SelectedVendor = GetCurrentVendor();
    }

    public void ReloadComboBox()
    {
        // Same steps as LoadSensorList but keeps the current SensorList, so sensors merged earlier
        // stay in it. A file's sensors are merged again only when its name, ignoring case, matches
        // no vendor item built from the list.
        Vendors =
        [
            .. SensorList.Sensors.Select(s => s.VendorAliasName).Distinct().Select(v => new ComboBoxMenuItem { Name = v })
        ];
        LoadLocalSensors();
        SelectedVendor = GetCurrentVendor();
    }

    /// <summary>
    /// 加载传感器配置目录下的json文件（supportSensorConfig.json除外），读取所有传感器后与从设备查询到的传感器结果合并。
    /// </summary>
    private void LoadLocalSensors()
    {
        string dirPath = CommonFolderHelper.SensorConfigFolder;
        // A missing folder adds nothing. Every .json file except supportSensorConfig.json is
        // taken, and its name without extension becomes the vendor name.
        if (Directory.Exists(dirPath))
        {
            var files = Directory.GetFiles(dirPath, "*.json").Where(file => Path.GetFileName(file) != "supportSensorConfig.json");
            foreach (var file in files)
            {
                string sensorName = Path.GetFileNameWithoutExtension(file);
                // The check ignores case, so a file whose name matches an existing vendor in any
                // case is skipped along with all its sensors.
                if (!Vendors.Any(v => v.Name.Equals(sensorName, StringComparison.OrdinalIgnoreCase)))
                {
                    // The combo item uses the file name, while the sensors below carry the alias
                    // from the file's contents. Filtering shows them under this item only when the
                    // two are identical.
                    Vendors.Add(new ComboBoxMenuItem { Name = sensorName });

                    SupportSensorConfigModel? supportSensorConfigModel = FileManager.ObjectFromFile<SupportSensorConfigModel>(file);
                    // A file that yields no model, or one with no sensors, still leaves its vendor
                    // item in the list, just with nothing behind it.
                    if (supportSensorConfigModel != null && supportSensorConfigModel.Sensors != null && supportSensorConfigModel.Sensors.Any())
                    {
                        foreach (var sensor in supportSensorConfigModel.Sensors)
                        {
                            // One Sensor is created per supported function: an entry with
                            // SupportFunction [1, 2] yields two sensors with FunctionId 1 and 2
                            // and the same SensorId. They start not connected, so they do not make
                            // CanSensorApply true.
                            foreach (var funcId in sensor.SupportFunction)
                            {
                                Sensor newSensor = new()
                                {
                                    BaudRate = sensor.BaudRate,
                                    Connected = false,
                                    FunctionId = funcId,
                                    PreviewUnit = 0,
                                    PreviewValue = "-1000.0",
                                    SensorId = sensor.SensorDevID,
                                    Vendor = sensor.SensorManufacturer,
                                    VendorAliasName = sensor.VendorAliasName,
                                };
                                SensorList.Sensors.Add(newSensor);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取或设置传感器列表
    /// </summary>
    private SensorList _sensorList;
    public SensorList SensorList
    {
        get => _sensorList; set => SetProperty(ref _sensorList, value, propertyName: nameof(SensorList));
    }

    /// <summary>
    /// 获取或设置供应商下拉框的选项列表
    /// </summary>
    private ObservableCollection<ComboBoxMenuItem> _vendors;
    public ObservableCollection<ComboBoxMenuItem> Vendors
    {
        get => _vendors; set => SetProperty(ref _vendors, value, propertyName: nameof(Vendors));
    }

    /// <summary>
    /// 获取或设置选中的供应商下拉框选项
    /// 更改时会触发传感器列表更新
    /// </summary>
    private ComboBoxMenuItem _selectedVendor;
    public ComboBoxMenuItem SelectedVendor
    {
        get => _selectedVendor; set
        {
            // SetProperty's result is not checked, so re-selecting the same vendor still rebuilds
            // FilteredSensors.
            SetProperty(ref _selectedVendor, value, propertyName: nameof(SelectedVendor));
            UpdateFilteredSensors();
        }
    }

    /// <summary>
    /// 获取或设置筛选的传感器列表
    /// 绑定订阅传感器的连接状态变化，改变则实时更新“应用”按钮状态
    /// </summary>
    private ObservableCollection<Sensor> _filteredSensors;
    public ObservableCollection<Sensor> FilteredSensors
    {
        get => _filteredSensors;
        set
        {
            // Handlers are removed from the old collection and its sensors before the swap, so
            // sensors no longer shown stop driving CanSensorApply.
            if (_filteredSensors != null)
            {
                _filteredSensors.CollectionChanged -= OnFilteredSensorsCollectionChanged;
                foreach (var sensor in _filteredSensors)
                {
                    sensor.PropertyChanged -= OnSensorPropertyChanged;
                }
            }
            SetProperty(ref _filteredSensors, value, propertyName: nameof(FilteredSensors));
            // The new collection and each of its sensors are subscribed, then CanSensorApply is
            // recomputed once. A null value leaves nothing subscribed and gives false.
            if (_filteredSensors != null)
            {
                _filteredSensors.CollectionChanged += OnFilteredSensorsCollectionChanged;
                foreach (var sensor in _filteredSensors)
                {
                    sensor.PropertyChanged += OnSensorPropertyChanged;
                }
            }
            UpdateCanSensorApply();
        }
    }

    /// <summary>
    /// FilteredSensors变化事件响应
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnFilteredSensorsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Add and Remove keep the per-sensor subscriptions in step with the collection. Whatever
        // the action, the apply state is recomputed afterwards.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (Sensor item in e.NewItems)
            {
                item.PropertyChanged += OnSensorPropertyChanged;
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (Sensor item in e.OldItems)
            {
                item.PropertyChanged -= OnSensorPropertyChanged;
            }
        }
        UpdateCanSensorApply();
    }

    /// <summary>
    /// Sensor属性值变化事件响应，监听Connected变化。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSensorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only Connected changes matter; other property changes on a sensor are ignored.
        if (e.PropertyName == nameof(Sensor.Connected))
        {
            UpdateCanSensorApply();
        }
    }

    /// <summary>
    /// 更改“应用”按键使能状态，仅过滤传感器中存在一个启用时为真
    /// </summary>
    private void UpdateCanSensorApply()
    {
        // Example: three filtered sensors with one connected gives true. When that sensor's
        // Connected becomes false, the handler recomputes and gives false.
        CanSensorApply = FilteredSensors != null && FilteredSensors.Any(sensor => sensor.Connected);
    }

    /// <summary>
    /// “应用”按键状态
    /// </summary>
    private bool _canSensorApply;
    public bool CanSensorApply
    {
        get => _canSensorApply; set => SetProperty(ref _canSensorApply, value, propertyName: nameof(CanSensorApply));
    }

    /// <summary>
    /// 获取当前正在使用的供应商,取第一个为“连接”状态的传感器供应商
    /// </summary>
    /// <returns>供应商名称下拉框表项，否则返回第一项</returns>
    private ComboBoxMenuItem GetCurrentVendor()
    {
        // Looks across every sensor in SensorList, not only the filtered ones, and takes the alias
        // of the first connected one in list order.
        var connectedVendorName = SensorList.Sensors.Where(s => s.Connected).Select(s => s.VendorAliasName).FirstOrDefault();
        if (!string.IsNullOrEmpty(connectedVendorName))
        {
            // Yields null if no vendor item has that exact name. When no sensor is connected, the
            // first vendor is used, and an empty Vendors gives null.
            return Vendors.FirstOrDefault(v => v.Name == connectedVendorName);
        }
        return Vendors.FirstOrDefault();
    }

    /// <summary>
    /// 根据选中的供应商更新传感器列表中需展示的传感器
    /// </summary>
    public void UpdateFilteredSensors()
    {
        // A null selection leaves the previous FilteredSensors in place.
        if(SelectedVendor == null) { return; }
        // A new collection is built on each call and passed through the FilteredSensors setter, so
        // subscriptions move to the new sensors. The match on VendorAliasName is exact and
        // case-sensitive.
        FilteredSensors = new ObservableCollection<Sensor>(SensorList.Sensors.Where(s => s.VendorAliasName == SelectedVendor.Name));
    }
}

/// <summary>
/// 支持的系列传感器配置模型
/// </summary>
public class SupportSensorConfigModel
{
    /// <summary>
    /// 系统文件节点路径
    /// </summary>
    [JsonProperty("osFileNodePath")]
    public string OsFileNodePath { get; set; }

    /// <summary>
    /// 支持的传感器列表
    /// </summary>
    [JsonProperty("Sensors")]
    public List<SensorInfo> Sensors { get; set; }
}

/// <summary>
/// 传感器支持信息
/// </summary>
public class SensorInfo
{
    /// <summary>
    /// 传感器设备的具体型号 ID
    /// </summary>
    [JsonProperty("sensorDevID")]
    public int SensorDevID { get; set; }

    /// <summary>
    /// 传感器制造商
    /// </summary>
    [JsonProperty("sensorManufacturer")]
    public int SensorManufacturer { get; set; }

    /// <summary>
    /// 传感器厂商简称
    /// </summary>
    [JsonProperty("vendorAliasName")]
    public string VendorAliasName { get; set; }

    /// <summary>
    /// 产品型号
    /// </summary>
    [JsonProperty("productModel")]
    public string ProductModel { get; set; }

    /// <summary>
    /// 传感器类型
    /// </summary>
    [JsonProperty("sensorType")]
    public string SensorType { get; set; }

    /// <summary>
    /// 通信协议类型
    /// </summary>
    [JsonProperty("commandType")]
    public int CommandType { get; set; }

    /// <summary>
    /// 通信波特率
    /// </summary>
    [JsonProperty("baudRate")]
    public int BaudRate { get; set; }

    /// <summary>
    /// 支持的功能列表
    /// </summary>
    [JsonProperty("supportFunction")]
    public List<int> SupportFunction { get; set; }

    /// <summary>
    /// 是否支持单次
    /// </summary>
    [JsonProperty("isSupportOnce")]
    public bool IsSupportOnce { get; set; }

    /// <summary>
    /// 通用协议模板定义
    /// </summary>
    [JsonProperty("generalProtocol")]
    public List<Protocol> GeneralProtocol { get; set; }

    /// <summary>
    /// 乘法协议模板定义
    /// </summary>
    [JsonProperty("multiplyProtocol")]
    public Protocol MultiplyProtocol { get; set; }
}
