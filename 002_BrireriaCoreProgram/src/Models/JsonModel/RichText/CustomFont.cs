/*
 * Describes a rich-text font, meaning a list of family names, a style, a size and an underline
 * flag, as a bindable, JSON-serialized object. The constructor subscribes the object to its own
 * PropertyChanged event. The handler forwards only Family and Size changes to the optional
 * PropertyChangedAction callback, so an owner hears about those two edits but not about style or
 * underline changes.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.Enums;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.JsonModel.RichText
{
    /// <summary>
    /// 富文本字体
    /// </summary>
    [Serializable]
    public class CustomFont : ViewModelBase
    {
        /// <summary>
        /// The upper size bound is exposed as a constant. Size's setter does not consult it, so any
        /// limiting is left to callers.
        /// </summary>
        [JsonIgnore] public const int MAX_FONT_SIZE = 512;

        [JsonIgnore] public Action PropertyChangedAction { get; set; }

        /// <summary>
        /// 字体集
        /// </summary>
        private ObservableCollection<string> _family = new ObservableCollection<string>()
        {
            CustomFontManager.DefaultFontName
        };
        /// <summary>
        /// Replace makes Newtonsoft build a new collection instead of adding to the one created by
        /// the field initializer. With the default reuse behavior, JSON ["A"] would load as the
        /// default font name followed by "A". With Replace it loads as just ["A"].
        /// </summary>
        [JsonProperty("family", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public ObservableCollection<string> Family
        {
            get => _family;
            set => SetProperty(ref _family, value);
        }

        /// <summary>
        /// 字体样式
        /// </summary>
        private CustomFontStyle _style;
        [JsonProperty("style")]
        public CustomFontStyle Style
        {
            get => _style;
            set => SetProperty(ref _style, value);
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        private int _size = 20;
        [JsonProperty("size")]
        public int Size
        {
            get => _size;
            set => SetProperty(ref _size, value);
        }

        /// <summary>
        /// 下划线样式
        /// </summary>
        private bool _isUnderline;
        [JsonProperty("isUnderline")]
        public bool IsUnderline
        {
            get => _isUnderline;
            set => SetProperty(ref _isUnderline, value);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public CustomFont()
        {
            // The object subscribes to its own event, so changes made through SetProperty reach
            // CustomFont_PropertyChanged without any outside wiring.
            PropertyChanged += CustomFont_PropertyChanged;
        }

        ~CustomFont()
        {
            // Runs only when the garbage collector finalizes the object. It detaches the
            // self-subscription and drops the callback reference.
            PropertyChanged -= CustomFont_PropertyChanged;
            if (PropertyChangedAction != null)
            {
                PropertyChangedAction = null;
            }
        }

        private void CustomFont_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The pattern `is nameof(Family) or nameof(Size)` compares the raised property name
            // against both strings, and the null-conditional call skips the callback when no owner
            // has set one.
            if (e.PropertyName is nameof(Family) or nameof(Size))
            {
                PropertyChangedAction?.Invoke();
            }
        }
    }
}
