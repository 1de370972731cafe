/*
 * A content control that builds its own WidgetListControlViewModel as its DataContext. It mirrors
 * IsSuperWideProgram, IsJtProgram and IsHDMIInSupport into that view-model, copying each flag
 * whenever its dependency property changes.
 */
using Brireria.UI.Program.ViewModel.BottomTab;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View.BottomTab
{
    public class WidgetListControl : ContentControl
    {
        /// <summary>
        /// All three flags default to false, a value that never runs the change callback, so the
        /// view-model's own initial values hold until a flag is set to something else.
        /// </summary>
        public static readonly DependencyProperty IsSuperWideProgramProperty =
            DependencyProperty.Register("IsSuperWideProgram", typeof(bool), typeof(WidgetListControl), new PropertyMetadata(false, OnIsSuperWideProgramChanged));

        public static readonly DependencyProperty IsJtProgramProperty =
            DependencyProperty.Register("IsJtProgram", typeof(bool), typeof(WidgetListControl), new PropertyMetadata(false, OnIsJtProgramChanged));

        public static readonly DependencyProperty IsHDMIInSupportProperty =
            DependencyProperty.Register("IsHDMIInSupport", typeof(bool), typeof(WidgetListControl), new PropertyMetadata(false, OnIsHDMIInSupportChanged));

        /// <summary>
        /// Setting DataContext to the view-model means bindings a parent places on this control's
        /// flags resolve against this view-model unless they name another source such as
        /// ElementName or RelativeSource.
        /// </summary>
        public WidgetListControl()
        {
            ViewModel = new WidgetListControlViewModel();
            DataContext = ViewModel;
        }

        public WidgetListControlViewModel ViewModel { get; }

        public bool IsSuperWideProgram
        {
            get => (bool)GetValue(IsSuperWideProgramProperty);
            set => SetValue(IsSuperWideProgramProperty, value);
        }

        /// <summary>
        /// The direct cast assumes d is always this control type; ViewModel is assigned in the
        /// constructor, so the null check passes once construction finishes.
        /// </summary>
        private static void OnIsSuperWideProgramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (WidgetListControl)d;
            if (control.ViewModel != null)
            {
                control.ViewModel.IsSuperWideProgram = (bool)e.NewValue;
            }
        }

        public bool IsJtProgram
        {
            get => (bool)GetValue(IsJtProgramProperty);
            set => SetValue(IsJtProgramProperty, value);
        }

        /// <summary>
        /// Unlike the other two callbacks, this one uses a type test, so an object of another type
        /// is skipped quietly instead of making the cast throw.
        /// </summary>
        private static void OnIsJtProgramChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WidgetListControl;
            if (control != null)
            {
                if (control.ViewModel != null)
                {
                    control.ViewModel.IsJtProgram = (bool)e.NewValue;
                }
            }
        }

        public bool IsHDMIInSupport
        {
            get => (bool)GetValue(IsHDMIInSupportProperty);
            set => SetValue(IsHDMIInSupportProperty, value);
        }

        /// <summary>
        /// Same cast-then-copy pattern as OnIsSuperWideProgramChanged, applied to IsHDMIInSupport.
        /// </summary>
        private static void OnIsHDMIInSupportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (WidgetListControl)d;
            if (control.ViewModel != null)
            {
                control.ViewModel.IsHDMIInSupport = (bool)e.NewValue;
            }
        }
    }
}
