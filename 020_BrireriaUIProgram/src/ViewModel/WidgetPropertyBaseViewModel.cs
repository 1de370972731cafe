/*
 * Base for widget property panels. It exposes the selected widget, its container, the JT flag and
 * the order name as bindable properties. It calls the subclass's OnSetWidgetData only when
 * SelectWidget actually changes. Saving is handed off through a single callback: a host registers
 * it with ResisterSaveCallBack, and subclasses invoke it through SaveWidgetData. GetWidgetIndex
 * gives the selected widget's 1-based position among the container's widgets of the same type,
 * using GetCurrentTypeWidgets, which subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;

namespace Brireria.UI.Program.ViewModel;

/// <summary>
/// 窗口属性基类
/// </summary>
public abstract class WidgetPropertyBaseViewModel : ViewModelBase
{
    public delegate void SaveDataCallBack();


    /// <summary>
    /// 是否是JT设备
    /// </summary>
    private bool _isJt;

    /// <summary>
    /// 当前窗口
    /// </summary>
    private WidgetData _selectWidget;

    /// <summary>
    /// 窗口顺序
    /// </summary>
    private string _widgetOrderName;

    /// <summary>
    /// 当前窗口容器
    /// </summary>
    private WidgetContainerData _selectWidgetContainer;

    /// <summary>
    /// 保存的回调
    /// </summary>
    private SaveDataCallBack? _saveDataCallBack;

    /// <summary>
    /// 是否是JT设备
    /// </summary>
    public bool IsJt
    {
        get => _isJt;
        set => SetProperty(ref _isJt, value);
    }

    /// <summary>
    /// 当前窗口
    /// </summary>
    public WidgetData SelectWidget
    {
        get => _selectWidget;
        set
        {
            // When SetProperty reports no change, for example when the same widget is assigned
            // again, the subclass hook is not called.
            if (SetProperty(ref _selectWidget, value))
            {
                OnSetWidgetData(value);
            }
        }
    }

    /// <summary>
    /// 设置当前窗口数据
    /// </summary>
    protected abstract void OnSetWidgetData(WidgetData widgetData);

    /// <summary>
    /// 窗口顺序
    /// </summary>
    public string WidgetOrderName
    {
        get => _widgetOrderName;
        set => SetProperty(ref _widgetOrderName, value);
    }

    /// <summary>
    /// 选中当前设备时回调
    /// </summary>
    public virtual void OnSetDeviceModel(DeviceModel deviceModel)
    {
    }

    public Action? ProgramCheckAction { get; set; }

    /// <summary>
    /// 窗口双击回调
    /// </summary>
    public virtual void OnWidgetDoubleClick()
    {
    }

    /// <summary>
    /// 当前窗口容器
    /// </summary>
    public WidgetContainerData SelectWidgetContainer
    {
        get => _selectWidgetContainer;
        set => SetProperty(ref _selectWidgetContainer, value);
    }

    /// <summary>
    /// 注册保存回调
    /// </summary>
    public void ResisterSaveCallBack(SaveDataCallBack? saveDataCallBack)
    {
        // Only one callback is kept: a new registration replaces the old one, and passing null
        // stops saving.
        _saveDataCallBack = saveDataCallBack;
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    protected void SaveWidgetData()
    {
        _saveDataCallBack?.Invoke();
    }

    /// <summary>
    /// 获取当前窗口索引
    /// </summary>
    protected int GetWidgetIndex()
    {
        if (SelectWidgetContainer == null || SelectWidgetContainer.Contents == null ||
            SelectWidgetContainer.Contents.Widgets == null ||
            SelectWidget == null)
        {
            // Zero means there was nothing to search, so valid positions start at 1.
            return 0;
        }

        var currentTypeWidgets = GetCurrentTypeWidgets();
        // Example: the same-type widgets are A, B and C, and B is selected, so the count reaches 2
        // and stops. If the uuid is never found, the result equals the number of same-type
        // widgets.
        int index = 0;
        foreach (var widgetData in currentTypeWidgets)
        {
            index++;
            if (widgetData.Uuid == SelectWidget.Uuid)
            {
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// 获取当前类型窗口
    /// </summary>
    protected virtual IEnumerable<WidgetData> GetCurrentTypeWidgets()
    {
        // The Where clause is deferred, so the type filter uses SelectWidget as it is when the
        // result is enumerated. Contents is dereferenced without a null check, and GetWidgetIndex
        // verifies it before calling.
        var enumerable = SelectWidgetContainer?.Contents.Widgets
            .Where(x => x.Type == SelectWidget?.Type) ?? Array.Empty<WidgetData>();

        return enumerable;
    }
}
