/*
 * A ToolTip that holds a media file's name, duration, size and resolution as strings, plus flags
 * for showing the duration and for whether the file exists. The class formats and reads none of
 * these values; it only stores them.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.Component.ToolTips
{
    public class MediumToolTip : ToolTip
    {
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(MediumToolTip),
                new PropertyMetadata(null));

        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(string), typeof(MediumToolTip),
                new PropertyMetadata(null));

        public string Duration
        {
            get => (string)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public static readonly DependencyProperty IsVisDurationTimeTipProperty =
            DependencyProperty.Register("IsVisDurationTimeTip", typeof(bool), typeof(MediumToolTip),
                new PropertyMetadata(false));

        public bool IsVisDurationTimeTip
        {
            get => (bool)GetValue(IsVisDurationTimeTipProperty);
            set => SetValue(IsVisDurationTimeTipProperty, value);
        }

        public static readonly DependencyProperty FileSizeProperty =
            DependencyProperty.Register("FileSize", typeof(string), typeof(MediumToolTip),
                new PropertyMetadata(null));

        public string FileSize
        {
            get => (string)GetValue(FileSizeProperty);
            set => SetValue(FileSizeProperty, value);
        }

        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", typeof(string), typeof(MediumToolTip),
                new PropertyMetadata(null));

        public string Resolution
        {
            get => (string)GetValue(ResolutionProperty);
            set => SetValue(ResolutionProperty, value);
        }

        /// <summary>
        /// IsExist defaults to false, as does IsVisDurationTimeTip. Neither flag is tied to
        /// FileName, so each must be set alongside it.
        /// </summary>
        public static readonly DependencyProperty IsExistProperty =
            DependencyProperty.Register("IsExist", typeof(bool), typeof(MediumToolTip),
                new PropertyMetadata(false));

        public bool IsExist
        {
            get => (bool)GetValue(IsExistProperty);
            set => SetValue(IsExistProperty, value);
        }

        /// <summary>
        /// The default comes from ResourceDictionaryManager.GetResource with key "Media_NoExisten".
        /// It is read once, when the static field is initialized, and shared by every instance. A
        /// later change to that resource doesn't reach the default, while setting NotExistText on
        /// an instance overrides it.
        /// </summary>
        public static readonly DependencyProperty NotExistTextProperty =
            DependencyProperty.Register("NotExistText", typeof(string), typeof(MediumToolTip),
                new PropertyMetadata(ResourceDictionaryManager.GetResource("Media_NoExisten")));

        public string NotExistText
        {
            get => (string)GetValue(NotExistTextProperty);
            set => SetValue(NotExistTextProperty, value);
        }
    }
}
