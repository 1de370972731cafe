/*
 * View model for a colorful caption: it keeps the serialized content in ContentInfo and renders a
 * preview bitmap of that content into ImageBrush. The constructor creates ContentInfo and attaches
 * handlers to its TextProperty, to that property's EffectTypeInfo and Font, and to this object's
 * own PropertyChanged. Text, effect and size changes call DrawBitmap, while font family and style
 * changes only update the WPF FontFamily, FontStyle and FontWeight. Every redraw is skipped while
 * the public IsLoadingInfo field is true, which is its initial value, so a caller must clear it
 * after filling the object. DrawBitmap hands the content to ColorfulTextDrawn through a static
 * field, draws at Width by Height, and converts the resulting GDI bitmap into a WPF ImageSource.
 */
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using WpfFontStyle = System.Windows.FontStyle;
using WpfFontWeight = System.Windows.FontWeight;
using WpfFontStyles = System.Windows.FontStyles;
using WpfFontWeights = System.Windows.FontWeights;

namespace Brireria.Core.Program.Models.JsonModel.ColorfulText
{
    /// <summary>
    /// 彩色字幕媒介信息
    /// </summary>
    public class ColorfulTextMediaInfo : ViewModelBase
    {
        /// <summary>
        /// Frees the GDI bitmap handle that ChangeBitmapToImageSource gets from GetHbitmap. It
        /// returns false if the handle could not be deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// 字幕资源地址
        /// </summary>
        private string _itemSource;

        /// <summary>
        /// 字幕内容
        /// </summary>
        private ColorfulTextMediaContentInfo _contentInfo;

        /// <summary>
        /// 字幕宽
        /// </summary>
        private int _width;

        /// <summary>
        /// 字幕高
        /// </summary>
        private int _height;

        /// <summary>
        /// 彩色字幕画刷
        /// </summary>
        private ImageBrush _imageBrush = new ImageBrush();

        /// <summary>
        /// 文本字体
        /// </summary>
        private FontFamily _fontFamily = new FontFamily(CustomFontManager.DefaultFontName);

        /// <summary>
        /// 文本斜体
        /// </summary>
        private WpfFontStyle _fontStyle;

        /// <summary>
        /// 字体粗细
        /// </summary>
        private WpfFontWeight _fontWeight;

        /// <summary>
        /// 彩色文本绘制
        /// </summary>
        private ColorfulTextDrawn _colorfulTextDrawn = new ColorfulTextDrawn();


        /// <summary>
        ///  在删除和新增文本的时候是否是自动加载彩色字幕
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsLoadingInfo = true;

        /// <summary>
        /// 切换类型
        /// 如果是轮巡
        /// </summary>
        private SwitchingType _type;

        /// <summary>
        /// 轮播列表
        /// </summary>
        private ObservableCollection<PictureItem> _pictureList;
        /// <summary>
        /// fontSize overrides the size of 20 set by ColorfulTextProperty's constructor. The
        /// handlers are bound to the objects that exist at this point, so a ContentInfo,
        /// TextProperty, EffectTypeInfo or Font assigned later is not subscribed here.
        /// ColorfulTextProperty's constructor creates EffectTypeInfo, so the null check passes for
        /// a freshly made instance.
        /// </summary>
        public ColorfulTextMediaInfo(int fontSize = 20)
        {
            this.ContentInfo = new ColorfulTextMediaContentInfo();
            this.ContentInfo.TextProperty.Font.Size = fontSize;
            ContentInfo.TextProperty.PropertyChanged += TextProperty_PropertyChanged;
            if (ContentInfo.TextProperty.EffectTypeInfo != null)
            {
                this.ContentInfo.TextProperty.EffectTypeInfo.PropertyChanged += this.EffectTypeInfo_PropertyChanged;
            }
            this.ContentInfo.TextProperty.Font.PropertyChanged += this.Font_PropertyChanged;
            this.PropertyChanged += ColorfulTextMediaInfo_PropertyChanged;
        }

