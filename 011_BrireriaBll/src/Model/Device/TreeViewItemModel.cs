/*
 * View models for the device tree: group nodes and device nodes share the TreeItemModel base, and
 * each wraps a stored model (DeviceGroupModel or DeviceModel). Editable properties keep a local
 * backing field raised through SetProperty for change notification and copy the new value into the
 * wrapped model. Group nodes also react to an Expand change by asking DeviceListService to record
 * the expanded state. Device nodes read most display text straight from the DeviceModel, with
 * fallbacks.
 */
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;
using Brireria.Bll.Device;
using System;
using System.Collections.ObjectModel;

namespace Brireria.Bll.Model.Device
{
    /// <summary>
    /// 分组设备视图模型
    /// </summary>
    public class TreeGroupItemModel : TreeItemModel
    {
        private string _pid;
        private string _name;
        private int _level;
        private int _orderIndex;
        private bool _expand;
        private bool _isEditing;

        /// <summary>
        /// Copies the group model's values into the backing fields, using an empty pid and name,
        /// level 1, collapsed and order 0 when the model or a value is null.
        /// </summary>
        public TreeGroupItemModel(DeviceGroupModel deviceGroupModel, ObservableCollection<TreeItemModel> children) : base()
        {
            DeviceGroupModel = deviceGroupModel;
            _pid = deviceGroupModel?.Pid ?? "";
            _name = deviceGroupModel?.Name ?? "";
            _level = deviceGroupModel?.Level ?? 1;
            _expand = deviceGroupModel?.Expand ?? false;
            _orderIndex = deviceGroupModel?.OrderIndex ?? 0;
        }

        /// <summary>
        /// 分组设备
        /// </summary>
        public DeviceGroupModel DeviceGroupModel { get; protected set; }

        public override bool IsGroup => true;
        public override string Id => this.DeviceGroupModel.Id ?? "";
        public override string Pid
        {
            get { return _pid; }
            set
            {
                // Notification fires first, then the stored group model is updated; with no model
                // only the view value changes.
                SetProperty(ref _pid, value);
                if (this.DeviceGroupModel != null)
                {
                    this.DeviceGroupModel.Pid = value;
                }
            }
        }
        public override string Name
        {
            get { return _name; }
            set
            {
                this.DeviceGroupModel.Name = value;
                SetProperty(ref _name, value);
            }
        }

        public override int Level
        {
            get { return _level; }
            set
            {
                SetProperty(ref _level, value);
                if (this.DeviceGroupModel != null)
                {
                    this.DeviceGroupModel.Level = value;
                }
            }
        }

        public override int OrderIndex
        {
            get { return _orderIndex; }
            set
            {
                // The stored order is written only when the value actually changed, because
                // SetProperty returns false for an equal value.
                if (SetProperty(ref _orderIndex, value))
                {
                    if (this.DeviceGroupModel != null)
                    {
                        this.DeviceGroupModel.OrderIndex = value;
                    }
                }
            }
        }

        public override bool Expand
        {
            get { return _expand; }
            set
            {
                this.DeviceGroupModel.Expand = value;
                SetProperty(ref _expand, value);
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                SetProperty(ref _isEditing, value);
            }
        }

        /// <summary>
        /// With no group model the getter reports the current time, so each read can return a
        /// different value.
        /// </summary>
        public override DateTime CreatedTime { get => DeviceGroupModel?.CreatedTime ?? DateTime.Now; set => DeviceGroupModel.CreatedTime = value; }
        public override DateTime UpdateTime { get => DeviceGroupModel?.UpdateTime ?? DateTime.Now; set => DeviceGroupModel.UpdateTime = value; }

        /// <summary>
        /// Only a change named Expand has an effect: it is logged and the new expanded state is
        /// handed to DeviceListService; other property names are ignored.
        /// </summary>
        protected override void PropertyChangedCompleted(string propertyName)
        {
            switch (propertyName)
            {
                case "Expand":
                    //展开或合并时，更新数据库
                    NLogHelper.LogDebug("Expand changed>>>>>>" + this.Name + ">>>" + this.Id + ">>>" + this.Expand.ToString());
                    UpdateGroupExpanded();
                    break;
            }
        }

