/*
 * Extends ToggleButton with a computed CurrentImagePath that picks one of three images from two
 * state flags, plus display text, a checked background and two commands. A change to
 * ToggleImagePath, ToggleLoadImagePath, ToggleNoneImagePath, IsProcessed, IsExist or
 * IsLoadcompleted runs a callback. That callback calls UpdateCurrentImagePath, which writes the
 * chosen image into CurrentImagePath. Nothing runs the update at construction, so CurrentImagePath
 * stays null until one of those six properties first changes. The other properties are only stored
 * for bindings.
 */
using Brireria.Base.Utils.Helper;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class MediumToggleImageButton : ToggleButton
    {
        public ImageSource ToggleImagePath
        {
            get { return (ImageSource)GetValue(ToggleImagePathProperty); }
            set { SetValue(ToggleImagePathProperty, value); }
        }

        /// <summary>
        /// Metadata with only a callback leaves the default at null. ToggleLoadImagePath and
        /// ToggleNoneImagePath share this callback, so a change to any of the three images
        /// recomputes CurrentImagePath.
        /// </summary>
        public static readonly DependencyProperty ToggleImagePathProperty = DependencyProperty.Register("ToggleImagePath", typeof(ImageSource), typeof(MediumToggleImageButton), new PropertyMetadata(OnToggleImagePathChanged));

        /// <summary>
        /// Does nothing when the owner is another type. Otherwise it recomputes from the current
        /// values of every input, not only the one that changed.
        /// </summary>
        private static void OnToggleImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MediumToggleImageButton obj)
            {
                obj.UpdateCurrentImagePath();
            }
        }

        /// <summary>
        /// This is the output of UpdateCurrentImagePath. A value written here directly is replaced
        /// the next time any watched property changes.
        /// </summary>
        public ImageSource CurrentImagePath
        {
            get { return (ImageSource)GetValue(CurrentImagePathProperty); }
            set { SetValue(CurrentImagePathProperty, value); }
        }

        public static readonly DependencyProperty CurrentImagePathProperty = DependencyProperty.Register("CurrentImagePath", typeof(ImageSource), typeof(MediumToggleImageButton), new PropertyMetadata(null));


        public ImageSource ToggleLoadImagePath
        {
            get { return (ImageSource)GetValue(ToggleLoadImagePathProperty); }
            set { SetValue(ToggleLoadImagePathProperty, value); }
        }

        public static readonly DependencyProperty ToggleLoadImagePathProperty = DependencyProperty.Register("ToggleLoadImagePath", typeof(ImageSource), typeof(MediumToggleImageButton), new PropertyMetadata(OnToggleImagePathChanged));

        
       /// <summary>
       /// Shown when IsExist is false; if it is null, a resource image is used instead.
       /// </summary>
       public ImageSource ToggleNoneImagePath
       {
           get { return (ImageSource)GetValue(ToggleNoneImagePathPathProperty); }
           set { SetValue(ToggleNoneImagePathPathProperty, value); }
       }

       public static readonly DependencyProperty ToggleNoneImagePathPathProperty = DependencyProperty.Register("ToggleNoneImagePath", typeof(ImageSource), typeof(MediumToggleImageButton), new PropertyMetadata(OnToggleImagePathChanged));


       public string FileName
       {
           get { return (string)GetValue(FileNameProperty); }
           set { SetValue(FileNameProperty, value); }
       }

       public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(MediumToggleImageButton), new PropertyMetadata(null));

       
        /// <summary>
        /// Only this CLR getter turns a null or empty value into "--:--". Bindings read the
        /// dependency property directly and see the raw stored value, so an empty string set from
        /// code stays empty for a binding.
        /// </summary>
        public string Duration
        {
            get
            {
                var duration = (string)GetValue(DurationProperty);
                if (string.IsNullOrEmpty(duration))
                {
                    return "--:--";
                }
                else
                {
                    return duration;
                }
            }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// The default "--:--" matches what the getter returns for null or empty, so an unset
        /// Duration looks the same through either path.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(string), typeof(MediumToggleImageButton), new PropertyMetadata("--:--", null));
        
        public bool IsProcessed
        {
            get { return (bool)GetValue(IsProcessedProperty); }
            set { SetValue(IsProcessedProperty, value); }
        }

        public static readonly DependencyProperty IsProcessedProperty = DependencyProperty.Register("IsProcessed", typeof(bool), typeof(MediumToggleImageButton), new PropertyMetadata(OnIsProcessedChanged));

        /// <summary>
        /// The image choice does not depend on IsProcessed; a change here only triggers a recompute
        /// from the other inputs.
        /// </summary>
        private static void OnIsProcessedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MediumToggleImageButton obj)
            {
                if (e.NewValue is bool)
                {
                    obj.UpdateCurrentImagePath();
                }
            }
        }

        public bool IsVisDurationTime
        {
            get { return (bool)GetValue(IsVisDurationTimeProperty); }
            set { SetValue(IsVisDurationTimeProperty, value); }
        }

        public static readonly DependencyProperty IsVisDurationTimeProperty = DependencyProperty.Register("IsVisDurationTime", typeof(bool), typeof(MediumToggleImageButton), new PropertyMetadata(false));

        public bool IsExist
        {
            get { return (bool)GetValue(IsExistProperty); }
            set { SetValue(IsExistProperty, value); }
        }

        /// <summary>
        /// No default value is given, so IsExist starts as false, and UpdateCurrentImagePath takes
        /// the missing-item branch once it runs.
        /// </summary>
        public static readonly DependencyProperty IsExistProperty = DependencyProperty.Register("IsExist", typeof(bool), typeof(MediumToggleImageButton), new PropertyMetadata(OnIsExistChanged));

        /// <summary>
        /// Recomputes the image whenever the existence flag changes. For example, going from true
        /// to false switches CurrentImagePath to the none image.
        /// </summary>
        private static void OnIsExistChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MediumToggleImageButton obj)
            {
                if (e.NewValue is bool value)
                {
                    obj.SetCurrentValue(IsExistProperty, value);
                    obj.UpdateCurrentImagePath();
                }
            }
        }

        public bool IsLoadcompleted
        {
            get { return (bool)GetValue(IsLoadcompletedProperty); }
            set { SetValue(IsLoadcompletedProperty, value); }
        }

        /// <summary>
        /// Also starts as false, so an existing item shows ToggleLoadImagePath until loading is
        /// marked complete.
        /// </summary>
        public static readonly DependencyProperty IsLoadcompletedProperty = DependencyProperty.Register("IsLoadcompleted", typeof(bool), typeof(MediumToggleImageButton), new PropertyMetadata(OnIsLoadcompletedChanged));

        private static void OnIsLoadcompletedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MediumToggleImageButton obj)
            {
                if (e.NewValue is bool value)
                {
                    obj.SetCurrentValue(IsLoadcompletedProperty, value);
                    obj.UpdateCurrentImagePath();
                }
            }
        }

        public string ResolutionInfo
        {
            get { return (string)GetValue(ResolutionInfoProperty); }
            set { SetValue(ResolutionInfoProperty, value); }
        }

        public static readonly DependencyProperty ResolutionInfoProperty = DependencyProperty.Register("ResolutionInfo", typeof(string), typeof(MediumToggleImageButton), new PropertyMetadata(null));


        public Brush CheckedBackground
        {
            get { return (Brush)GetValue(CheckedBackgroundProperty); }
            set { SetValue(CheckedBackgroundProperty, value); }
        }

        public static readonly DependencyProperty CheckedBackgroundProperty = DependencyProperty.Register("CheckedBackground", typeof(Brush), typeof(MediumToggleImageButton), new PropertyMetadata(null));


        /// <summary>
        /// MediumDeleteCommand and MediumAddToScreenCommand are separate from the inherited Command
        /// run on click, and this class never executes them.
        /// </summary>
        public ICommand MediumDeleteCommand
        {
            get { return (ICommand)GetValue(MediumDeleteCommandProperty); }
            set { SetValue(MediumDeleteCommandProperty, value); }
        }

        public static readonly DependencyProperty MediumDeleteCommandProperty = DependencyProperty.Register("MediumDeleteCommand", typeof(ICommand), typeof(MediumToggleImageButton), new PropertyMetadata(null));


        public ICommand MediumAddToScreenCommand
        {
            get { return (ICommand)GetValue(MediumAddToScreenCommandProperty); }
            set { SetValue(MediumAddToScreenCommandProperty, value); }
        }

        public static readonly DependencyProperty MediumAddToScreenCommandProperty = DependencyProperty.Register("MediumAddToScreenCommand", typeof(ICommand), typeof(MediumToggleImageButton), new PropertyMetadata(null));


        /// <summary>
        /// IsExist is checked first and IsLoadcompleted second. IsExist false gives
        /// ToggleNoneImagePath, or the DeleteMediaDrawingImage resource when that is null. IsExist
        /// true with IsLoadcompleted true gives ToggleImagePath, or ToggleLoadImagePath when
        /// ToggleImagePath is null. IsExist true with IsLoadcompleted false gives
        /// ToggleLoadImagePath, even if ToggleImagePath is set.
        /// </summary>
        private void UpdateCurrentImagePath()
        {
            if (!IsExist)
            {
                CurrentImagePath = ToggleNoneImagePath;
                if (CurrentImagePath == null)
                {
                    // Whatever the lookup returns is assigned as is, with no further fallback.
                    CurrentImagePath = ResourceDictionaryManager.GetResourceObj<DrawingImage>("DeleteMediaDrawingImage", null);
                }
            }
            else if (IsLoadcompleted)
            {
                CurrentImagePath = ToggleImagePath ?? ToggleLoadImagePath;
            }
            else
            {
                CurrentImagePath = ToggleLoadImagePath;
            }
        }



    }

   
   
}
