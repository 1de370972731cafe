/*
 * A plain content control, with no XAML of its own loaded here, that creates a
 * TextWidgetListControlViewModel as its DataContext. It copies IsSuperWideProgram and ProgramType
 * into that view-model whenever either dependency property changes.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.ViewModel.BottomTab;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View.BottomTab
{
    public class TextWidgetListControl : ContentControl
    {
        /// <summary>
        /// The false default never runs the callback, so the view-model's own initial value holds
        /// until the property changes.
        /// </summary>
        public static readonly DependencyProperty IsSuperWideProgramProperty =
           DependencyProperty.Register("IsSuperWideProgram", typeof(bool), typeof(TextWidgetListControl), new PropertyMetadata(false, OnIsSuperWideProgramChanged));

        public static readonly DependencyProperty ProgramTypeProperty =
               DependencyProperty.Register(
                nameof(ProgramType),
                typeof(ProgramType),
                typeof(TextWidgetListControl),
                new PropertyMetadata(default(ProgramType), OnProgramTypePropertyChanged));

        /// <summary>
        /// Because DataContext becomes the view-model here, bindings a parent places on this
        /// control's own properties resolve against this view-model unless they name another
        /// source.
        /// </summary>
        public TextWidgetListControl()
        {
            ViewModel = new TextWidgetListControlViewModel();
            DataContext = ViewModel;
        }

        public TextWidgetListControlViewModel ViewModel { get; }

        public bool IsSuperWideProgram
        {
            get => (bool)GetValue(IsSuperWideProgramProperty);
            set => SetValue(IsSuperWideProgramProperty, value);
        }

        private static void OnIsSuperWideProgramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TextWidgetListControl)d;
            if (control.ViewModel != null)
            {
                control.ViewModel.IsSuperWideProgram = (bool)e.NewValue;
            }
        }

        public ProgramType ProgramType
        {
            get => (ProgramType)GetValue(ProgramTypeProperty);
            set => SetValue(ProgramTypeProperty, value);
        }

        private static void OnProgramTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The type test makes this callback ignore other objects. ViewModel is assigned in the
            // constructor, so it is set by the time any value changes.
            if (d is TextWidgetListControl page)
            {
                if (e.NewValue is Core.Program.Model.Data.ProgramType type)
                {
                    page.ViewModel.ProgramType = type;
                }
            }
        }
    }
}