        /// <summary>
        /// A Family change takes the first name in the Family list as the WPF FontFamily, and an
        /// empty list throws here. A Style change goes through GetFontInfo. Size and IsUnderline
        /// changes are ignored. None of these cases calls DrawBitmap, so a font change alone does
        /// not refresh the preview.
        /// </summary>
        private void Font_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CustomFont customFont = sender as CustomFont;
            switch (e.PropertyName)
            {
                case nameof(CustomFont.Family):
                    this.FontFamily = new FontFamily(customFont.Family[0]);
                    break;
                case nameof(CustomFont.Style):
                    this.GetFontInfo(customFont);
                    break;
                case nameof(CustomFont.Size):
                    break;
                case nameof(CustomFont.IsUnderline):
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Redraws when the effect type, its color list or its texture path changes, unless
        /// IsLoadingInfo is still true. Other effect properties are ignored.
        /// </summary>
        private void EffectTypeInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ColorfulTextEffectTypeInfo.EffectType):
                case nameof(ColorfulTextEffectTypeInfo.ColorList):
                case nameof(ColorfulTextEffectTypeInfo.TexturePath):
                    if (this.IsLoadingInfo == false)
                    {
                        this.DrawBitmap();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 文本属性改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every listed name falls through: ShadowDy follows ShadowDx (one shadow offset), then
            // the text is redrawn, which runs only when IsLoadingInfo is false.
            switch (e.PropertyName)
            {
                case nameof(ColorfulTextProperty.LetterSpacing):
                case nameof(ColorfulTextProperty.ShadowEnable):
                case nameof(ColorfulTextProperty.ShadowRadius):
                case nameof(ColorfulTextProperty.StrokeEnable):
                case nameof(ColorfulTextProperty.ShadowColor):
                case nameof(ColorfulTextProperty.StrokeColor):
                case nameof(ColorfulTextProperty.StrokeWidth):
                case nameof(ColorfulTextProperty.ShadowDx):
                    (sender as ColorfulTextProperty).ShadowDy = (sender as ColorfulTextProperty).ShadowDx;
                    // Even if setting ShadowDy raises its own PropertyChanged, that name is not in
                    // this list and falls to default, so the mirroring does not recurse. For
                    // example, setting ShadowDx to 5 makes ShadowDy 5, followed by one redraw.
                    if (this.IsLoadingInfo == false)
                    {
                        this.DrawBitmap();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only Width and Height on this object trigger a redraw. Changes to any other property are
        /// ignored, which also keeps DrawBitmap's own ImageBrush assignment from re-entering this
        /// handler.
        /// </summary>
        private void ColorfulTextMediaInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Height):
                case nameof(Width):
                    if (this.IsLoadingInfo == false)
                    {
                        this.DrawBitmap();
                    }
                    break;
            }
        }
        /// <summary>
        /// 字幕文本地址
        /// </summary>
        [JsonProperty("itemSource")]
        public string ItemSource
        {
            get { return _itemSource; }
            set
            {
                SetProperty(ref _itemSource, value);
            }
        }
        /// <summary>
        /// 字幕内容
        /// </summary>
        [JsonProperty("content")]
        public ColorfulTextMediaContentInfo ContentInfo
        {
            get { return _contentInfo; }
            set
            {
                SetProperty(ref _contentInfo, value);
            }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        [JsonIgnore]
        public int Width
        {
            get { return _width; }
            set
            {
                // Once IsLoadingInfo is false, a change here redraws through
                // ColorfulTextMediaInfo_PropertyChanged. A width of 0 leaves the previous brush in
                // place, because creating the bitmap fails.
                SetProperty(ref _width, value);
            }
        }
        /// <summary>
        /// 高度
        /// </summary>
        [JsonIgnore]
        public int Height
        {
            get { return _height; }
            set
            {
                SetProperty(ref _height, value);
            }
        }
        /// <summary>
        /// 彩色字幕图片
        /// </summary>
        private ImageSource _cTextImage;

        /// <summary>
        /// 彩色字幕图片
        /// </summary>
        [JsonIgnore]
        public ImageSource CTextImage
        {
            get { return _cTextImage; }
            set
            {
                // DrawBitmap does not assign this; it updates ImageBrush instead.
                SetProperty(ref _cTextImage, value);
            }
        }
        /// <summary>
        /// 彩色字幕画刷
        /// </summary>
        [JsonIgnore]
        public ImageBrush ImageBrush
        {
            get { return _imageBrush; }
            set
            {
                SetProperty(ref _imageBrush, value);
            }
        }
        /// <summary>
        /// 文本字体
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                SetProperty(ref _fontFamily, value);
            }
        }
        /// <summary>
        /// 文本倾斜
        /// </summary>
        public WpfFontStyle FontStyle
        {
            // Holds default(FontStyle) until the Font's Style first changes. The constructor does
            // not call GetFontInfo, so the initial style is not mapped here.
            get { return _fontStyle; }
            set
            {
                SetProperty(ref _fontStyle, value);
            }
        }
        /// <summary>
        /// 字体粗细
        /// </summary>
        public WpfFontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                SetProperty(ref _fontWeight, value);
            }
        }
        /// <summary>
        /// 切换类型
        /// </summary>
        [JsonProperty("type")]
        public SwitchingType Type
        {
            set
            {
                SetProperty(ref this._type, value);
            }
            get
            {
                return this._type;
            }
        }
        /// <summary>
        /// 轮播列表联动参数
        /// </summary>
        [JsonProperty("pictureList")]
        public ObservableCollection<PictureItem> PictureListSource
        {
            set
            {
                SetProperty(ref this._pictureList, value);
            }
            get
            {
                return this._pictureList;
            }
        }

        /// <summary>
        /// 字幕闪烁属性
        /// </summary>
        private TwinkleAttributes twinkleAttributes;
        /// <summary>
        /// 字幕闪烁属性
        /// </summary>
        [JsonProperty("twinkleAttributes")]
        public TwinkleAttributes TwinkleAttributes
        {
            get { return twinkleAttributes; }
            set
            {
                SetProperty(ref twinkleAttributes, value);
            }
        }
        /// <summary>
        /// 自适应字体大小
        /// </summary>
        [JsonProperty("IsAutoFontSize")]
        public bool IsAutoFontSize { get; set; }

        /// <summary>
        /// 获取文本的大小
        /// </summary>
        /// <param name="obj"></param>
        private void GetFontInfo(object obj)
        {
            // Anything other than a CustomFont is ignored. For example, BOLD_ITALIC gives Bold
            // weight with Oblique style; italic maps to WPF Oblique rather than Italic. A style
            // outside the four listed leaves FontWeight and FontStyle unchanged.
            if (obj is CustomFont)
            {
                switch (((CustomFont)obj).Style)
                {
                    case CustomFontStyle.NORMAL:
                        {
                            this.FontWeight = WpfFontWeights.Normal;
                            this.FontStyle = WpfFontStyles.Normal;
                        }
                        break;
                    case CustomFontStyle.BOLD:
                        {
                            this.FontWeight = WpfFontWeights.Bold;
                            this.FontStyle = WpfFontStyles.Normal;
                        }
                        break;
                    case CustomFontStyle.ITALIC:
                        {
                            this.FontWeight = WpfFontWeights.Normal;
                            this.FontStyle = WpfFontStyles.Oblique;
                        }
                        break;
                    case CustomFontStyle.BOLD_ITALIC:
                        {
                            this.FontWeight = WpfFontWeights.Bold;
                            this.FontStyle = WpfFontStyles.Oblique;
                        }
                        break;
                    default:
                        break;
                }
            }

        }



        /// <summary>
        /// 绘制字幕
        /// </summary>
        private void DrawBitmap()
        {
            try
            {
                // The drawer reads its content from a static field, so that field must be assigned
                // right before drawing. Every ColorfulTextMediaInfo shares the field, so the most
                // recent assignment is what gets drawn.
                ColorfulTextDrawn._contentInfo = this.ContentInfo;
                // CreatBkgImage receives a blank bitmap of Width by Height. With a zero or
                // negative size, the Bitmap constructor throws ArgumentException, and the catch
                // below leaves ImageBrush as it was.
                System.Drawing.Bitmap bkgBitmap = this._colorfulTextDrawn.CreatBkgImage(new System.Drawing.Bitmap(this.Width, this.Height));
                this.ImageBrush = new ImageBrush(ChangeBitmapToImageSource(bkgBitmap));
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// GetHbitmap allocates a GDI bitmap handle that .NET does not release.
        /// CreateBitmapSourceFromHBitmap copies the pixels into a WPF source, so the handle can be
        /// deleted before returning, and Int32Rect.Empty converts the whole bitmap. A failed
        /// DeleteObject throws Win32Exception, which DrawBitmap's catch swallows.
        /// </summary>
        public ImageSource ChangeBitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr lHbitmap = bitmap.GetHbitmap();
            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(lHbitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(lHbitmap))
            {
                throw new Win32Exception();
            }

            return wpfBitmap;
        }
    }
}
