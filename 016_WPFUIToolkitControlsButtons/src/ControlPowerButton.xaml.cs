/*
 * A power-switch user control whose state and actions are exposed as dependency properties so a
 * view model can bind to them. A list of on/off flags in IsOpenList is turned into a matching list
 * of brushes in DisplayColors. That list is rebuilt when IsOpenList is replaced with a non-null
 * collection, and whenever the current collection raises CollectionChanged. Four click handlers
 * forward to bindable commands, and each passes the control's DataContext as the command
 * parameter. PowerName, ShadowColor and ShowTimingControl are not read anywhere in this
 * code-behind.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// ControlPowerButton.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPowerButton : UserControl
    {
        // 定义依赖属性
        public static readonly DependencyProperty PowerNameProperty =
            DependencyProperty.Register("PowerName", typeof(string), typeof(ControlPowerButton), new PropertyMetadata(null));

        public string PowerName
        {
            get { return (string)GetValue(PowerNameProperty); }
            set { SetValue(PowerNameProperty, value); }
        }

        /// <summary>
        /// Only replacing the whole collection reaches OnIsOpenListChanged. Adding, removing or
        /// editing items in place reaches UpdateDisplayColors through the CollectionChanged handler
        /// that the callback attaches.
        /// </summary>
        public static readonly DependencyProperty IsOpenListProperty =
            DependencyProperty.Register("IsOpenList", typeof(ObservableCollection<bool>), typeof(ControlPowerButton), new PropertyMetadata(null, OnIsOpenListChanged));

        public ObservableCollection<bool> IsOpenList
        {
            get { return (ObservableCollection<bool>)GetValue(IsOpenListProperty); }
            set { SetValue(IsOpenListProperty, value); }
        }

        /// <summary>
        /// Fallback brush for UpdateDisplayColors when a resource lookup returns null, gray by
        /// default, so every flag still gets a brush.
        /// </summary>
        public static readonly DependencyProperty DefaultColorProperty =
            DependencyProperty.Register("DefaultColor", typeof(Brush), typeof(ControlPowerButton), new PropertyMetadata(Brushes.Gray));

        public Brush DefaultColor
        {
            get { return (Brush)GetValue(DefaultColorProperty); }
            set { SetValue(DefaultColorProperty, value); }
        }

        public static readonly DependencyProperty ShadowColorProperty =
            DependencyProperty.Register("ShadowColor", typeof(Color), typeof(ControlPowerButton), new PropertyMetadata(Colors.Lime));

        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }

        /// <summary>
        /// Output of UpdateDisplayColors, which replaces it with a fresh collection on each
        /// rebuild, so a value assigned from outside only lasts until the next change to
        /// IsOpenList.
        /// </summary>
        public static readonly DependencyProperty DisplayColorsProperty =
            DependencyProperty.Register("DisplayColors", typeof(ObservableCollection<Brush>), typeof(ControlPowerButton), new PropertyMetadata(null));

        public ObservableCollection<Brush> DisplayColors
        {
            get { return (ObservableCollection<Brush>)GetValue(DisplayColorsProperty); }
            set { SetValue(DisplayColorsProperty, value); }
        }

        public static readonly DependencyProperty ShowTimingControlProperty =
            DependencyProperty.Register("ShowTimingControl", typeof(bool), typeof(ControlPowerButton), new PropertyMetadata(false));

        public bool ShowTimingControl
        {
            get { return (bool)GetValue(ShowTimingControlProperty); }
            set { SetValue(ShowTimingControlProperty, value); }
        }

        public static readonly DependencyProperty OpenCommandProperty =
            DependencyProperty.Register("OpenCommand", typeof(System.Windows.Input.ICommand), typeof(ControlPowerButton), new PropertyMetadata(null));

        public System.Windows.Input.ICommand OpenCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register("CloseCommand", typeof(System.Windows.Input.ICommand), typeof(ControlPowerButton), new PropertyMetadata(null));

        public System.Windows.Input.ICommand CloseCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public static readonly DependencyProperty TimePolicyCheckCommandProperty =
            DependencyProperty.Register("TimePolicyCheckCommand", typeof(System.Windows.Input.ICommand), typeof(ControlPowerButton), new PropertyMetadata(null));

        public System.Windows.Input.ICommand TimePolicyCheckCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(TimePolicyCheckCommandProperty); }
            set { SetValue(TimePolicyCheckCommandProperty, value); }
        }

        public static readonly DependencyProperty TimePolicyConfigCommandProperty =
            DependencyProperty.Register("TimePolicyConfigCommand", typeof(System.Windows.Input.ICommand), typeof(ControlPowerButton), new PropertyMetadata(null));

        public System.Windows.Input.ICommand TimePolicyConfigCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(TimePolicyConfigCommandProperty); }
            set { SetValue(TimePolicyConfigCommandProperty, value); }
        }

        public ControlPowerButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The rebuild runs before the handler is moved, and it reads the new collection through
        /// IsOpenList, because the property already holds the new value when this callback runs.
        /// The handler is then detached from the old collection, so edits to a list the control no
        /// longer uses stop triggering rebuilds, and it is attached to the new one. Setting
        /// IsOpenList to null only detaches the handler; DisplayColors keeps its last list because
        /// UpdateDisplayColors returns early.
        /// </summary>
        private static void OnIsOpenListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ControlPowerButton control)
            {
                control.UpdateDisplayColors();
                if (e.OldValue is ObservableCollection<bool> oldCollection)
                {
                    oldCollection.CollectionChanged -= control.IsOpenList_CollectionChanged;
                }
                if (e.NewValue is ObservableCollection<bool> newCollection)
                {
                    newCollection.CollectionChanged += control.IsOpenList_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Every kind of change (add, remove, replace, move, reset) triggers a full rebuild rather
        /// than an update of single items.
        /// </summary>
        private void IsOpenList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDisplayColors();
        }

        /// <summary>
        /// Builds one brush per flag, in the same order as IsOpenList. For example, [true, false,
        /// true] yields the ControlLightColor brush, then the BorderColor1 brush, then
        /// ControlLightColor again. An empty IsOpenList yields an empty DisplayColors.
        /// </summary>
        private void UpdateDisplayColors()
        {
            if (IsOpenList == null) return;

            // A new collection is built each time, so anything bound to DisplayColors sees one
            // property change instead of item-by-item edits.
            var colors = new ObservableCollection<Brush>();
            foreach (var isOpen in IsOpenList)
            {
                var color = isOpen
                    ? ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ControlLightColor")
                    : ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("BorderColor1");
                // If the named resource lookup gives null, DefaultColor takes that slot, so the
                // brush count always matches the flag count.
                colors.Add(color ?? DefaultColor);
            }

            // SetCurrentValue changes the effective value without replacing a binding that has
            // been set on DisplayColors.
            SetCurrentValue(DisplayColorsProperty, colors);
        }

        /// <summary>
        /// The four handlers are no-ops while their command is unset. Otherwise the command
        /// receives this control's DataContext, which is typically the item the control is showing.
        /// </summary>
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            OpenCommand?.Execute(DataContext);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseCommand?.Execute(DataContext);
        }

        private void TimePolicyToggle_Click(object sender, RoutedEventArgs e)
        {
            TimePolicyCheckCommand?.Execute(DataContext);
        }

        private void TimePolicyConfigButton_Click(object sender, RoutedEventArgs e)
        {
            TimePolicyConfigCommand?.Execute(DataContext);
        }
    }
}
