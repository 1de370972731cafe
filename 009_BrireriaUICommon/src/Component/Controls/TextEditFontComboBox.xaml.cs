/*
 * Shows a font picker built on an inner ComboBox whose list is DisplayItems: a recent-fonts
 * header, copies of the recent fonts (or of the default font), a divider, an all-fonts header, and
 * then every TerminalFontInfo from ItemsSource. RefreshDisplayItems builds that skeleton once per
 * source view and appends the full list in a later dispatcher pass. UpdateVisibility then filters
 * the items by SearchText, and the selected family is matched back to one of the displayed items.
 * Selection moves both ways between comboBox.SelectedItem and the SelectedItem dependency
 * property, and the _isUpdatingSelection flag keeps each side's update from re-entering the other.
 * Loaded subscribes to the source view and to CustomFontManager's recent-fonts event and starts a
 * polling timer; Unloaded removes the subscriptions and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.UI.Program.Models;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 大字库编辑器的字体下拉框控件
    /// </summary>
    public partial class TextEditFontComboBox : UserControl
    {
        /// <summary>
        /// Called from OnSelectedItemChanged with the new font, but only when the change did not
        /// come from the control's own guarded selection updates.
        /// </summary>
        public Action<object> OnSelectedChanged;

        /// <summary>
        /// On change, the callback detaches CollectionChanged from the old view, attaches it to the
        /// new view and rebuilds DisplayItems.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(ICollectionView),
                typeof(TextEditFontComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnItemsSourceChanged));


        /// <summary>
        /// Binds two-way by default. Its callback mirrors the value into the inner ComboBox and,
        /// for changes that come from outside, raises OnSelectedChanged and records the font as
        /// recent.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem",
                typeof(object),
                typeof(TextEditFontComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        /// <summary>
        /// Registered with NaN as its default and no change callback.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty =
            DependencyProperty.Register("PopupWidth",
                typeof(double),
                typeof(TextEditFontComboBox),
                new PropertyMetadata(Double.NaN));

        /// <summary>
        /// Defaults to -0.0, and the constructor writes the same value again.
        /// </summary>
        public static readonly DependencyProperty TextMaxWidthProperty =
            DependencyProperty.Register("TextMaxWidth",
                typeof(double),
                typeof(TextEditFontComboBox),
                new PropertyMetadata(-0.0));

        /// <summary>
        /// Its callback sets IsEnabled to the inverse of the value, so setting this to true
        /// disables the whole control.
        /// </summary>
        public static readonly DependencyProperty IsSettingProperty =
            DependencyProperty.Register("IsSetting",
                typeof(bool),
                typeof(TextEditFontComboBox),
                new PropertyMetadata(false, OnIsSettingChanged));

        /// <summary>
        /// When this is false, ComboBox_PreviewMouseWheel marks wheel events as handled, so the
        /// wheel cannot scroll through the selection.
        /// </summary>
        public static readonly DependencyProperty IsMouseWheelEnableProperty =
                DependencyProperty.Register("IsMouseWheelEnable",
                typeof(bool),
                typeof(TextEditFontComboBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Registered without metadata, so it defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty ProbeCommandProperty =
            DependencyProperty.Register("ProbeCommand", typeof(ICommand), typeof(TextEditFontComboBox));

        /// <summary>
        /// Written every 200 ms by the timer started in Loaded, and bound to the inner ComboBox's
        /// IsEnabled in that same handler.
        /// </summary>
        public static readonly DependencyProperty IsRefreshEnabledProperty =
            DependencyProperty.Register("IsRefreshEnabled",
                typeof(bool),
                typeof(TextEditFontComboBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Backing field for the lazily created clear-search command.
        /// </summary>
        private ICommand _clearSearchCommand;
        /// <summary>
        /// 清除搜索文本命令
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get
            {
                // Created on the first get; later reads return the same instance.
                if (_clearSearchCommand == null)
                {
                    _clearSearchCommand = new RelayCommand(obj =>
                    {
                        // Clearing SearchText goes through OnSearchTextChanged, which refilters
                        // only while the drop-down is open.
                        SearchText = string.Empty;
                        // With selectAll false and the default caret of -1, the deferred focus
                        // request puts the caret at the end of the text, which is now empty.
                        RequestSearchTextBoxFocus(false);
                    });
                }
                return _clearSearchCommand;
            }
        }

        /// <summary>
        /// 显示项集合（包含头部、最近五个字体、分隔线和所有字体）
        /// </summary>
        public ObservableCollection<object> DisplayItems { get; } = new ObservableCollection<object>();
        /// <summary>
        /// The one view whose CollectionChanged currently carries this control's handler, or null
        /// when no view is attached.
        /// </summary>
        private ICollectionView _attachedCollectionView;
        /// <summary>
        /// Keeps RecentFontsChanged subscribed only once, even if Loaded fires more than once.
        /// </summary>
        private bool _isRecentHandlerAttached;
        /// <summary>
        /// Set when the recent fonts change while the drop-down is open; ComboBox_DropDownClosed
        /// consumes it and runs the deferred rebuild.
        /// </summary>
        private bool _pendingRefresh;
        /// <summary>
        /// Cached search box, taken from its Loaded event or found by name on the first focus
        /// request.
        /// </summary>
        private TextBox _searchTextBox;
        /// <summary>
        /// Set by SaveSearchTextBoxState only when the search box had keyboard focus;
        /// RestoreSearchTextBoxState reads it once and clears it.
        /// </summary>
        private bool _shouldRestoreSearchFocus;
        private int _savedCaretIndex;
        private int _savedSelectionLength;
        /// <summary>
        /// Win32 SetFocus, used to hand keyboard focus to the popup's own window handle.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);
        private DateTime _lastRefreshTime = DateTime.MinValue;
        /// <summary>
        /// False until the header, recent and divider skeleton exists for the current source;
        /// collection and recent-font changes reset it to force a rebuild.
        /// </summary>
        private bool _isDisplayItemsInitialized = false;
        // 特殊项引用（用于快速访问）
        private FontRecentHeaderItem _recentHeaderItem;
        /// <summary>
        /// The special items are held here so UpdateVisibility can toggle them without searching
        /// DisplayItems.
        /// </summary>
        private FontSectionDividerItem _sectionDividerItem;
        private FontAllHeaderItem _allHeaderItem;
        // 用于检测 ItemsSource 变化
        private ICollectionView _lastItemsSource;
        /// <summary>
        /// Stops a second precompute run from starting while batches from an earlier run are still
        /// queued.
        /// </summary>
        private bool _isPrecomputingFontDisplayNames;
        // 刷新状态检测定时器
        private DispatcherTimer _refreshCheckTimer;

        public TextEditFontComboBox()
        {
            // Named parts such as comboBox exist only after InitializeComponent, so it runs before
            // anything else.
            InitializeComponent();
            // 初始化TextMaxWidth属性
            TextMaxWidth = -0.0;
            // 窗体加载完成事件
            this.Loaded += TextEditFontComboBox_Loaded;
            // 控件卸载事件
            this.Unloaded += TextEditFontComboBox_Unloaded;
        }

        /// <summary>
        /// 获取/设置 ItemsSource集合
        /// </summary>
        public ICollectionView ItemsSource
        {
            get { return (ICollectionView)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// 获取/设置 选中项
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// 弹出项固定宽度
        /// </summary>
        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        /// <summary>
        /// 文本最大宽度
        /// </summary>
        public double TextMaxWidth
        {
            get { return (double)GetValue(TextMaxWidthProperty); }
            set { SetValue(TextMaxWidthProperty, value); }
        }

        /// <summary>
        /// 获取/设置 判断是否在设置中
        /// </summary>
        public bool IsSetting
        {
            get { return (bool)GetValue(IsSettingProperty); }
            set { SetValue(IsSettingProperty, value); }
        }

        /// <summary>
        /// 获取/设置 是否支持鼠标滚动(默认支持)
        /// </summary>
        public bool IsMouseWheelEnable
        {
            get { return (bool)GetValue(IsMouseWheelEnableProperty); }
            set { SetValue(IsMouseWheelEnableProperty, value); }
        }

        /// <summary>
        /// 探针命令
        /// </summary>
        public ICommand ProbeCommand
        {
            get { return (ICommand)GetValue(ProbeCommandProperty); }
            set { SetValue(ProbeCommandProperty, value); }
        }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        /// <summary>
        /// 是否允许操作（字体列表未在刷新中）
        /// </summary>
        public bool IsRefreshEnabled
        {
            get { return (bool)GetValue(IsRefreshEnabledProperty); }
            set { SetValue(IsRefreshEnabledProperty, value); }
        }

        /// <summary>
        /// 用于监听搜索文本
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText",
                typeof(string),
                typeof(TextEditFontComboBox),
                new PropertyMetadata(string.Empty, OnSearchTextChanged));

        /// <summary>
        /// SearchText搜索文本属性变更
        /// </summary>
        private static readonly ActionDebouncer<object> _searchTextChangedDebouncer = new ActionDebouncer<object>(TimeSpan.Zero, null);
        /// <summary>
        /// The static debouncer is shared by every instance and built with a zero delay. The posted
        /// work runs at Background priority on the control's dispatcher and calls resquestBack only
        /// after that pass, so the debouncer is told the work is complete only once filtering has
        /// run.
        /// </summary>
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextEditFontComboBox comboBox)
            {
                _searchTextChangedDebouncer.Debounce(new Action<object, Action>((arg, resquestBack) => {
                    // 使用 UI 线程调度确保顺序执行
                    comboBox.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // 如果弹窗已打开，重新计算过滤结果
                        if (comboBox.comboBox.IsDropDownOpen)
                        {
                            // When the drop-down is closed nothing is filtered here; Popup_Opened
                            // clears the text on every open, which runs this handler again with
                            // the popup showing.
                            comboBox.UpdateFontVisibility();
                        }
                        // Signals completion back to the debouncer after the visibility pass, or
                        // right away when the popup was closed.
                        resquestBack?.Invoke();
                    }), DispatcherPriority.Background);
                }), null, false);
            }
        }

        /// <summary>
        /// 更新字体可见性
        /// </summary>
        private void UpdateFontVisibility()
        {
            // Without a built skeleton there is nothing to filter, so a full rebuild runs instead
            // of a visibility-only pass.
            if (!_isDisplayItemsInitialized || DisplayItems.Count == 0)
            {
                RefreshDisplayItems();
                return;
            }
            // Only TerminalFontInfo entries of the source are considered; a null ItemsSource gives
            // null and leaves visibility untouched.
            var fonts = ItemsSource?.Cast<object>()
                .OfType<TerminalFontInfo>()
                .ToList();
            if (fonts != null)
            {
                UpdateVisibility(fonts);
            }
        }

        /// <summary>
        /// 鼠标滚动
        /// </summary>
        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the event handled keeps the ComboBox from changing its selection on wheel
            // input.
            if (!IsMouseWheelEnable)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 标记控件是否正在更新 SelectedItem，避免递归调用
        /// </summary>
        private bool _isUpdatingSelection = false;

        /// <summary>
        /// 选择项发生变更
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 如果正在更新选中项，直接返回
            if (_isUpdatingSelection)
            {
                // Selection changes caused by this control's own code (SyncSelection,
                // OnSelectedItemChanged, RefreshDisplayItems) set the flag and are ignored here.
                return;
            }

            // 如果选中的是字体项，则确认选项并关闭下拉列表
            if (comboBox.SelectedItem is TerminalFontInfo)
            {
                // 先关闭下拉列表
                comboBox.IsDropDownOpen = false;
                // 检查是否已经同步（避免重复更新）
                var terminalFontInfo = comboBox.SelectedItem as TerminalFontInfo;
                // This check compares FontFamilyName with case-sensitive equality, unlike
                // IsSameFont, which ignores case.
                var currentSelected = this.SelectedItem as TerminalFontInfo;
                // The bound property is written only when the family really differs. If the
                // current value is null, the choice is always written. UpdateSource pushes the value
                // back explicitly, so the choice reaches the bound model.
                if (currentSelected == null || currentSelected.FontFamilyName != terminalFontInfo.FontFamilyName)
                {
                    // 直接更新 DependencyProperty
                    SetValue(SelectedItemProperty, terminalFontInfo);
                    // 反向更新绑定源
                    var bindingExp = BindingOperations.GetBindingExpression(this, SelectedItemProperty);
                    // The expression is null when SelectedItem has no binding, and then only the
                    // local value changes.
                    bindingExp?.UpdateSource();
                }
            }
            // 如果选中的是静态字体项（检查是否为任何静态字体项类型），确保正确同步
            else if (comboBox.SelectedItem is IFontComboBoxStaticItem)
            {
                _isUpdatingSelection = true;
                try
                {
                    SyncSelection();
                }
                finally
                {
                    _isUpdatingSelection = false;
                }
            }
        }

        /// <summary>
        /// SelectedItem 发生变更
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the inner ComboBox in line with the property and decides whether a change
            // counts as a user choice.
            if (d is TextEditFontComboBox textEditFontComboBox)
            {
                if (e.NewValue is TerminalFontInfo selectedFont)
                {
                    // Remembers whether the change came from this control's own guarded code; only
                    // outside changes raise OnSelectedChanged and record a recent font.
                    var wasUpdating = textEditFontComboBox._isUpdatingSelection;

                    // A change to a different object with the same family ignores case, so the
                    // pair "Consolas" and a "consolas" copy only re-points the inner ComboBox; no
                    // event is raised and no recent font is recorded.
                    if (IsSameFont(e.OldValue as TerminalFontInfo, selectedFont))
                    {
                        // The inner ComboBox is reassigned only when it holds a different object,
                        // and the flag keeps ComboBox_SelectionChanged from reacting to that
                        // assignment.
                        if (!ReferenceEquals(textEditFontComboBox.comboBox.SelectedItem, selectedFont))
                        {
                            textEditFontComboBox._isUpdatingSelection = true;
                            try
                            {
                                textEditFontComboBox.comboBox.SelectedItem = selectedFont;
                            }
                            finally
                            {
                                textEditFontComboBox._isUpdatingSelection = false;
                            }
                        }
                        // The same family counts as no real change, so the notification and
                        // recent-font steps below are skipped.
                        return;
                    }

                    // When the change came from guarded code the flag is already true, so the
                    // inner ComboBox is set directly without toggling the flag.
                    if (wasUpdating)
                    {
                        textEditFontComboBox.comboBox.SelectedItem = selectedFont;
                    }
                    else if (!ReferenceEquals(textEditFontComboBox.comboBox.SelectedItem, selectedFont))
                    {
                        // For outside changes the flag is raised around the assignment so
                        // ComboBox_SelectionChanged does not write the value back.
                        textEditFontComboBox._isUpdatingSelection = true;
                        try
                        {
                            textEditFontComboBox.comboBox.SelectedItem = selectedFont;
                        }
                        finally
                        {
                            textEditFontComboBox._isUpdatingSelection = false;
                        }
                    }

                    // Only changes from outside notify listeners and add the family to the recent
                    // list; families that are empty or whitespace are not recorded.
                    if (!wasUpdating)
                    {
                        textEditFontComboBox.OnSelectedChanged?.Invoke(selectedFont);
                        if (!string.IsNullOrWhiteSpace(selectedFont.FontFamilyName))
                        {
                            CustomFontManager.Instance.RecordRecentFont(selectedFont.FontFamilyName);
                        }
                    }
                }
                else if (e.NewValue == null)
                {
                    // A change from null to null does nothing; clearing a real value also clears
                    // the inner ComboBox.
                    if (e.OldValue != null)
                    {
                        textEditFontComboBox.comboBox.SelectedItem = null;
                    }
                }
            }
        }

        /// <summary>
        /// Two nulls count as the same font and one null does not; otherwise the family names are
        /// compared ordinally and ignoring case, so two fonts with null family names also count as
        /// the same.
        /// </summary>
        private static bool IsSameFont(TerminalFontInfo font1, TerminalFontInfo font2)
        {
            if (font1 == null && font2 == null)
            {
                return true;
            }
            if (font1 == null || font2 == null)
            {
                return false;
            }
            return string.Equals(font1.FontFamilyName, font2.FontFamilyName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// IsSetting发生变更
        /// </summary>
        private static void OnIsSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value is checked to be a bool before it is used, and a failed cast leaves
            // IsEnabled as it was.
            var textEditFontComboBox = d as TextEditFontComboBox;
            if (textEditFontComboBox != null)
            {
                if (e.NewValue is bool)
                {
                    bool isSetting = (bool)e.NewValue;
                    textEditFontComboBox.IsEnabled = !isSetting;
                }
            }
        }

        /// <summary>
        /// ItemsSource 发生变更
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The order is detach, attach, then rebuild. Because the view reference differs from
            // _lastItemsSource, the rebuild clears and recreates the skeleton.
            if (d is TextEditFontComboBox textEditFontComboBox)
            {
                textEditFontComboBox.DetachItemsSource(e.OldValue as ICollectionView);
                textEditFontComboBox.AttachItemsSource(e.NewValue as ICollectionView);
                textEditFontComboBox.RefreshDisplayItems();
            }
        }

        /// <summary>
        /// A null view or the view already attached does nothing; otherwise the previous view is
        /// detached first, so at most one view is ever subscribed.
        /// </summary>
        private void AttachItemsSource(ICollectionView view)
        {
            if (view == null || ReferenceEquals(_attachedCollectionView, view)) return;
            DetachItemsSource(_attachedCollectionView);
            _attachedCollectionView = view;
            _attachedCollectionView.CollectionChanged += OnItemsSourceCollectionChanged;
        }

        /// <summary>
        /// Unsubscribes the given view and clears the tracking field only when that view is the one
        /// being tracked.
        /// </summary>
        private void DetachItemsSource(ICollectionView view)
        {
            if (view == null) return;
            view.CollectionChanged -= OnItemsSourceCollectionChanged;
            if (ReferenceEquals(_attachedCollectionView, view))
            {
                _attachedCollectionView = null;
            }
        }

        /// <summary>
        /// 窗体加载完成事件
        /// </summary>
        private void TextEditFontComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Both attach calls check their own state first, so a repeated Loaded does not
            // subscribe twice.
            AttachRecentFontsHandler();
            AttachItemsSource(this.ItemsSource);

            // 为FontInfoTemplateSelector设置ResourceOwner，用于加载主题资源
            if (this.comboBox.ItemTemplateSelector is FontInfoTemplateSelector fontTemplateSelector)
            {
                // The template selector gets this control as its ResourceOwner so it can look up
                // theme resources from here.
                fontTemplateSelector.ResourceOwner = this;
            }

            // 强制重新排布，确保所有项都被正确排序和过滤
            RefreshDisplayItems();

            // 初始化刷新状态检测定时器
            _refreshCheckTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200) // 每200ms检测一次
            };
            // Polls the manager's IsRefreshing flag; while a refresh runs, IsRefreshEnabled is
            // false, and through the binding below the inner ComboBox is disabled.
            _refreshCheckTimer.Tick += (s, args) =>
            {
                // 更新IsRefreshEnabled状态
                IsRefreshEnabled = !CustomFontManager.Instance.IsRefreshing;
            };
            // Unloaded stops this timer, and each later Loaded creates and starts a new one.
            _refreshCheckTimer.Start();

            // 设置ComboBox的IsEnabled绑定，使其与IsRefreshEnabled关联
            comboBox.SetBinding(FrameworkElement.IsEnabledProperty, new Binding("IsRefreshEnabled") { Source = this });
        }

        /// <summary>
        /// 监听源集合变更，自动刷新 DisplayItems
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // ItemsSource 变化时，重置初始化标志
            _isDisplayItemsInitialized = false;
            // The flag is reset before the refresh is queued, so the queued refresh rebuilds. When
            // several changes arrive together, each queues a refresh; if no further change comes,
            // the first rebuilds and the rest only refilter.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RefreshDisplayItems();
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// 监听最近字体变化
        /// </summary>
        private void OnRecentFontsChanged(object sender, EventArgs e)
        {
            // While the list is showing, the rebuild is deferred to ComboBox_DropDownClosed so the
            // items do not change under the user.
            if (comboBox.IsDropDownOpen)
            {
                _pendingRefresh = true;
                return;
            }
            // 重建字体项目以更新显示名称状态
            var fonts = ItemsSource?.Cast<object>()
                .OfType<TerminalFontInfo>()
                .ToList();

            if (fonts != null)
            {
                // 重置所有字体的显示名称状态
                foreach (var font in fonts)
                {
                    // Only the source items are cleared. The recent-section copies are recreated
                    // by the rebuild below, and CreateFontCopy carries over only a non-empty
                    // display name.
                    font.FontDisplayName = string.Empty;
                }
            }
            // 使用初始化设计思想：标记未初始化，由 RefreshDisplayItems 会按需重建
            _isDisplayItemsInitialized = false;
            // Queued at Background priority, so the rebuild runs after pending input and layout
            // work.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RefreshDisplayItems();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 下拉框 Popup 打开时触发
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            // The popup lives in its own window handle, and giving that handle Win32 focus lets
            // keyboard input reach the search box inside it.
            EnsurePopupWin32Focus(sender as Popup);
            // Deferred, and rechecked against IsDropDownOpen, because the popup may already have
            // closed by the time this runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (comboBox.IsDropDownOpen)
                {
                    // Clearing the text runs OnSearchTextChanged, which, with the popup open,
                    // makes every font visible again.
                    SearchText = string.Empty;
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 下拉框关闭时触发
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Closing cancels any pending focus restore so a later rebuild does not pull focus
            // back into a hidden search box.
            _shouldRestoreSearchFocus = false;
            // Consumes the refresh deferred by OnRecentFontsChanged while the list was open.
            if (_pendingRefresh)
            {
                _pendingRefresh = false;
                // 弹窗关闭后执行刷新
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RefreshDisplayItems();
                }), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// 水印文本框加载完成
        /// </summary>
        private void WatermarkTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Cached so that focus requests and state saving can reach the box without a name
                // lookup.
                _searchTextBox = textBox;
            }
        }

        // ProgressBar加载完成
        private void ProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the LoadingAnimation storyboard on the progress bar when the resource lookup
            // finds it; if it is missing, nothing happens.
            var progressBar = sender as ProgressBar;
            if (progressBar != null)
            {
                // 查找资源中的动画板
                var storyboard = TryFindResource("LoadingAnimation") as System.Windows.Media.Animation.Storyboard;
                if (storyboard != null)
                {
                    storyboard.Begin(progressBar);
                }
            }
        }

        /// <summary>
        /// 控件卸载事件
        /// </summary>
        private void TextEditFontComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the subscriptions made in Loaded. The singleton CustomFontManager would
            // otherwise keep a reference to this control through its event handler. DisplayItems
            // is kept as it is.
            DetachRecentFontsHandler();
            DetachItemsSource(_attachedCollectionView);

            // 停止刷新状态检测定时器
            _refreshCheckTimer?.Stop();
        }

        /// <summary>
        /// 附加最近字体变更事件监听
        /// </summary>
        private void AttachRecentFontsHandler()
        {
            // Returns early when already subscribed, so OnRecentFontsChanged is attached at most
            // once.
            if (_isRecentHandlerAttached) return;
            CustomFontManager.Instance.RecentFontsChanged += OnRecentFontsChanged;
            _isRecentHandlerAttached = true;
        }

        /// <summary>
        /// 移除最近字体变更事件监听
        /// </summary>
        private void DetachRecentFontsHandler()
        {
            // Returns early when not subscribed, so calling this twice is harmless.
            if (!_isRecentHandlerAttached) return;
            CustomFontManager.Instance.RecentFontsChanged -= OnRecentFontsChanged;
            _isRecentHandlerAttached = false;
        }

        /// <summary>
        /// 设置 Win32 输入焦点
        /// </summary>
        /// <param name="popup">下拉弹窗</param>
        private void EnsurePopupWin32Focus(Popup popup)
        {
            // Nothing happens when there is no popup or no popup content.
            if (popup?.Child == null) return;
            // The handle is used only when the popup content is hosted in an HwndSource with a
            // non-zero handle.
            var source = PresentationSource.FromVisual(popup.Child) as HwndSource;
            if (source != null && source.Handle != IntPtr.Zero)
            {
                SetFocus(source.Handle);
            }
        }

        /// <summary>
        /// 设置搜索框焦点状态
        /// </summary>
        /// <param name="selectAll">是否全选搜索框内容</param>
        /// <param name="caretIndex">插入符号位置</param>
        /// <param name="selectionLength">选区长度</param>
        private void RequestSearchTextBoxFocus(bool selectAll, int caretIndex = -1, int selectionLength = 0)
        {
            // Falls back to the element named watermarkTextBox when its Loaded event has not yet
            // cached it.
            if (_searchTextBox == null)
            {
                _searchTextBox = FindName("watermarkTextBox") as TextBox;
            }
            var textBox = _searchTextBox;
            if (textBox == null) return;
            // Runs at Input priority after the current work, and reads the field again in case the
            // box changed before the callback runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                textBox = _searchTextBox;
                if (textBox == null) return;
                textBox.Focus();
                // Indexes are clamped to the current text. For example, text "arial" (length 5)
                // with caret 3 and length 4 gives validCaret 3 and validLength min(4, 2) = 2,
                // which selects "al".
                if (selectionLength > 0 && caretIndex >= 0)
                {
                    int maxIndex = textBox.Text?.Length ?? 0;
                    int validCaret = Math.Max(0, Math.Min(caretIndex, maxIndex));
                    int validLength = Math.Max(0, Math.Min(selectionLength, maxIndex - validCaret));
                    textBox.Select(validCaret, validLength);
                }
                else if (caretIndex >= 0)
                {
                    // A caret with no selection is clamped to the range 0 to Text.Length.
                    int maxIndex = textBox.Text?.Length ?? 0;
                    int validCaret = Math.Max(0, Math.Min(caretIndex, maxIndex));
                    textBox.CaretIndex = validCaret;
                }
                else if (selectAll)
                {
                    // Select-all applies only when no caret index was given.
                    textBox.SelectAll();
                }
                else
                {
                    // The default case puts the caret at the end of the text.
                    textBox.CaretIndex = textBox.Text?.Length ?? 0;
                }
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// 保存搜索框状态
        /// </summary>
        private void SaveSearchTextBoxState()
        {
            // State is kept only when keyboard focus is inside the box; otherwise the flag is
            // cleared so nothing is restored.
            var textBox = _searchTextBox;
            if (textBox != null && textBox.IsKeyboardFocusWithin)
            {
                _shouldRestoreSearchFocus = true;
                _savedCaretIndex = textBox.CaretIndex;
                _savedSelectionLength = textBox.SelectionLength;
            }
            else
            {
                _shouldRestoreSearchFocus = false;
            }
        }

        /// <summary>
        /// 恢复搜索框状态
        /// </summary>
        private void RestoreSearchTextBoxState()
        {
            // Does nothing unless a save recorded focus, and the flag is cleared afterwards so
            // each save restores at most once.
            if (!_shouldRestoreSearchFocus) return;
            RequestSearchTextBoxFocus(false, _savedCaretIndex, _savedSelectionLength);
            _shouldRestoreSearchFocus = false;
        }

        /// <summary>
        /// 刷新 DisplayItems 集合 (采用分层直达)
        /// </summary>
        private void RefreshDisplayItems()
        {
            // Calls from another thread are re-posted to the UI thread, because DisplayItems and
            // the bindings must be touched there.
            if (!Dispatcher.CheckAccess())
            {
                // 在后台线程调用时，切换到 UI 线程并异步执行，避免阻塞后台线程
                Dispatcher.BeginInvoke(new Action(() => RefreshDisplayItems()), DispatcherPriority.Background);
                return;
            }

            // ==================== 第零层：记录当前状态 ====================
            SaveSearchTextBoxState();

            // The selected family name is captured before any Clear, because the rebuild may
            // discard the object currently selected.
            string selectedFontName = null;
            if (this.SelectedItem is TerminalFontInfo selectedFont)
            {
                selectedFontName = selectedFont.FontFamilyName;
            }

            // A snapshot of the TerminalFontInfo entries; a null ItemsSource gives null and takes
            // the empty branch.
            var fonts = ItemsSource?.Cast<object>()
                .OfType<TerminalFontInfo>()
                .ToList();

            // ==================== 第一层：初始化支架零件 ====================
            if (fonts == null || fonts.Count == 0)
            {
                // 隐藏所有
                foreach (var item in DisplayItems)
                {
                    // With no fonts, every item is hidden instead of removed, so the skeleton
                    // survives until a source with fonts arrives.
                    if (item is TerminalFontInfo font) font.Visibility = false;
                    else if (item is IFontComboBoxStaticItem staticItem) staticItem.Visibility = false;
                }
                RestoreSearchTextBoxState();
                return;
            }

            // 构建静态分层骨架（Header、Divider...）
            if (!_isDisplayItemsInitialized || !ReferenceEquals(_lastItemsSource, ItemsSource))
            {
                // The skeleton is rebuilt when it was marked stale or when ItemsSource now refers
                // to a different view.
                DisplayItems.Clear();
                _recentHeaderItem = null;
                _sectionDividerItem = null;
                _allHeaderItem = null;
                _isDisplayItemsInitialized = false;
            }

            // ==================== 第二层：首次硬直（Hard Constraint） ====================
            if (!_isDisplayItemsInitialized)
            {
                // Recent names are kept in the manager's order; names with no matching source font
                // are skipped.
                var recentNames = CustomFontManager.Instance.RecentFontFamilyNames;
                var recentFontsData = new List<TerminalFontInfo>();
                foreach (var name in recentNames)
                {
                    // The first font whose family matches ignoring case is used; a name missing
                    // from the source is dropped.
                    var info = fonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, name, StringComparison.OrdinalIgnoreCase));
                    if (info != null)
                    {
                        // 创建字体信息的副本，避免多个ComboBox共享同一个对象实例
                        var fontCopy = CreateFontCopy(info);
                        recentFontsData.Add(fontCopy);
                    }
                }

                // The header is always at index 0, and the later scans of the recent section start
                // at index 1 because of that.
                _recentHeaderItem = new FontRecentHeaderItem();
                DisplayItems.Add(_recentHeaderItem);

                if (recentFontsData.Count > 0)
                {
                    foreach (var rFont in recentFontsData)
                    {
                        if (rFont != null) rFont.Visibility = true;
                        DisplayItems.Add(rFont);
                    }
                }
                else
                {
                    // When no recent font resolves, a copy of the default font fills the section;
                    // if the default is also missing, the section stays empty.
                    var defaultInfo = fonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, CustomFontManager.DefaultFontName, StringComparison.OrdinalIgnoreCase));
                    if (defaultInfo != null)
                    {
                        // 创建字体信息的副本，避免多个ComboBox共享同一个对象实例
                        var fontCopy = CreateFontCopy(defaultInfo);
                        if (fontCopy != null) fontCopy.Visibility = true;
                        DisplayItems.Add(fontCopy);
                    }
                }

                // The divider's index marks the end of the recent section for the search and
                // selection logic.
                _sectionDividerItem = new FontSectionDividerItem();
                DisplayItems.Add(_sectionDividerItem);

                _allHeaderItem = new FontAllHeaderItem();
                DisplayItems.Add(_allHeaderItem);

                _isDisplayItemsInitialized = true;
                // Records which view this skeleton belongs to, so that both the deferred fill and
                // later refreshes can detect a source swap.
                _lastItemsSource = ItemsSource;

                // ==================== 第三层：兜底写实（Soft Constraint） ====================
                // 非阻塞渲染：先让上方 Pin 定位生效，推迟填充 All 巨集集合
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 如果在这 1 帧的间隙中，绑定源突然又变了，丢弃本次过期操作
                    if (!ReferenceEquals(_lastItemsSource, ItemsSource)) return;

                    // The source objects themselves, not copies, fill the all section after the
                    // all-fonts header, at Render priority so the recent section shows first.
                    foreach (var kv in fonts)
                    {
                        if (kv != null) kv.Visibility = true; // 标记为全量可视
                    }
                    foreach (var kv in fonts)
                    {
                        // Until this deferred pass runs, the selection step below sees only the
                        // recent section and may fall back to the plain fonts list.
                        DisplayItems.Add(kv);
                    }

                    // 所有字体加入完毕后，异步预计算未缓存的图片（绕开列表生成周期）
                    PrecomputeFontDisplayNamesAsync(fonts);
                }), DispatcherPriority.Render);
            }

            // ==================== 第四层：搜索投影与高亮校准 ====================
            if (_isDisplayItemsInitialized)
            {
                // Applies the current search to every font item and to the three special items.
                UpdateVisibility(fonts);

                if (!string.IsNullOrWhiteSpace(selectedFontName))
                {
                    TerminalFontInfo matched = null;
                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        // During a search the first displayed item with the name wins, which is a
                        // recent-section copy when one exists, since those come before the
                        // divider.
                        matched = DisplayItems.OfType<TerminalFontInfo>().FirstOrDefault(f => string.Equals(f.FontFamilyName, selectedFontName, StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        // Up to five recent source fonts, used below when the recent section has
                        // no copy with the selected name.
                        var resolvedRecentFonts = ResolveRecentFonts(fonts);
                        var divider = DisplayItems.OfType<FontSectionDividerItem>().FirstOrDefault();
                        // The divider index is -1 when no divider is present, and then the
                        // recent-section scans are skipped.
                        int dividerIndex = divider != null ? DisplayItems.IndexOf(divider) : -1;

                        if (dividerIndex > 0)
                        {
                            // Prefers the copy in the recent section so that the highlight lands
                            // on the top entry.
                            for (int i = 1; i < dividerIndex; i++)
                            {
                                if (DisplayItems[i] is TerminalFontInfo tf && string.Equals(tf.FontFamilyName, selectedFontName, StringComparison.OrdinalIgnoreCase))
                                {
                                    matched = tf;
                                    break;
                                }
                            }
                        }

                        if (matched == null)
                        {
                            matched = resolvedRecentFonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, selectedFontName, StringComparison.OrdinalIgnoreCase));
                            if (matched != null && dividerIndex > 0)
                            {
                                for (int i = 1; i < dividerIndex; i++)
                                {
                                    if (DisplayItems[i] is TerminalFontInfo tf && string.Equals(tf.FontFamilyName, selectedFontName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        matched = tf;
                                        break;
                                    }
                                }
                            }
                        }

                        if (matched == null)
                        {
                            // The all section begins after the divider; the all-fonts header at
                            // the next index is not a TerminalFontInfo, so it is skipped.
                            for (int i = dividerIndex > 0 ? dividerIndex + 1 : 1; i < DisplayItems.Count; i++)
                            {
                                if (DisplayItems[i] is TerminalFontInfo tf && string.Equals(tf.FontFamilyName, selectedFontName, StringComparison.OrdinalIgnoreCase))
                                {
                                    matched = tf;
                                    break;
                                }
                            }
                        }

                        if (matched == null)
                        {
                            // Last resort: the source list itself, for example before the deferred
                            // pass has appended the all section.
                            matched = fonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, selectedFontName, StringComparison.OrdinalIgnoreCase));
                        }
                    }

                    if (matched != null)
                    {
                        // When the family differs, both sides are updated under the flag; the
                        // property callback then sees wasUpdating set, so it raises no event and
                        // records no recent font.
                        if (!IsSameFont(this.SelectedItem as TerminalFontInfo, matched))
                        {
                            _isUpdatingSelection = true;
                            try
                            {
                                base.SetValue(SelectedItemProperty, matched);
                                this.comboBox.SelectedItem = matched;
                            }
                            finally
                            {
                                _isUpdatingSelection = false;
                            }
                        }
                        else if (!ReferenceEquals(this.comboBox.SelectedItem, matched))
                        {
                            _isUpdatingSelection = true;
                            try
                            {
                                // Same family but a different object: only the inner ComboBox is
                                // re-pointed to the displayed instance.
                                this.comboBox.SelectedItem = matched;
                            }
                            finally
                            {
                                _isUpdatingSelection = false;
                            }
                        }
                    }
                    else
                    {
                        // 如果当前选择的字体已被删除，则选择最接近的最近字体，否则使用默认字体
                        var nextAvailableFont = FindNextAvailableRecentFont(fonts, selectedFontName);
                        // The selected family is no longer in the source. If neither a remaining
                        // recent font nor the default exists, the selection is left unchanged.
                        if (nextAvailableFont != null)
                        {
                            // A displayed item with the replacement's family is preferred, so a
                            // recent-section copy wins over the source object.
                            matched = DisplayItems.OfType<TerminalFontInfo>().FirstOrDefault(f => string.Equals(f.FontFamilyName, nextAvailableFont.FontFamilyName, StringComparison.OrdinalIgnoreCase));
                            if (matched == null) matched = nextAvailableFont;
                            
                            if (!IsSameFont(this.SelectedItem as TerminalFontInfo, matched))
                            {
                                _isUpdatingSelection = true;
                                try
                                {
                                    base.SetValue(SelectedItemProperty, matched);
                                    this.comboBox.SelectedItem = matched;
                                }
                                finally
                                {
                                    _isUpdatingSelection = false;
                                }
                            }
                            else if (!ReferenceEquals(this.comboBox.SelectedItem, matched))
                            {
                                _isUpdatingSelection = true;
                                try
                                {
                                    this.comboBox.SelectedItem = matched;
                                }
                                finally
                                {
                                    _isUpdatingSelection = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a selected family, SyncSelection aligns the inner ComboBox with
                    // SelectedItem, which ends up null when SelectedItem is not a font.
                    SyncSelection();
                }
            }
            // Puts back the caret and selection saved at the start, only if the search box had
            // focus then.
            RestoreSearchTextBoxState();
        }

        /// <summary>
        /// 通过 Dispatcher 分批预计算字体显示名称，平滑过渡防止冻结UI
        /// </summary>
        private void PrecomputeFontDisplayNamesAsync(List<TerminalFontInfo> fonts)
        {
            // Returns without queuing anything when a run is already active or the list is null or
            // empty.
            if (_isPrecomputingFontDisplayNames || fonts == null || fonts.Count <= 0) return;

            _isPrecomputingFontDisplayNames = true;
            // Captured by the closure and advanced batch by batch across dispatcher passes.
            int currentIndex = 0;

            // 防止队列打乱，直接通过 Dispatcher 串列调度
            Action processNext = null;
            // Declared as null first so the lambda can queue itself again.
            processNext = () =>
            {
                if (currentIndex >= fonts.Count)
                {
                    _isPrecomputingFontDisplayNames = false;
                    return;
                }

                // 每批处理 10项，平缓填充
                int batchEnd = Math.Min(currentIndex + 10, fonts.Count);
                // Each pass reads the display name of up to 10 fonts. For example, 25 fonts take
                // three passes: 0–9, 10–19 and 20–24.
                for (int i = currentIndex; i < batchEnd; i++)
                {
                    var fontInfo = fonts[i];
                    if (fontInfo != null)
                    {
                        // 直接触发属性 getter
                        var _ = fontInfo.FontDisplayName;
                    }
                }

                // The next pass resumes where this batch stopped.
                currentIndex = batchEnd;

                // 如果还有剩余，用 Background 优先级推送给下一周期去执行
                if (currentIndex < fonts.Count)
                {
                    // Background priority lets input and rendering run between batches.
                    Dispatcher.BeginInvoke(processNext, DispatcherPriority.Background);
                }
                else
                {
                    // The flag is cleared as soon as the last batch finishes, so a later call can
                    // start a new run.
                    _isPrecomputingFontDisplayNames = false;
                }
            };

            // The first batch also runs later, never inside the caller's pass.
            Dispatcher.BeginInvoke(processNext, DispatcherPriority.Background);
        }

        /// <summary>
        /// 更新字体项的可见性
        /// </summary>
        private void UpdateVisibility(List<TerminalFontInfo> fonts)
        {
            // Matching is a case-insensitive substring test; the value is null when the search is
            // blank, and the loops below then use no text.
            var searchTextLower = string.IsNullOrWhiteSpace(SearchText) ? null : SearchText.ToLowerInvariant();
            bool isSearchEmpty = string.IsNullOrWhiteSpace(SearchText);

            // 1. 提取特殊条目的快速引用
            if (_recentHeaderItem != null) _recentHeaderItem.Visibility = isSearchEmpty;
            // The divider and both headers show only when there is no search.
            if (_sectionDividerItem != null) _sectionDividerItem.Visibility = isSearchEmpty;
            if (_allHeaderItem != null) _allHeaderItem.Visibility = isSearchEmpty;

            // 2. 获取分割线的索引
            int dividerIndex = -1;
            // Stays -1 when there is no divider, which turns off the duplicate hiding below.
            if (_sectionDividerItem != null) dividerIndex = DisplayItems.IndexOf(_sectionDividerItem);

            // 3. 预构建搜索忽略集（List[1..dividerIndex-1]）
            var searchIgnoredFonts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Collects the family names of recent-section fonts that match the search, so their
            // duplicates in the all section can be hidden.
            if (!string.IsNullOrWhiteSpace(SearchText) && dividerIndex > 0)
            {
                for (int i = 1; i < dividerIndex; i++)
                {
                    if (DisplayItems[i] is TerminalFontInfo tf)
                    {
                        // A font matches when either its family name or its display name contains
                        // the text.
                        bool matches = (!string.IsNullOrEmpty(tf.FontFamilyName) && tf.FontFamilyName.ToLowerInvariant().Contains(searchTextLower)) ||
                                       (!string.IsNullOrEmpty(tf.FontDisplayName) && tf.FontDisplayName.ToLowerInvariant().Contains(searchTextLower));
                        if (matches && !string.IsNullOrEmpty(tf.FontFamilyName))
                        {
                            searchIgnoredFonts.Add(tf.FontFamilyName);
                        }
                    }
                }
            }

            // 4. 唯一一次线性扫描全部项
            for (int i = 0; i < DisplayItems.Count; i++)
            {
                if (DisplayItems[i] is TerminalFontInfo font)
                {
                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        bool matchesSearch = (!string.IsNullOrEmpty(font.FontFamilyName) && font.FontFamilyName.ToLowerInvariant().Contains(searchTextLower)) ||
                                             (!string.IsNullOrEmpty(font.FontDisplayName) && font.FontDisplayName.ToLowerInvariant().Contains(searchTextLower));

                        // For example, a search for "cons" with Consolas in both sections shows
                        // the recent copy and hides the all-section entry; items before the
                        // divider use the plain match.
                        if (matchesSearch && dividerIndex > 0 && i > dividerIndex)
                        {
                            // 在 dividerIndex 之后的项：如果它已经在 List[1..dividerIndex-1] 中出现，则隐藏
                            if (!string.IsNullOrEmpty(font.FontFamilyName) && searchIgnoredFonts.Contains(font.FontFamilyName))
                            {
                                font.Visibility = false;
                            }
                            else
                            {
                                font.Visibility = true;
                            }
                        }
                        else
                        {
                            font.Visibility = matchesSearch;
                        }
                    }
                    else
                    {
                        // With an empty search every font item is shown.
                        font.Visibility = true;
                    }
                }
            }
        }

        /// <summary>
        /// 创建字体信息的副本
        /// </summary>
        /// <param name="source">源字体信息</param>
        /// <returns>字体信息的副本</returns>
        private TerminalFontInfo CreateFontCopy(TerminalFontInfo source)
        {
            // A null source throws ArgumentNullException instead of producing an empty copy.
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // 创建新的TerminalFontInfo实例并复制所有属性
            var copy = new TerminalFontInfo
            {
                FontFamilyName = source.FontFamilyName,
                FontPath = source.FontPath,
                FontFamily = source.FontFamily,
                FontType = source.FontType,
                IsLocalAdd = source.IsLocalAdd,
                SerialNum = source.SerialNum,
                IsChecked = source.IsChecked,
                IsCanDelete = source.IsCanDelete,
                IsRecent = source.IsRecent,
                RecentOrder = source.RecentOrder,
                Visibility = source.Visibility
            };

            // 复制已缓存的显示名称以避免重新生成
            if (!string.IsNullOrEmpty(source.FontDisplayName))
            {
                // Only a non-empty cached name is carried over; otherwise the copy keeps its own
                // value.
                copy.FontDisplayName = source.FontDisplayName;
            }

            // The copy is a separate object, so changing its Visibility does not affect the source
            // item.
            return copy;
        }

        /// <summary>
        /// 解析当前可用的最近字体项
        /// </summary>
        /// <param name="fonts">全部字体集合</param>
        private List<TerminalFontInfo> ResolveRecentFonts(IReadOnlyCollection<TerminalFontInfo> fonts)
        {
            // Returns source fonts (not copies) for at most the first five recent names, in recent
            // order.
            var resolved = new List<TerminalFontInfo>();
            // Only the first five names are looked up, even if the manager holds more.
            foreach (var fontName in CustomFontManager.Instance.RecentFontFamilyNames.Take(5))
            {
                var matched = fonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, fontName, StringComparison.OrdinalIgnoreCase));
                // The same source font is added only once, compared by reference.
                if (matched != null && !resolved.Contains(matched))
                {
                    resolved.Add(matched);
                }
            }
            return resolved;
        }

        /// <summary>
        /// 查找删除字体后最接近的最近字体，如果没有找到则返回默认字体
        /// </summary>
        /// <param name="fonts">当前字体列表</param>
        /// <param name="removedFontName">已删除的字体名称</param>
        /// <returns>下一个最接近的可用字体</returns>
        private TerminalFontInfo FindNextAvailableRecentFont(IReadOnlyCollection<TerminalFontInfo> fonts, string removedFontName)
        {
            // 获取当前最近字体列表并过滤掉已删除的字体
            var remainingRecentFonts = CustomFontManager.Instance.RecentFontFamilyNames
                .Where(name => !string.Equals(name, removedFontName, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // 按顺序查找第一个存在的字体
            foreach (var fontName in remainingRecentFonts)
            {
                // The first remaining recent name that exists in fonts wins. For example, recent
                // [A, B, C] with A removed and B missing returns C.
                var matchedFont = fonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, fontName, StringComparison.OrdinalIgnoreCase));
                if (matchedFont != null)
                {
                    return matchedFont;
                }
            }

            // 如果没有找到任何最近字体，则尝试找到默认字体
            var defaultFontName = CustomFontManager.DefaultFontName;
            // Falls back to the default font, and returns null when that is missing too.
            return fonts.FirstOrDefault(f => string.Equals(f.FontFamilyName, defaultFontName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 同步 ComboBox.SelectedItem 到 ViewModel，确保新项目在显示前已被选中
        /// </summary>
        private void SyncSelection()
        {
            // Does nothing while another guarded update is running.
            if (_isUpdatingSelection) return;
            _isUpdatingSelection = true;
            try
            {
                var selected = this.SelectedItem;
                var selectedFont = selected as TerminalFontInfo;

                if (selectedFont != null)
                {
                    // 在头部区域（分割线之前）查找匹配项
                    TerminalFontInfo headerMatch = null;
                    // The recent section is searched first, so a copy above the divider is
                    // preferred over the all-section source item.
                    var divider = DisplayItems.OfType<FontSectionDividerItem>().FirstOrDefault();
                    if (divider != null)
                    {
                        var dividerIdx = DisplayItems.IndexOf(divider);
                        headerMatch = DisplayItems.Take(dividerIdx).OfType<TerminalFontInfo>()
                            .FirstOrDefault(f => string.Equals(f.FontFamilyName, selectedFont.FontFamilyName, StringComparison.OrdinalIgnoreCase));
                    }

                    if (headerMatch == null)
                    {
                        headerMatch = DisplayItems.OfType<TerminalFontInfo>()
                            .FirstOrDefault(f => string.Equals(f.FontFamilyName, selectedFont.FontFamilyName, StringComparison.OrdinalIgnoreCase));
                    }

                    if (headerMatch != null)
                    {
                        // Assigning SelectedItem here runs its callback with the flag already set,
                        // so no OnSelectedChanged is raised.
                        if (!IsSameFont(this.SelectedItem as TerminalFontInfo, headerMatch)) SelectedItem = headerMatch;
                        this.comboBox.SelectedItem = headerMatch;
                    }
                    else
                    {
                        // With no displayed item of that family, the inner ComboBox is given the
                        // selected object itself.
                        this.comboBox.SelectedItem = selectedFont;
                    }
                }
                else
                {
                    // When SelectedItem is null or not a font, the inner ComboBox selection is
                    // cleared.
                    this.comboBox.SelectedItem = null;
                }
            }
            finally
            {
                _isUpdatingSelection = false;
            }
        }

    }
}
