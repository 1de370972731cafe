/*
 * User control for picking an entry animation. Setting InAnimationList rebuilds GroupAnimationType
 * by grouping the MemberValue items on Type, and selects the first item if nothing is selected
 * yet. A button toggles a popup listing the groups; picking an item sets SelectedAnimation and
 * closes it, and on opening the popup scrolls roughly to the group holding the current selection.
 * While loaded, the control reacts to app language changes by passing copies of both collections
 * to MemberValue.UpdateMember and GroupData.UpdateKey.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Common.Component.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Brireria.UI.Program.View.RightProperty.Common
{
    /// <summary>
    /// InAnimationPicker.xaml 的交互逻辑
    /// </summary>
    public partial class InAnimationPicker : UserControl
    {
        public InAnimationPicker()
        {
            InitializeComponent();
            // Subscribes to a static app-wide event while loaded and unsubscribes when unloaded,
            // so the event does not keep a discarded control reachable.
            Loaded += (s, e) =>
            {
                // Removing before adding means a control that is loaded more than once holds one
                // handler, not several.
                Config.CommonAppConfig.AppLanguageChanged -= LangChanged;
                Config.CommonAppConfig.AppLanguageChanged += LangChanged;
            };
            Unloaded += (s, e) => Config.CommonAppConfig.AppLanguageChanged -= LangChanged;
        }
        /// <summary>
        /// 语言发生了改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LangChanged(object? sender, Config.LanguageType e)
        {
            // Each collection is copied into a list given its final length up front with SetCount,
            // then filled through a span over its backing array. The update methods get these
            // copies, not the bound collections. Any exception is logged and swallowed, so a
            // failure in the member update also skips the group update.
            try
            {
                NLogHelper.LogDebug($"InAnimationPicker LangChanged {e}");
                var inAnimations = InAnimationList;
                var inAnimationSnapshot = new List<MemberValue>(inAnimations.Count);
                CollectionsMarshal.SetCount(inAnimationSnapshot, inAnimations.Count);
                var inAnimationSpan = CollectionsMarshal.AsSpan(inAnimationSnapshot);
                int i = 0;
                foreach (var item in inAnimations)
                    inAnimationSpan[i++] = item;
                MemberValue.UpdateMember(inAnimationSnapshot); // 批量回填
                var groupAnimations = GroupAnimationType;
                var groupSnapshot = new List<GroupData>(groupAnimations.Count);
                CollectionsMarshal.SetCount(groupSnapshot, groupAnimations.Count);
                var groupSpan = CollectionsMarshal.AsSpan(groupSnapshot);
                i = 0;
                foreach (var item in groupAnimations)
                    groupSpan[i++] = item;
                GroupData.UpdateKey(groupSnapshot); // 批量回填
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }
        /// <summary>
        /// 值
        /// </summary>
        public ObservableCollection<GroupData> GroupAnimationType
        {
            get { return (ObservableCollection<GroupData>)GetValue(GroupAnimationTypeProperty); }
            set { SetValue(GroupAnimationTypeProperty, value); }
        }
        /// <summary>
        /// The default collection is one instance, shared by every picker that never sets this
        /// property.
        /// </summary>
        public static readonly DependencyProperty GroupAnimationTypeProperty =
            DependencyProperty.Register("GroupAnimationType", typeof(ObservableCollection<GroupData>),
            typeof(InAnimationPicker),
            new PropertyMetadata(new ObservableCollection<GroupData>()));
        /// <summary>
        /// 进出原数据
        /// </summary>
        public ObservableCollection<MemberValue> InAnimationList
        {
            get { return (ObservableCollection<MemberValue>)GetValue(InAnimationListProperty); }
            set { SetValue(InAnimationListProperty, value); }
        }

        /// <summary>
        /// The change callback does not run for the default value, so GroupAnimationType stays
        /// empty until a list is assigned.
        /// </summary>
        public static readonly DependencyProperty InAnimationListProperty =
            DependencyProperty.Register("InAnimationList", typeof(ObservableCollection<MemberValue>),
            typeof(InAnimationPicker),
            new PropertyMetadata(new ObservableCollection<MemberValue>(), OnInAnimationListChanged));

        /// <summary>
        /// Grouping keeps each Type in order of first appearance: items of types A, B, A give group
        /// A with two items, then B. Only assigning a new collection regroups; adding to the
        /// current one does not. When raised by SelectedAnimation, NewValue is a MemberValue, the
        /// cast yields null and nothing happens, so setting the selection below does not recurse.
        /// </summary>
        private static void OnInAnimationListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as InAnimationPicker;
            if (control is not null)
            {
                var newAnimationList = e.NewValue as ObservableCollection<MemberValue>;

                if (newAnimationList != null)
                {
                    var groupedAnimationList = newAnimationList
                    .GroupBy(p => p.Type)
                    .Select(g => new GroupData
                    {
                        Key = g.Key,
                        Items = new ObservableCollection<MemberValue>(g.ToList())
                    });

                    control.GroupAnimationType = new ObservableCollection<GroupData>(groupedAnimationList);
                    // An existing selection is kept even if the new list lacks it; an empty list
                    // leaves it null.
                    if (control.SelectedAnimation == null)
                    {
                        control.SelectedAnimation = newAnimationList.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// 选择动画
        /// </summary>
        public MemberValue SelectedAnimation
        {
            get { return (MemberValue)GetValue(SelectedAnimationProperty); }
            set { SetValue(SelectedAnimationProperty, value); }
        }
        /// <summary>
        /// Shares the list's change callback, which ignores non-list values, so a selection change
        /// causes no regrouping.
        /// </summary>
        public static readonly DependencyProperty SelectedAnimationProperty =
            DependencyProperty.Register("SelectedAnimation", typeof(MemberValue),
            typeof(InAnimationPicker),
            new PropertyMetadata(null, OnInAnimationListChanged));

        private void InAnimButton_Click(object sender, RoutedEventArgs e)
        {
            Mediunpopup.IsOpen = !Mediunpopup.IsOpen;
        }

        /// <summary>
        /// Each item's DataContext is its MemberValue; the popup closes even when none is found.
        /// </summary>
        private void AnimItemButton_Click(object sender, RoutedEventArgs e)
        {
            var senders = sender as TwoImageToggleVerticalButton;
            if (senders != null)
            {
                var v = senders.DataContext as MemberValue;
                if (v != null)
                {
                    SelectedAnimation = v;
                }
            }
            Mediunpopup.IsOpen = false;
        }

        /// <summary>
        /// number ends as the 1-based index of the first group holding the selection's Member, or
        /// the group count when none does. The last group, no match or no groups scroll to the end;
        /// the first two scroll to the top. Otherwise the offset is proportional: 10 groups,
        /// selection in group 4, 500 scrollable pixels give 4 / 10 × 500 = 200.
        /// </summary>
        private void Mediunpopup_Opened(object sender, EventArgs e)
        {
            int number = 0;
            foreach (var item in GroupAnimationType)
            {
                bool exists = item.Items
                    .ToList().Exists(r => r.Member == SelectedAnimation?.Member);
                number++;
                if (exists) break;
            }
            if (number == GroupAnimationType.Count)
            {
                scroll.ScrollToEnd();
            }
            else if (number <= 2)
            {
                scroll.ScrollToVerticalOffset(0);
            }
            else
            {
                double maxOffset = scroll.ExtentHeight - scroll.ViewportHeight;
                double targetOffset = ((double)number / GroupAnimationType.Count * maxOffset);
                scroll.ScrollToVerticalOffset(targetOffset);
            }
        }
    }
}
