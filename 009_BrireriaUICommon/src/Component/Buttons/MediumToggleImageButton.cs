/*
 * A ToggleButton that stores display data for an item (file name, duration, resolution, a
 * checked-state brush and two commands) and derives one shown image, CurrentImagePath, from its
 * state. A change to any of the three source images, IsExist, IsLoadcompleted or IsProcessed goes
 * to UpdateCurrentImagePath. That method rebuilds CurrentImagePath from scratch each time, so the
 * order in which those properties are set does not matter; only the final combination does. The
 * other properties are plain storage with no callbacks.
 */
using System.Windows;
using WPF.UI.Toolkit.Controls.Buttons;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.Component.Buttons;

/// <summary>
/// 中热区显示按钮
/// </summary>
public class MediumToggleImageButton : ToggleButton
{
    /// <summary>
    /// Image shown once loading has finished; like the other two source images, a change to it
    /// re-runs the image selection.
    /// </summary>
    public static readonly DependencyProperty ToggleImagePathProperty =
           DependencyProperty.Register(
               "ToggleImagePath",
               typeof(ImageSource),
               typeof(MediumToggleImageButton),
               new PropertyMetadata(OnToggleImagePathChanged));

    public ImageSource ToggleImagePath
    {
        get => (ImageSource)GetValue(ToggleImagePathProperty);
        set => SetValue(ToggleImagePathProperty, value);
    }

