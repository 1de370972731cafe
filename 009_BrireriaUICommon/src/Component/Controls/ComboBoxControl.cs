/*
 * Extends ComboBox with an optional type-to-filter mode and extra description, visibility and
 * error properties. With search on, key presses filter a snapshot of the full item list and write
 * the matches into the collection that ItemsSource is bound to, which is found by reflection on
 * the binding's source. Closing the drop-down refills that collection from the snapshot and
 * reselects the matching item. The snapshot, the refilling flag and FlagSelectChangedDealed are
 * shared across the handlers, so the item and selection events caused by these rewrites do not
 * discard the snapshot or trigger the selection logic.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    public class ComboBoxControl : ComboBox
    {
        public static readonly DependencyProperty IsSearchEnableProperty;
        public static readonly DependencyProperty DescWidthProp;
        public static readonly DependencyProperty DescProp;
        public static readonly DependencyProperty MajorVisbilityProp;
        public static readonly DependencyProperty DescForegroundProp;
        public static readonly DependencyProperty IsErrorProperty;

        #region Constructor

        static ComboBoxControl()
        {
            // Registered without metadata, so the value defaults to false and search mode starts
            // off.
            IsSearchEnableProperty = DependencyProperty.Register("IsSearchEnableProperty", typeof(bool), typeof(ComboBoxControl));
            // Defaults to GridLength.Auto unless a width is set.
            DescWidthProp = DependencyProperty.Register("DescWidth", typeof(GridLength), typeof(ComboBoxControl), new PropertyMetadata(GridLength.Auto));
            // The change callback has an empty body, so a new Desc value runs no logic in this
            // class.
            DescProp = DependencyProperty.Register("Desc", typeof(string), typeof(ComboBoxControl),
                new FrameworkPropertyMetadata(new PropertyChangedCallback((s, e) =>
                {
                })));
            // Defaults to Collapsed.
            MajorVisbilityProp = DependencyProperty.Register("MajorVisibility", typeof(Visibility), typeof(ComboBoxControl), new PropertyMetadata(Visibility.Collapsed));
            DescForegroundProp = DependencyProperty.Register("DescForeground", typeof(System.Windows.Media.Brush), typeof(ComboBoxControl));
            IsErrorProperty = DependencyProperty.Register("IsError", typeof(bool), typeof(ComboBoxControl));

            // Points the default style lookup at this type, so a theme style keyed to
            // ComboBoxControl is used instead of the plain ComboBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxControl), new FrameworkPropertyMetadata(typeof(ComboBoxControl)));
        }
        #endregion


        #region GET SET

        public Visibility MajorVisibility
        {
            get { return (Visibility)GetValue(MajorVisbilityProp); }
            set { SetValue(MajorVisbilityProp, value); }
        }
        public System.Windows.Media.Brush DescForeground
        {
            get { return (System.Windows.Media.Brush)GetValue(DescForegroundProp); }
            set { SetValue(DescForegroundProp, value); }
        }

        public string Desc
        {
            get
            {
                return (string)GetValue(DescProp);
            }
            set { SetValue(DescProp, value); }
        }
        public GridLength DescWidth
        {
            get
            {
                return (GridLength)GetValue(DescWidthProp);
            }
            set { SetValue(DescWidthProp, value); }
        }
        /// <summary>
        /// OnSearchKeyUp sets this to true only while it clears the bound list, so the selection
        /// handler returns at once instead of acting on the selection loss that the clear causes.
        /// </summary>
        public bool FlagSelectChangedDealed { get; set; } = false;
        /// <summary>
        /// Snapshot of the full item list, taken from ItemsSource the first time it is needed;
        /// later filtering rebuilds ItemsSource from this copy. Any change to the list that the
        /// filter or restore did not make empties it, so it is taken again from the new list.
        /// </summary>
        private readonly ObservableCollection<object> DataSoruce = new ObservableCollection<object>();
        /// <summary>
        /// True while OnDropDownClosed or OnSearchKeyUp rewrite the bound list, so the resulting
        /// item changes leave the snapshot intact.
        /// </summary>
        private bool refilling;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (!refilling) DataSoruce.Clear();
        }

        public bool IsSearchEnable
        {
            get { return (bool)GetValue(IsSearchEnableProperty); }

            set
            {

                // Turning search on makes the box editable and replaces the built-in prefix text
                // search with the substring filter below. Setting false only stores the value and
                // leaves the handlers and the editable state as they are.
                if (value)
                {
                    IsTextSearchEnabled = false;
                    IsEditable = true;
                    // The handlers are attached in this CLR setter, so they are hooked up only
                    // when this property is assigned true.
                    this.KeyUp += OnSearchKeyUp;
                    this.SelectionChanged += NovaComboBox_SelectionChanged;
                    DropDownClosed += OnDropDownClosed;
                }


                SetValue(IsSearchEnableProperty, value);


            }
        }

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        private void NovaComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only when the selection changes while the drop-down is closed.
            if (!(sender as ComboBoxControl).IsDropDownOpen)
            {
                if (FlagSelectChangedDealed)
                {
                    return;
                }
                var comboBox = sender as ComboBoxControl;

                // Takes the snapshot from ItemsSource if it is empty, the same first step the
                // other handlers use.
                if (ItemsSource != null && DataSoruce.Count == 0)
                {
                    foreach (var item in ItemsSource)
                    {
                        DataSoruce.Add(item);
                    }
                }

                var bindingExpression = comboBox.GetBindingExpression(ItemsSourceProperty);
                // Reads the bound source property by reflection to get the view model's own list.
                // This is null when ItemsSource is not set through a binding, and the method then
                // stops.
                var collections = (IList)bindingExpression?.ResolvedSource?.GetType().GetProperty(bindingExpression.ResolvedSourcePropertyName)?.GetValue(bindingExpression?.ResolvedSource);
                if (DataSoruce == null || DataSoruce.Count <= 0 || collections == null)
                {
                    return;
                }

                // Continues only when the bound list is as long as the snapshot, meaning it is not
                // currently narrowed by a search.
                if (collections.Count == DataSoruce.Count)
                {
                    var newItems = new ObservableCollection<object>();
                    var tempPropName = DisplayMemberPath;
                    // The property lookup uses the first snapshot item's type, so every item is
                    // assumed to share that type.
                    var targetProp = DataSoruce[0].GetType().GetProperty(tempPropName);

                    if (string.IsNullOrEmpty(tempPropName))
                    {
                        foreach (var item in DataSoruce)
                        {
                            if (item != null && item.ToString().Contains(Text))
                            {
                                newItems.Add(item);
                            }

                        }
                    }
                    else
                    {
                        foreach (var item in DataSoruce)
                        {
                            if (targetProp != null)
                            {
                                var propVale = targetProp?.GetValue(item);
                                if (propVale != null)
                                {
                                    if (propVale.ToString().ToUpper().Contains(Text.ToUpper(), StringComparison.OrdinalIgnoreCase))
                                    {
                                        newItems.Add(item);
                                    }
                                }
                            }

                        }
                    }

                }
            }
        }

        /// <summary>
        /// 关闭下拉时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            // Undoes any filtering when the drop-down closes. It first works out, from the
            // narrowed list, which item should stay selected, then refills the bound list from the
            // snapshot.
            ComboBox comboBox = (ComboBox)sender;

            if (!comboBox.IsDropDownOpen)
            {
                var selectData = comboBox.SelectedItem;
                var curText = comboBox.Text;

                var bindingExpression = comboBox.GetBindingExpression(ItemsSourceProperty);
                var itemsSourcePropertyInfo = bindingExpression?.ResolvedSource?.GetType().GetProperty(bindingExpression.ResolvedSourcePropertyName);
                if (ItemsSource != null && DataSoruce.Count == 0)
                {
                    foreach (var item in ItemsSource)
                    {
                        DataSoruce.Add(item);
                    }
                }
                if (DataSoruce == null || DataSoruce.Count <= 0)
                {
                    return;
                }

                var DisplayMemberPath = base.DisplayMemberPath;
                var FirstProp = DataSoruce[0].GetType().GetProperty(DisplayMemberPath);
                // 获取ComboBox的ItemsSource属性对应的值
                var itemsSource = itemsSourcePropertyInfo?.GetValue(bindingExpression?.ResolvedSource) as IList;
                // There is nothing to restore when the list is not bound or already holds as many
                // items as the snapshot.
                if (itemsSource == null || (DataSoruce.Count > 0 && itemsSource.Count == DataSoruce.Count))
                {
                    return;
                }
                //当前选中项为范围外数据
                //当前选中的数据过滤了 则需要进行智能选中
                if (itemsSource.Count != DataSoruce.Count)
                {
                    var flagChanged = false;
                    // Searches the narrowed list for the item whose display value equals the
                    // selected item's, or the typed text when nothing is selected, ignoring case.
                    // Without a match, the first narrowed item is used. Example: Apple, Banana,
                    // Cherry narrowed to Banana, with nothing selected: text "banana" matches
                    // Banana, and text "ban" matches nothing, so it also falls back to Banana as
                    // the first item.
                    for (int i = 0; i < itemsSource.Count; i++)
                    {
                        var itemObject = itemsSource[i];
                        if (selectData != null)
                        {
                            // FirstProp is null when DisplayMemberPath names no property on the
                            // first item's type; the interpolation then compares the items'
                            // ToString text.
                            if (string.Compare($"{(FirstProp != null ? FirstProp.GetValue(itemObject) : itemObject)}", $"{(FirstProp != null ? FirstProp.GetValue(selectData) : selectData)}", true) == 0)
                            {
                                selectData = itemObject;
                                flagChanged = true;
                                break;
                            }

                        }
                        else
                        {
                            if (string.Compare($"{(FirstProp != null ? FirstProp.GetValue(itemObject) : itemObject)}", curText, true) == 0)
                            {
                                selectData = itemObject;
                                flagChanged = true;
                                break;
                            }
                        }
                    }
                    if (!flagChanged && itemsSource.Count > 0)
                    {
                        selectData = itemsSource[0];
                    }
                }

                // Refills the bound list from the snapshot in order and reselects the item whose
                // display value matches, case-insensitively; the rest of the snapshot is still added
                // back after that match.
                refilling = true;
                itemsSource.Clear();
                for (int i = 0; i < DataSoruce.Count; i++)
                {
                    var itemObject = DataSoruce[i];
                    itemsSource.Add(itemObject);
                    if (selectData != null && string.Compare($"{(FirstProp != null ? FirstProp.GetValue(itemObject) : itemObject)}", $"{(FirstProp != null ? FirstProp.GetValue(selectData) : selectData)}", true) == 0)
                    {
                        SelectedItem = itemObject;
                        // Cleared after the first hit, so later items with the same display value
                        // do not take over the selection.
                        selectData = null;
                    }
                }
                refilling = false;
            }
        }

        #endregion


        #region Private Methods
        private void OnSearchKeyUp(object s, System.Windows.Input.KeyEventArgs e)
        {
            // Enter and Alt-related keys are ignored, so confirming a choice or using menu keys
            // does not refilter the list.
            if (e.Key == Key.Enter || e.Key == Key.System || e.Key == Key.LeftAlt)
            {
                return;
            }
            ComboBoxControl comboBox = s as ComboBoxControl;
            var newItems = new ObservableCollection<object>();
            if (ItemsSource != null && DataSoruce.Count == 0)
            {
                foreach (var item in ItemsSource)
                {
                    DataSoruce.Add(item);
                }
            }

            var tempPropName = DisplayMemberPath;
            if (DataSoruce == null || DataSoruce.Count <= 0)
            {
                return;
            }
            // The property is looked up on the first snapshot item's type and then used for all
            // items.
            var targetProp = DataSoruce[0].GetType().GetProperty(tempPropName);

            // Without DisplayMemberPath, ToString is matched case-sensitively; with it, the
            // property value is matched ignoring case. Example: display values Apple and Banana
            // with text "AN" keep only Banana.
            if (string.IsNullOrEmpty(tempPropName))
            {
                foreach (var item in DataSoruce)
                {
                    if (item != null && item.ToString().Contains(Text))
                    {
                        newItems.Add(item);
                    }

                }
            }
            else
            {
                foreach (var item in DataSoruce)
                {
                    var propVale = targetProp?.GetValue(item);
                    if (propVale != null)
                    {
                        if (propVale.ToString().ToUpper().Contains(this.Text.ToUpper(), StringComparison.OrdinalIgnoreCase))
                        {
                            // Matches are added as the snapshot's own items, so the bound list
                            // keeps the view model's objects.
                            newItems.Add(item);
                        }
                    }
                }
            }

            // Writes go to the view model's collection found by reflection, not to ItemsSource
            // itself. If ItemsSource is not bound, itemsSource is null and the list is left as it
            // was.
            var bindingExpression = comboBox?.GetBindingExpression(ItemsSourceProperty);
            var itemsSourcePropertyInfo = bindingExpression?.ResolvedSource.GetType().GetProperty(bindingExpression.ResolvedSourcePropertyName);
            // 获取ComboBox的ItemsSource属性对应的值
            var itemsSource = itemsSourcePropertyInfo?.GetValue(bindingExpression?.ResolvedSource) as IList;

            // The text is saved first because clearing the list can drop the selection and with it
            // the typed text.
            var textTemp = Text;
            refilling = true;
            FlagSelectChangedDealed = true;
            itemsSource?.Clear();
            FlagSelectChangedDealed = false;
            //数据byTxt过滤成功后会接手SelectionChanged事件 导致丢失值删完再重新赋值一下
            if (!string.IsNullOrWhiteSpace(textTemp) && string.IsNullOrWhiteSpace(Text))
            {
                Text = textTemp;
                // Puts the caret back at the end, so typing continues after the restored text.
                var textBox = (TextBox)Template.FindName("PART_EditableTextBox", this);
                textBox.SelectionStart = textBox.Text.Length;
            }

            // With matches, only the matches are shown. With no match and non-empty text, the
            // whole snapshot is shown again; for example, text "zz" brings back every item. With
            // empty text, newItems already holds every item whose display value is not null.
            foreach (var item in newItems.Count > 0 || (Text == "" && newItems.Count == 0) ? newItems : DataSoruce)
            {
                if (itemsSource != null)
                {
                    itemsSource.Add(item);
                }
            }
            refilling = false;
            // Down moves the selection to the first shown item. The drop-down is then opened on
            // every handled key so the filtered list stays visible.
            if (e.Key == Key.Down && itemsSource != null && itemsSource.Count > 0)
            {
                SetValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, itemsSource[0]);
            }
            IsDropDownOpen = true;
        }
        #endregion

    }
}
