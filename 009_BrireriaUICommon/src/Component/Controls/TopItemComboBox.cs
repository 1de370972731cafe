/*
 * A ComboBox whose template carries an extra item, the part PART_TopItemsControl, that stands for
 * the value in Tag instead of for an entry of Items. Clicking that part clears SelectedItem, shows
 * Tag's text, sets IsTopItemSelected and raises TopItemSelected. Picking a normal entry, or any
 * change to Text or Tag, re-evaluates whether the top item counts as selected. The
 * _isInternalUpdate flag stops the handlers from reacting to the control's own writes during the
 * click.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls
{
    public class TopItemComboBox : ComboBox
    {
        private ComboBoxItem _topItem;
        /// <summary>
        /// True only inside the try block of the top-item click. While it is set,
        /// OnSelectionChanged, OnTagChanged and OnTextChanged skip their work.
        /// </summary>
        private bool _isInternalUpdate = false;

        public static readonly DependencyProperty IsTopItemSelectedProperty =
        DependencyProperty.Register("IsTopItemSelected", typeof(bool), typeof(TopItemComboBox),
        new PropertyMetadata(false));

        public bool IsTopItemSelected
        {
            get => (bool)GetValue(IsTopItemSelectedProperty);
            set => SetValue(IsTopItemSelectedProperty, value);
        }

        static TopItemComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
            typeof(TopItemComboBox),
            new FrameworkPropertyMetadata(typeof(TopItemComboBox)));
        }

        public TopItemComboBox()
        {
            // Value-changed handlers added through a property descriptor stay attached until
            // removed. For that reason SetDescriptorHandlers drops them on Unloaded and restores
            // them on Loaded.
            var tagDescriptor = System.ComponentModel.DependencyPropertyDescriptor
            .FromProperty(TagProperty, typeof(TopItemComboBox));
            tagDescriptor.AddValueChanged(this, OnTagChanged);

            var textDescriptor = System.ComponentModel.DependencyPropertyDescriptor
            .FromProperty(ComboBox.TextProperty, typeof(TopItemComboBox));
            textDescriptor.AddValueChanged(this, OnTextChanged);

            Loaded += (s, e) => SetDescriptorHandlers(true);
            Unloaded += (s, e) => SetDescriptorHandlers(false);
        }

        private void SetDescriptorHandlers(bool attach)
        {
            var tagDescriptor = System.ComponentModel.DependencyPropertyDescriptor
            .FromProperty(TagProperty, typeof(TopItemComboBox));
            var textDescriptor = System.ComponentModel.DependencyPropertyDescriptor
            .FromProperty(ComboBox.TextProperty, typeof(TopItemComboBox));
            // Removing before adding keeps a single subscription, both when Loaded follows the
            // constructor's own AddValueChanged and when Loaded fires more than once.
            tagDescriptor.RemoveValueChanged(this, OnTagChanged);
            textDescriptor.RemoveValueChanged(this, OnTextChanged);
            if (attach)
            {
                tagDescriptor.AddValueChanged(this, OnTagChanged);
                textDescriptor.AddValueChanged(this, OnTextChanged);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without this part, the click handling is never hooked and UpdateSelectionState
            // returns at once, leaving IsTopItemSelected unchanged.
            _topItem = GetTemplateChild("PART_TopItemsControl") as ComboBoxItem;
            if (_topItem != null)
            {
                _topItem.PreviewMouseLeftButtonDown += TopItem_PreviewMouseLeftButtonDown;
            }
        }

        public event EventHandler TopItemSelected;

        private void TopItem_PreviewMouseLeftButtonDown(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Does nothing when Tag is null, so the click then goes on to the item's normal mouse
            // handling.
            if (_topItem != null && Tag != null)
            {
                _isInternalUpdate = true;
                try
                {
                    // SelectedItem is cleared first, while the flag is set, so the selection
                    // change this causes does not reset IsTopItemSelected.
                    this.SelectedItem = null;
                    SetCurrentValue(ComboBox.TextProperty, Tag.ToString());
                    _topItem.IsSelected = true;
                    this.IsTopItemSelected = true;
                }
                finally
                {
                    _isInternalUpdate = false;
                }

                TopItemSelected?.Invoke(this, EventArgs.Empty);
                this.IsDropDownOpen = false;
                // Marking the preview event handled stops the item's own mouse handling; the
                // drop-down is closed by the line above.
                e.Handled = true;
            }
        }

        private void OnTagChanged(object sender, EventArgs e)
        {
            if (!_isInternalUpdate)
            {
                UpdateSelectionState();
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            if (!_isInternalUpdate)
            {
                UpdateSelectionState();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (!_isInternalUpdate)
            {
                // Applies only to a real entry of Items that differs from Tag, and that entry's
                // ToString text replaces Text. UpdateSelectionState then runs for every selection
                // change not made by this class.
                if (this.SelectedItem != null &&
                    this.Items.Contains(this.SelectedItem) &&
                    !this.SelectedItem.Equals(this.Tag))
                {
                    // 当选中非置顶项时，置顶标记为false
                    this.IsTopItemSelected = false;
                    // 将下拉选择的值设置到文本框中
                    SetCurrentValue(ComboBox.TextProperty, this.SelectedItem.ToString());
                    // 确保置顶项不被选中
                    if (_topItem != null)
                    {
                        _topItem.IsSelected = false;
                    }
                }
                UpdateSelectionState();
            }
        }

        private void UpdateSelectionState()
        {
            if (_topItem == null) return;

            // 判断当前是否是从下拉列表选择的
            bool isFromDropDown = this.SelectedItem != null &&
            this.Items.Contains(this.SelectedItem);

            // The top item counts as selected when Text equals Tag's string under ordinal
            // comparison, when SelectedItem equals Tag, or when SelectedItem is set but not found
            // in Items. For example, Tag "All" with Text "All" selects it even when nothing is
            // selected.
            bool isTagSelected = this.Tag != null && (
            string.Equals(this.Text, this.Tag.ToString(), StringComparison.Ordinal) ||
            (this.SelectedItem?.Equals(this.Tag) == true ||
            (this.SelectedItem != null && !isFromDropDown))
            );

            _topItem.IsSelected = isTagSelected;

            if (_topItem.IsSelected && this.Tag != null)
            {
                // This write re-enters the method through OnTextChanged. By then Text equals Tag's
                // string, so the top item stays selected.
                SetCurrentValue(ComboBox.TextProperty, this.Tag.ToString());
            }

            IsTopItemSelected = _topItem.IsSelected;
        }
    }
}
