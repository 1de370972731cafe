/*
 * A UserControl that shows a list of ComboBoxMenuItem objects and exposes the list, the selection,
 * display options and item commands as dependency properties for binding. Mouse handlers for the
 * probe, edit and delete icons take the clicked item from the sender's DataContext. They run the
 * matching command only when that item's own flag allows it, and mark the event handled so the
 * click goes no further. Selection changes reach code through the SelectedItem callback, which
 * forwards non-null items to the OnSelectedChanged delegate. RelayCommand wraps a delegate as an
 * ICommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// CanExecute always returns true, so a bound control is never disabled by this command, and
    /// CanExecuteChanged is never raised.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
    public partial class CustomComboBox : UserControl
    {
        /// <summary>
        /// AffectsRender only reacts to replacing the whole collection. Adding or removing items
        /// changes no property here and reaches the UI through the collection's own notifications.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<ComboBoxMenuItem>), typeof(CustomComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(ComboBoxMenuItem), typeof(CustomComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSelectedItemChanged));

        /// <summary>
        /// NaN is WPF's automatic size, so the popup sizes itself unless a width is given.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty =
            DependencyProperty.Register(nameof(PopupWidth), typeof(double), typeof(CustomComboBox), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Default -0.0; the constructor replaces it with a local value of 0.0.
        /// </summary>
        public static readonly DependencyProperty TextMaxWidthProperty =
            DependencyProperty.Register(nameof(TextMaxWidth), typeof(double), typeof(CustomComboBox), new PropertyMetadata(-0.0));

        public static readonly DependencyProperty ShowEditButtonProperty =
            DependencyProperty.Register(nameof(ShowEditButton), typeof(bool), typeof(CustomComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowDeleteButtonProperty =
            DependencyProperty.Register(nameof(ShowDeleteButton), typeof(bool), typeof(CustomComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowAddButtonProperty =
            DependencyProperty.Register(nameof(ShowAddButton), typeof(bool), typeof(CustomComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register(nameof(EditCommand), typeof(ICommand), typeof(CustomComboBox));

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(nameof(DeleteCommand), typeof(ICommand), typeof(CustomComboBox));

        public static readonly DependencyProperty DeleteAfterCommandProperty =
            DependencyProperty.Register(nameof(DeleteAfterCommand), typeof(ICommand), typeof(CustomComboBox));

        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register(nameof(AddCommand), typeof(ICommand), typeof(CustomComboBox));

        public static readonly DependencyProperty IsSettingProperty =
            DependencyProperty.Register(nameof(IsSetting), typeof(bool), typeof(CustomComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty ProbeCommandProperty =
            DependencyProperty.Register(nameof(ProbeCommand), typeof(ICommand), typeof(CustomComboBox));
        /// <summary>
        /// When false, the preview wheel handler swallows wheel input; the default true leaves it
        /// alone.
        /// </summary>
        public static readonly DependencyProperty IsMouseWheelEnableProperty =
            DependencyProperty.Register(nameof(IsMouseWheelEnable), typeof(bool), typeof(CustomComboBox), new PropertyMetadata(true));
        
        /// <summary>
        /// A public delegate field, not an event, so assigning it replaces any earlier handler. It
        /// is called with the new item only when the selection becomes a non-null item.
        /// </summary>
        public Action<ComboBoxMenuItem> OnSelectedChanged;


        /// <summary>
        /// A change to null, such as clearing the selection, returns without calling
        /// OnSelectedChanged.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomComboBox customComboBox = d as CustomComboBox;
            if (customComboBox != null)
            {
                ComboBoxMenuItem selectedItem = e.NewValue as ComboBoxMenuItem;
                if (selectedItem != null)
                {
                    customComboBox.SetCurrentValue(SelectedItemProperty, selectedItem);
                    customComboBox.OnSelectedChanged?.Invoke(selectedItem);
                }
            }
        }

        public bool IsSetting
        {
            get => (bool)GetValue(IsSettingProperty);
            // IsEnabled is kept as the inverse only when code assigns this CLR property. A
            // binding, style or SetValue writes the dependency property directly and skips this
            // setter, leaving IsEnabled unchanged.
            set
            {
                SetValue(IsSettingProperty, value);
                IsEnabled = !value;
            }
        }
        public ObservableCollection<ComboBoxMenuItem> ItemsSource
        {
            get => (ObservableCollection<ComboBoxMenuItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ComboBoxMenuItem SelectedItem
        {
            get => (ComboBoxMenuItem)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public double PopupWidth
        {
            get => (double)GetValue(PopupWidthProperty);
            set => SetValue(PopupWidthProperty, value);
        }
        public double TextMaxWidth
        {
            get => (double)GetValue(TextMaxWidthProperty);
            set => SetValue(TextMaxWidthProperty, value);
        }

        public bool ShowEditButton
        {
            get => (bool)GetValue(ShowEditButtonProperty);
            set => SetValue(ShowEditButtonProperty, value);
        }

        public bool ShowDeleteButton
        {
            get => (bool)GetValue(ShowDeleteButtonProperty);
            set => SetValue(ShowDeleteButtonProperty, value);
        }
        public bool ShowAddButton
        {
            get => (bool)GetValue(ShowAddButtonProperty);
            set => SetValue(ShowAddButtonProperty, value);
        }

        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public ICommand DeleteAfterCommand
        {
            get => (ICommand)GetValue(DeleteAfterCommandProperty);
            set => SetValue(DeleteAfterCommandProperty, value);
        }
        public ICommand AddCommand
        {
            get => (ICommand)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        public CustomComboBox()
        {
            InitializeComponent();
            // Assigning here sets a local value, which outranks style setters for TextMaxWidth.
            // The integer -0 is 0, so the stored value is 0.0.
            TextMaxWidth = -0;
        }
        

        public ICommand ProbeCommand
        {
            get => (ICommand)GetValue(ProbeCommandProperty);
            set => SetValue(ProbeCommandProperty, value);
        }
        /// <summary>
        /// The sender must be an Image whose DataContext is the item. Anything else, or an item
        /// with CanProbe false, leaves the event unhandled and runs no command.
        /// </summary>
        private void ProbeIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var clickedItem = (sender as System.Windows.Controls.Image)?.DataContext as ComboBoxMenuItem;
            if (clickedItem?.CanProbe == true)
            {
                ProbeCommand?.Execute(clickedItem);
                e.Handled = true;
            }
        }

        private void EditIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var clickedItem = (sender as System.Windows.Controls.Image)?.DataContext as ComboBoxMenuItem;
            if (clickedItem?.CanEdit == true)
            {
                EditCommand?.Execute(clickedItem);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Unlike the edit and probe handlers, this one expects the sender to be a Border, so the
        /// item is read from that element's DataContext.
        /// </summary>
        private void DeleteIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var clickedItem = (sender as System.Windows.Controls.Border)?.DataContext as ComboBoxMenuItem;
            if (clickedItem?.CanDelete == true)
            {
                DeleteCommand?.Execute(clickedItem);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs on every mouse up with a null parameter and without checking CanDelete, whether or
        /// not mouse down ran DeleteCommand.
        /// </summary>
        private void DeleteIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DeleteAfterCommand?.Execute(null);
        }
        /// <summary>
        /// Passes null as the parameter and leaves the event unhandled.
        /// </summary>
        private void AddItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddCommand?.Execute(null);
        }

        public bool IsMouseWheelEnable
        {
            get => (bool)GetValue(IsMouseWheelEnableProperty);
            set => SetValue(IsMouseWheelEnableProperty, value);
        }

        /// <summary>
        /// Marking the tunneling preview event handled also stops the matching bubbling MouseWheel
        /// event, so the wheel does nothing here while IsMouseWheelEnable is false.
        /// </summary>
        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (IsMouseWheelEnable == false)
            {
                e.Handled = true;
            }
        }
    }
    
}
