using brireria.Core.Device.Model.Device;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brireria.Bll.Model.Device;

/// <summary>
/// 树项基类
/// </summary>
public abstract class TreeItemModel : ViewModelBase
{
    /// <summary>
    /// 初始化一个<see cref="TreeItemModel"/>类型的实例
    /// </summary>
    protected TreeItemModel()
    {
    }

    /// <summary>
    /// IP地址
    /// </summary>
    public virtual string IpAddress { get; set; } = "";

    /// <summary>
    /// SN
    /// </summary>
    public virtual string SN { get; set; } = "---";

    /// <summary>
    /// 版本号
    /// </summary>
    public virtual string Version { get; set; } = "";

    private bool _isSelected;

    /// <summary>
    /// 是否为选中
    /// </summary>
    public virtual bool IsItemSelected
    {
        get { return _isSelected; }
        set { SetProperty(ref _isSelected, value); }
    }

    /// <summary>
    /// 是否是分组
    /// </summary>
    public virtual bool IsGroup { get => false; }

    /// <summary>
    /// 唯一Id
    /// </summary>
    public virtual string Id { get { return ""; } }

    /// <summary>
    /// 父Id
    /// </summary>
    public virtual string Pid
    {
        get { return ""; }
        // Base setters throw. A subclass whose property is assigned or bound two-way must override
        // the setter as well as the getter.
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 名称 
    /// </summary>
    public virtual string Name
    {
        get { return ""; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 分辨率
    /// </summary>
    public virtual string Resolution
    {
        get { return ""; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 标品名称
    /// </summary>
    public virtual string ProductName
    {
        get { return ""; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 树层级
    /// </summary>
    public virtual int Level
    {
        get { return 0; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 是否为展开
    /// </summary>
    public virtual bool Expand
    {
        get { return false; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// 排序索引
    /// </summary>
    public virtual int OrderIndex { get { return 0; } set { throw new NotSupportedException(); } }

    /// <summary>
    /// This lock only serialises the three Children mutators against each other. Reads,
    /// enumeration, the lazy getter and the setter take no lock, and ObservableCollection itself is
    /// not thread-safe.
    /// </summary>
    private readonly object LockObj = new object();

    private ObservableCollection<TreeItemModel>? _children;

    /// <summary>
    /// 子集合
    /// </summary>
    public ObservableCollection<TreeItemModel> Children
    {
        // Created on first read, so callers never get null. Setting null just yields a fresh empty
        // collection on the next read.
        get { return _children ??= new ObservableCollection<TreeItemModel>(); }
        set { SetProperty(ref _children, value); }
    }

    /// <summary>
    /// 创建时间
    /// </summary>
    public virtual DateTime CreatedTime { get; set; }


    /// <summary>
    /// 更新时间
    /// </summary>
    public virtual DateTime UpdateTime { get; set; }

    /// <summary>
    /// 向Children添加树项
    /// </summary>
    /// <param name="treeItemModel"></param>
    public void AddToChildren(TreeItemModel treeItemModel)
    {
        lock (LockObj)
        {
            Children.Add(treeItemModel);
        }
    }

    /// <summary>
    /// 把集合加到Children中
    /// </summary>
    public void AddAllToChildren(IEnumerable<TreeItemModel> treeItemModels)
    {
        lock (LockObj)
        {
            Children.TryAddAll(treeItemModels);
        }
    }

    /// <summary>
    /// 重新设置Children内的元素
    /// </summary>
    /// <param name="treeItemModels"></param>
    public void SetChildren(IEnumerable<TreeItemModel> treeItemModels)
    {
        lock (LockObj)
        {
            // This replaces the instance instead of clearing it, which raises one PropertyChanged
            // rather than per-item events. Holders of the old collection keep the old items.
            Children = new ObservableCollection<TreeItemModel>(treeItemModels);
        }
    }
    #region 设备属性 

    /// <summary>
    /// 终端状态
    /// </summary>
    public virtual DeviceStatus Status
    {
        // Status, IsFrozen and IsBlackScreen raise no change notification unless a subclass adds
        // it.
        get; set;
    }


    /// <summary>
    /// 冻屏状态
    /// </summary>
    public virtual bool IsFrozen
    {
        get; set;
    }

    /// <summary>
    /// 黑屏状态
    /// </summary>
    public virtual bool IsBlackScreen
    {
        get; set;
    }


    /// <summary>
    /// Items start visible.
    /// </summary>
    private bool _isVisible = true;

    /// <summary>
    /// 可见
    /// </summary>
    public virtual bool IsVisible
    {
        get { return _isVisible; }
        set { SetProperty(ref _isVisible, value); }
    }

    private string? _errorCode;

    /// <summary>
    /// 错误码
    /// </summary>
    public virtual string? ErrorCode
    {
        get { return _errorCode; }
        set { SetProperty(ref _errorCode, value); }
    }
    #endregion
}
