/*
 * Backs a dialog for editing a list of environment data items. Items come from the caller, or from
 * the defaults for the media type when none are given. Each item's IsSelected change feeds back
 * into a single AllSelected flag, and setting AllSelected from the view pushes the value to every
 * item. Reset swaps in fresh defaults. Confirm validates names, normalises values, closes the
 * window and reports code 1 with the items through SetListAction. Cancel closes the window and
 * reports code 0.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.Core.Program;
namespace Brireria.UI.Program.ViewModel
{
    public class EnviromentDataViewModel : ViewModelBase
    {
        private ObservableCollection<EnvironmentDataItem> _items;

        public ObservableCollection<EnvironmentDataItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private bool _isWeather;

        public bool IsWeather
        {
            get => _isWeather;
            set
            {
                _isWeather = value;
                RaisePropertyChanged(nameof(IsWeather));
            }
        }

        public Window Owner { get; set; }

        /// <summary>
        /// 操作结果回调  0：取消    1：确定（修改）
        /// </summary>
        public Action<int, ObservableCollection<EnvironmentDataItem>> SetListAction { get; set; }

        /// <summary>
        /// Each entry pairs a pattern with a message: the first pattern allows 1 to 64 characters
        /// of any kind, the second restricts which characters may appear.
        /// </summary>
        public ObservableCollection<CheckResultData> Checks { get; set; } = new ObservableCollection<CheckResultData>
        {
            new CheckResultData
            {
                RegexInfo = @"^.{1,64}$",
                TipsInfo = ResourceDictionaryManager.GetResource("CommonRenameFailed1")
            },
            new CheckResultData
            {
                RegexInfo = @"^[\p{L}\p{N}\p{M} ~!@#^&\-_+=.]+$",
                TipsInfo = $"{ResourceDictionaryManager.GetResource("CommonRenameFailed2")}\n{ResourceDictionaryManager.GetResource("CommonRenameFailed5")}"
            }
        };

        /// <summary>
        /// Static, so every constructor call overwrites it for all instances, and Reset or a
        /// parameterless SetDefault uses whichever media type was set last.
        /// </summary>
        public static MediaTypeEnum MediaType { get; set; } = MediaTypeEnum.RT_MEDIA;
        private readonly bool _isJtProgram;

        /// <summary>
        /// Handlers are removed before being added so that a collection reused from an earlier
        /// dialog does not end up with the handler attached twice. When several items are list
        /// units, TempIndex takes the UnitIndex of the last one.
        /// </summary>
        public EnviromentDataViewModel(ObservableCollection<EnvironmentDataItem> items, MediaTypeEnum mediaType, bool isWeather = false, bool isJtProgram = false)
        {
            MediaType = mediaType;
            IsWeather = isWeather;
            _isJtProgram = isJtProgram;

            if (items == null)
            {
                // Defaults here depend only on isWeather, not on the mediaType argument, so any
                // non-weather dialog gets the real-time defaults.
                Items = SetDefault(IsWeather ? MediaTypeEnum.SIMPLE_WEATHER : MediaTypeEnum.RT_MEDIA, _isJtProgram);
                UpdateAllSelectedState();
                foreach (EnvironmentDataItem item in Items)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
            else
            {
                Items = items;
                UpdateAllSelectedState();
                foreach (EnvironmentDataItem item in Items)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                    item.PropertyChanged += Item_PropertyChanged;
                    if (item.IsListUnit)
                    {
                        TempIndex = item.UnitIndex;
                    }
                }
            }
        }

        private int tempIndex;

        public int TempIndex
        {
            get => tempIndex;
            set
            {
                tempIndex = value;
                RaisePropertyChanged(nameof(TempIndex));
            }
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (EnvironmentDataItem item in e.NewItems)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (EnvironmentDataItem item in e.OldItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }

            // 计算
            UpdateAllSelectedState();
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                // 计算
                UpdateAllSelectedState();
            }
        }

        private bool isCellProperChanged = false;
        /// <summary>
        /// The flag stops the AllSelected setter from pushing the computed value back onto the
        /// items. For example, with three items of which two are selected, allSelected is false,
        /// and without the flag every item would be deselected. The method also resolves each
        /// item's SelectedDisplayBit to the DisplayBitList entry whose Svalue equals DisplayBit, or
        /// null if none matches.
        /// </summary>
        private void UpdateAllSelectedState()
        {
            isCellProperChanged = true;
            // 如果所有节目项都选中，则“全选中”为true，否则为false
            if (Items != null && Items.Count > 0)
            {
                bool allSelected = true;
                foreach (var item in Items)
                {
                    if (!item.IsSelected)
                    {
                        allSelected = false;
                        break;
                    }
                }

                foreach (EnvironmentDataItem item in Items)
                {
                    item.SelectedDisplayBit = item.DisplayBitList.FirstOrDefault(x => x.Svalue == item.DisplayBit);
                }
                AllSelected = allSelected;
            }

            else
            {
                AllSelected = false;
            }
            isCellProperChanged = false;
            RaisePropertyChanged(nameof(Items));
        }


        /// <summary>
        /// byte.MaxValue marks "no type given", in which case the static MediaType is used. Any
        /// type other than SIMPLE_WEATHER yields the real-time defaults.
        /// </summary>
        public static ObservableCollection<EnvironmentDataItem> SetDefault(MediaTypeEnum mediaType = (MediaTypeEnum)byte.MaxValue, bool isJtProgram = false) =>
            mediaType != (MediaTypeEnum)byte.MaxValue
                ? mediaType switch
                {
                    MediaTypeEnum.SIMPLE_WEATHER => WeatherRTdataItems.SetWeatherDefault(isJtProgram),
                    MediaTypeEnum.RT_MEDIA => WeatherRTdataItems.SetRTDefault(),
                    _ => WeatherRTdataItems.SetRTDefault()
                }
                : MediaType switch
                {
                    MediaTypeEnum.SIMPLE_WEATHER => WeatherRTdataItems.SetWeatherDefault(isJtProgram),
                    MediaTypeEnum.RT_MEDIA => WeatherRTdataItems.SetRTDefault(),
                    _ => WeatherRTdataItems.SetRTDefault()
                };

        private ICommand _resetCommand;

        public ICommand ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    _resetCommand = new DelegateCommand<object>(Reset);
                }
                return _resetCommand;
            }
        }

        /// <summary>
        /// Handlers are detached from the old items first, so items that are no longer shown stop
        /// triggering the select-all recompute on this view model.
        /// </summary>
        private void Reset(object obj)
        {
            if (Items != null)
            {
                foreach (EnvironmentDataItem item in Items)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }
            Items = SetDefault(MediaType, _isJtProgram);
            foreach (EnvironmentDataItem item in Items)
            {
                item.PropertyChanged -= Item_PropertyChanged;
                item.PropertyChanged += Item_PropertyChanged;
            }
            UpdateAllSelectedState();
        }

        private ICommand _confirmCommand;

        public ICommand ConfirmCommand
        {
            get { return _confirmCommand ??= new DelegateCommand<object>(Confirm); }
        }

        /// <summary>
        /// obj is expected to be the dialog window, since it is cast and closed. A null obj or null
        /// Items makes the command do nothing.
        /// </summary>
        private void Confirm(object obj)
        {
            if (obj == null || Items == null) return;

            System.Text.StringBuilder errorMsg = new System.Text.StringBuilder();
            foreach (EnvironmentDataItem item in Items)
            {
                item.Name = item.Name?.Trim();
                // Blank new names are not checked and mean no rename. A non-blank name must be 1
                // to 64 characters from the allowed set, which combines the two patterns in Checks
                // into one.
                if (!string.IsNullOrWhiteSpace(item.NewName) &&
                    !RegexHelper.IsTryMatch(item.NewName, @"^[\p{L}\p{N}\p{M} ~!@#^&\-_+=.]{1,64}$"))
                {
                    errorMsg.Append(item.Name);
                    errorMsg.Append("、");
                }
            }
            if (errorMsg.Length > 0)
            {
                // Strips the trailing separator. For example, failing items A and B build "A、B、",
                // which becomes "A、B" before the format tip is appended; the dialog then stays
                // open.
                string msg = errorMsg.Remove(errorMsg.Length - 1, 1).ToString();
                ResultBox.Instance.ShowResult(
                    msg + ResourceDictionaryManager.GetResource("NameFormatTip"),
                    ResultType.Warning, 3, Owner);
                return;
            }

            foreach (EnvironmentDataItem item in Items)
            {
                if (item.IsUniformUnits)
                {
                    // Items using uniform units all take the single unit index held in TempIndex.
                    item.UnitIndex = TempIndex;
                }
                if (item.NewName == "")
                    item.NewName = null;
            }

            Items.ToList().ForEach(x =>
            {
                x.NewName = x.NewName?.Trim();
            });

            ((Window)obj).Close();
            // The window is closed before the callback runs. The callback receives the view
            // model's own collection instance, not a copy.
            SetListAction?.Invoke(1, Items);
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand
        {
            get { return _cancelCommand ??= new DelegateCommand<object>(Cancel); }
        }

        private void Cancel(object obj)
        {
            // Without a window argument nothing happens, so no callback is raised either.
            if (obj == null) return;
            ((Window)obj).Close();
            if (Items != null)
                SetListAction?.Invoke(0, Items);
        }

        private bool _allSelected;
        public bool AllSelected
        {
            get { return _allSelected; }
            set
            {
                _allSelected = value;

                // 更新所有节目项的选中状态
                if (Items == null) return;
                // When the user toggles select-all, every item's IsSelected changes. Each change
                // re-enters UpdateAllSelectedState, which sets the flag, so the recomputed
                // AllSelected does not loop back over the items.
                if (!isCellProperChanged)
                {
                    foreach (var item in Items)
                    {
                        item.IsSelected = value;
                    }
                }
                RaisePropertyChanged(nameof(AllSelected));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