    /// <summary>
    /// Shared by all three source-image properties. WPF calls it only when the new value differs
    /// from the old one, so assigning the same image again recomputes nothing.
    /// </summary>
    private static void OnToggleImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MediumToggleImageButton button)
        {
            button.UpdateCurrentImagePath();
        }
    }

    /// <summary>
    /// Result of UpdateCurrentImagePath, null until the first callback fires; a value set here
    /// directly is replaced at the next recomputation.
    /// </summary>
    public static readonly DependencyProperty CurrentImagePathProperty =
           DependencyProperty.Register(
               "CurrentImagePath",
               typeof(ImageSource),
               typeof(MediumToggleImageButton),
               new PropertyMetadata(null));

    public ImageSource CurrentImagePath
    {
        get => (ImageSource)GetValue(CurrentImagePathProperty);
        set => SetValue(CurrentImagePathProperty, value);
    }

    /// <summary>
    /// Image used while IsLoadcompleted is false, and as the fallback when loading is done but
    /// ToggleImagePath is null.
    /// </summary>
    public static readonly DependencyProperty ToggleLoadImagePathProperty =
            DependencyProperty.Register(
                "ToggleLoadImagePath",
                typeof(ImageSource),
                typeof(MediumToggleImageButton),
                new PropertyMetadata(OnToggleImagePathChanged));

    public ImageSource ToggleLoadImagePath
    {
        get => (ImageSource)GetValue(ToggleLoadImagePathProperty);
        set => SetValue(ToggleLoadImagePathProperty, value);
    }

    /// <summary>
    /// Image used whenever IsExist is false; if it is null, the DeleteMediaDrawingImage resource is
    /// looked up instead.
    /// </summary>
    public static readonly DependencyProperty ToggleNoneImagePathPathProperty =
          DependencyProperty.Register(
              "ToggleNoneImagePath",
              typeof(ImageSource),
              typeof(MediumToggleImageButton),
              new PropertyMetadata(OnToggleImagePathChanged));

    public ImageSource ToggleNoneImagePath
    {
        get => (ImageSource)GetValue(ToggleNoneImagePathPathProperty);
        set => SetValue(ToggleNoneImagePathPathProperty, value);
    }

    /// <summary>
    /// FileName, IsVisDurationTime and ResolutionInfo are plain storage; nothing in this class
    /// reads them.
    /// </summary>
    public static readonly DependencyProperty FileNameProperty =
           DependencyProperty.Register(
               "FileName",
               typeof(string),
               typeof(MediumToggleImageButton),
               new PropertyMetadata(null));

    public string FileName
    {
        get => (string)GetValue(FileNameProperty);
        set => SetValue(FileNameProperty, value);
    }

    public static readonly DependencyProperty DurationProperty =
           DependencyProperty.Register(
               "Duration",
               typeof(string),
               typeof(MediumToggleImageButton),
               new PropertyMetadata("--:--"));

    /// <summary>
    /// Bindings read the dependency property directly, so this getter's fallback applies only to
    /// code that reads Duration through the property.
    /// </summary>
    public string Duration
    {
        get
        {
            var duration = (string)GetValue(DurationProperty);
            // Null or empty maps to "--:--", the same as the metadata default, so a reader of this
            // getter never gets an empty string.
            return string.IsNullOrEmpty(duration) ? "--:--" : duration;
        }
        set => SetValue(DurationProperty, value);
    }

    public static readonly DependencyProperty IsProcessedProperty =
          DependencyProperty.Register(
              "IsProcessed",
              typeof(bool),
              typeof(MediumToggleImageButton),
              new PropertyMetadata(OnIsProcessedChanged));

    public bool IsProcessed
    {
        get => (bool)GetValue(IsProcessedProperty);
        set => SetValue(IsProcessedProperty, value);
    }

    /// <summary>
    /// Only triggers a recomputation; UpdateCurrentImagePath does not read IsProcessed, so toggling
    /// it re-applies the same selection.
    /// </summary>
    private static void OnIsProcessedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MediumToggleImageButton button)
        {
            if (e.NewValue is bool newValue)
            {
                button.UpdateCurrentImagePath();
            }
        }
    }

    public static readonly DependencyProperty IsVisDurationTimeProperty =
            DependencyProperty.Register(
                "IsVisDurationTime",
                typeof(bool),
                typeof(MediumToggleImageButton),
                new PropertyMetadata(false));

    public bool IsVisDurationTime
    {
        get => (bool)GetValue(IsVisDurationTimeProperty);
        set => SetValue(IsVisDurationTimeProperty, value);
    }

    /// <summary>
    /// Defaults to false, so until it is set to true every recomputation picks the missing-item
    /// image, whatever the load flag says.
    /// </summary>
    public static readonly DependencyProperty IsExistProperty =
         DependencyProperty.Register(
             "IsExist",
             typeof(bool),
             typeof(MediumToggleImageButton),
             new PropertyMetadata(OnIsExistChanged));

    public bool IsExist
    {
        get => (bool)GetValue(IsExistProperty);
        set => SetValue(IsExistProperty, value);
    }

    private static void OnIsExistChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MediumToggleImageButton button)
        {
            if (e.NewValue is bool newIsExist)
            {
                button.SetCurrentValue(IsExistProperty, newIsExist);
                button.UpdateCurrentImagePath();
            }
        }
    }

    /// <summary>
    /// Consulted only when IsExist is true; false there selects the loading image.
    /// </summary>
    public static readonly DependencyProperty IsLoadcompletedProperty =
       DependencyProperty.Register(
           "IsLoadcompleted",
           typeof(bool),
           typeof(MediumToggleImageButton),
           new PropertyMetadata(OnIsLoadcompletedChanged));

    public bool IsLoadcompleted
    {
        get => (bool)GetValue(IsLoadcompletedProperty);
        set => SetValue(IsLoadcompletedProperty, value);
    }

    private static void OnIsLoadcompletedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MediumToggleImageButton button)
        {
            if (e.NewValue is bool newIsLoadcompleted)
            {
                button.SetCurrentValue(IsLoadcompletedProperty, newIsLoadcompleted);
                button.UpdateCurrentImagePath();
            }
        }
    }

    public static readonly DependencyProperty ResolutionInfoProperty =
            DependencyProperty.Register(
                "ResolutionInfo",
                typeof(string),
                typeof(MediumToggleImageButton),
                new PropertyMetadata(null));

    public string ResolutionInfo
    {
        get => (string)GetValue(ResolutionInfoProperty);
        set => SetValue(ResolutionInfoProperty, value);
    }

    #region 选中

    /// <summary>
    /// Brush for the checked state; this class never reads it.
    /// </summary>
    public static readonly DependencyProperty CheckedBackgroundProperty =
           DependencyProperty.Register(
               "CheckedBackground",
               typeof(Brush),
               typeof(MediumToggleImageButton),
               new PropertyMetadata(null));

    public Brush CheckedBackground
    {
        get => (Brush)GetValue(CheckedBackgroundProperty);
        set => SetValue(CheckedBackgroundProperty, value);
    }

    #endregion

    #region 自定义的Command

    #region 左侧边栏的功能

    /// <summary>
    /// Nothing in this class executes this command or MediumAddToScreenCommand; they act only where
    /// something binds to them and invokes them.
    /// </summary>
    public static readonly DependencyProperty MediumDeleteCommandProperty =
     DependencyProperty.Register(
         "MediumDeleteCommand",
         typeof(ICommand),
         typeof(MediumToggleImageButton),
         new PropertyMetadata(null));

    /// <summary>
    /// 删除
    /// </summary>
    public ICommand MediumDeleteCommand
    {
        get => (ICommand)GetValue(MediumDeleteCommandProperty);
        set => SetValue(MediumDeleteCommandProperty, value);
    }

    public static readonly DependencyProperty MediumAddToScreenCommandProperty =
  DependencyProperty.Register(
      "MediumAddToScreenCommand",
      typeof(ICommand),
      typeof(MediumToggleImageButton),
      new PropertyMetadata(null));

    /// <summary>
    /// 添加到当前屏幕
    /// </summary>
    public ICommand MediumAddToScreenCommand
    {
        get => (ICommand)GetValue(MediumAddToScreenCommandProperty);
        set => SetValue(MediumAddToScreenCommandProperty, value);
    }
    #endregion

    #endregion

    /// <summary>
    /// Precedence is the missing-item state first, then the load state. Example: with IsExist=true,
    /// IsLoadcompleted=true, ToggleImagePath=null and ToggleLoadImagePath=L, the result is L; set
    /// ToggleImagePath=T and it becomes T. With IsExist=false and ToggleNoneImagePath=null, the
    /// result is the resource image, whatever the two load values are.
    /// </summary>
    private void UpdateCurrentImagePath()
    {
        if (!IsExist)
        {
            CurrentImagePath = ToggleNoneImagePath;
            if (CurrentImagePath == null)
            {
                // Resource fallback looked up by key through ResourceDictionaryManager, with a
                // null DrawingImage passed as the default argument.
                CurrentImagePath = ResourceDictionaryManager.GetResourceObj("DeleteMediaDrawingImage", (DrawingImage)null);
            }
        }
        else
        {
            if (IsLoadcompleted)
            {
                // The ?? keeps a loaded item from showing no image when only the loading image was
                // supplied.
                CurrentImagePath = ToggleImagePath ?? ToggleLoadImagePath;
            }
            else
            {
                // While loading, ToggleImagePath is ignored even if it is already set.
                CurrentImagePath = ToggleLoadImagePath;
            }
        }
    }
}
