/*
 * Extends the shared text settings with colorful-caption fields: an effect description serialized
 * as "effects" and an on/off switch serialized as "colorfulEnable". The constructor fills the
 * inherited fields with caption defaults and creates EffectTypeInfo, which ColorfulTextMediaInfo
 * relies on when it attaches its effect handler.
 */
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel.ColorfulText
{
    /// <summary>
    ///  彩色文本属性
    /// </summary>
    public class ColorfulTextProperty : TextProperty
    {
        /// <summary>
        /// 是否启用彩色字幕
        /// </summary>
        private bool colorfulEnable;

        /// <summary>
        /// 特效类型信息
        /// </summary>
        private ColorfulTextEffectTypeInfo _effectTypeInfo;

        public ColorfulTextProperty()
        {
            EffectTypeInfo = new ColorfulTextEffectTypeInfo();
            BackgroundColor = "#00FFFFFF";
            TextColor = "#FFFF0000";
            Font = new CustomFont()
            {
                Family = new ObservableCollection<string>() { CustomFontManager.DefaultFontName },
                Style = CustomFontStyle.NORMAL,
                Size = 20,
                IsUnderline = false
            };
            LetterSpacing = 0;
            ShadowColor = "#6128bf";
            ShadowEnable = false;
            ShadowRadius = 0;
            // Dx and Dy start equal. ColorfulTextMediaInfo copies ShadowDx into ShadowDy on each
            // text change it handles, so the two stay equal there.
            ShadowDx = 2;
            ShadowDy = 2;
            StrokeEnable = false;
            StrokeColor = "#00FFFFFF";
            StrokeWidth = 1;
            // Assigned through the field rather than the property, so no change notification is
            // raised for this default.
            colorfulEnable = true;
        }
        /// <summary>
        /// 特效类型信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("effects")]
        public ColorfulTextEffectTypeInfo EffectTypeInfo
        {
            get
            {
                return this._effectTypeInfo;
            }
            set
            {
                SetProperty(ref this._effectTypeInfo, value);
            }
        }
        /// <summary>
        /// 是否启用彩色字幕
        /// </summary>
        [Newtonsoft.Json.JsonProperty("colorfulEnable")]
        public bool ColorfulEnable
        {
            get
            {
                return this.colorfulEnable;
            }
            set
            {
                SetProperty(ref this.colorfulEnable, value);
            }
        }
    }

}