        private void UpdateGroupExpanded()
        {
            DeviceListService.Instance.UpdateGroupExpanded(this, this.Expand);
        }

        public override string IpAddress => "";
        /// <summary>
        /// A group has no address of its own and always reports Offline.
        /// </summary>
        public override DeviceStatus Status => DeviceStatus.Offline;
    }

    /// <summary>
    /// 设备视图模型
    /// </summary>
    public class TreeDeviceItemModel : TreeItemModel
    {
        private string _pid;
        private int _orderIndex;
        private int _level;
        private bool _expand;
        private bool _autoLogin;
        private string _resolution = "";
        private DeviceStatus _status;


        /// <summary>
        /// Status and resolution are copied once here. Later changes to the DeviceModel's width,
        /// height or status do not reach this node until those properties are set directly.
        /// </summary>
        public TreeDeviceItemModel(DeviceModel deviceModel, int level = 1) : base()
        {
            this.DeviceModel = deviceModel;
            _level = level;
            _pid = deviceModel.DeviceGroupId ?? "";
            _orderIndex = deviceModel.OrderIndex;
            _expand = false;
            // Width 1920 and height 1080, for example, give "1920*1080".
            _resolution = $"{DeviceModel?.Width}*{DeviceModel?.Height}";
            _status = deviceModel.Status;
        }

        /// <summary>
        /// 单个设备
        /// </summary>
        public DeviceModel DeviceModel { get; }

        public override bool IsGroup => false;
        /// <summary>
        /// The node id is the device serial number, while Pid holds the id of the group it belongs
        /// to.
        /// </summary>
        public override string Id => this.DeviceModel?.Sn ?? "";
        public override string Pid
        {
            get { return _pid; }
            set
            {
                // Moving a device to another group updates the model's DeviceGroupId only when the
                // value changed.
                if (SetProperty(ref _pid, value))
                {
                    if (this.DeviceModel is DeviceModel item)
                    {
                        item.DeviceGroupId = value;
                    }
                }
            }
        }
        public override string Name => this.DeviceModel?.AliasName ?? "";

        public override int OrderIndex
        {
            get { return _orderIndex; }
            set
            {
                if (SetProperty(ref _orderIndex, value))
                {
                    if (this.DeviceModel is DeviceModel deviceModel)
                    {
                        deviceModel.OrderIndex = value;
                    }
                }
            }
        }

        public override int Level
        {
            get { return _level; }
            // Unlike the group node, level stays in the view model and is not copied into
            // DeviceModel.
            set { SetProperty(ref _level, value); }
        }

        public override bool Expand
        {
            get { return _expand; }
            set { SetProperty(ref _expand, value); }
        }

        public bool AutoLogin { get => _autoLogin; set => SetProperty(ref _autoLogin, value); }

        public override string ProductName => this.DeviceModel?.ProductName ?? "";
        public override string Resolution { get => _resolution; set => SetProperty(ref _resolution, value); }
        public override DateTime CreatedTime { get => DeviceModel?.CreatedTime ?? DateTime.Now; set => DeviceModel.CreatedTime = value; }
        public override DateTime UpdateTime { get => DeviceModel?.UpdateTime ?? DateTime.Now; set => DeviceModel.UpdateTime = value; }
        /// <summary>
        /// A missing address, serial or version shows "---", so the tree displays a placeholder
        /// instead of an empty cell.
        /// </summary>
        public override string IpAddress => this.DeviceModel?.IpAddress ?? "---";
        public override DeviceStatus Status { get => _status; set => SetProperty(ref _status, value); }
        public override string SN => this.DeviceModel?.Sn ?? "---";
        public override string Version => this.DeviceModel?.Version?.SystemVersionName ?? "---";
    }
}
