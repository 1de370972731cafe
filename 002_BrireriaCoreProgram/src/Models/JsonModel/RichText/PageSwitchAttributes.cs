/*
 * Holds the page-switch settings for rich text: how long a page stays visible, an entry animation,
 * a tab animation and a page height. The constructor fills defaults of 5000 for the remain
 * duration, an entry Animation with Type 0 and Duration 1000, and a 10-pixel switch step. It then
 * subscribes the object to its own PropertyChanged, so that only RemainDuration changes are
 * forwarded to the optional PropertyChangedAction callback.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

/// <summary>
/// 翻页属性
/// </summary>
[Serializable]
public class PageSwitchAttributes : ViewModelBase
{
    /// <summary>
    /// 属性变更处理方法
    /// </summary>
    [JsonIgnore] public Action PropertyChangedAction;

    /// <summary>
    /// 初始化
    /// </summary>
    public PageSwitchAttributes()
    {
        // The field is written directly rather than through RemainDuration. The default is
        // therefore set without going through SetProperty, and the handler is not subscribed yet
        // either.
        _remainDuration = 5000;
        // Every new instance gets its own entry animation and tab animation object, so the two
        // properties are non-null unless a caller or the JSON sets them to null.
        InAnimation = new Animation()
        {
            Type = 0,
            Duration = 1000
        };
        JtPageSwitchAnimation = new JTPageSwitchAnimation
        {
            SwitchPixel = 10
        };
        // The self-subscription comes last, after the defaults are in place.
        PropertyChanged += PageSwitchAttributes_PropertyChanged;
    }

    ~PageSwitchAttributes()
    {
        // Runs only during garbage-collector finalization. It detaches the handler and clears the
        // callback.
        PropertyChanged -= PageSwitchAttributes_PropertyChanged;
        if (PropertyChangedAction != null)
        {
            PropertyChangedAction = null;
        }
    }

    private void PageSwitchAttributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only RemainDuration is forwarded. Changes to the animations or the page height do not
        // invoke the callback.
        if (e.PropertyName == nameof(RemainDuration) && PropertyChangedAction != null)
        {
            PropertyChangedAction();
        }
    }

    /// <summary>
    /// 节目进入动画
    /// </summary>
    private Animation inAnimation;

    /// <summary>
    /// 节目进入动画
    /// </summary>
    [JsonProperty("inAnimation")]
    public Animation InAnimation
    {
        get => inAnimation;
        set => SetProperty(ref inAnimation, value);
    }

    private JTPageSwitchAnimation? _jtPageSwitchAnimation;

    /// <summary>
    /// The JSON key is tabAnimation, not the property name.
    /// </summary>
    [JsonProperty("tabAnimation")]
    public JTPageSwitchAnimation JtPageSwitchAnimation
    {
        get => _jtPageSwitchAnimation;
        set => SetProperty(ref _jtPageSwitchAnimation, value);
    }

    /// <summary>
    /// 页面高度，为画笔高度的整数倍，向上算一页
    /// </summary>
    [JsonProperty("pageHeight")]
    public int PageHeight { get; set; } = 10;

    private int _remainDuration;

    /// <summary>
    /// 文字停留时间
    /// </summary>
    [JsonProperty("remainDuration")]
    public int RemainDuration
    {
        get => _remainDuration;
        set => SetProperty(ref _remainDuration, value);
    }
}
