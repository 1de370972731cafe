/*
 * Holds the font-editing state for a text property panel: bold, italic and underline toggles,
 * size, foreground and background brushes, the selected font, and flags that show or hide each
 * control. A TextProperty object is the model behind these values. Assigning TextPropertyInfo
 * copies its values into the UI properties through UpData, with the change handler detached. Later
 * UI edits flow back into that same TextProperty through ModelPropertyChanged. After either
 * direction, PropertyChangedAction is invoked so the owning view model can react. AddFontCommand
 * loads a .ttf file chosen by the user, registers it as a custom font and makes it the selection.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Program.ViewModel.RightProperty.Common
{
    public class TextAttributesBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// Only the starting value of FontSizeMax; FontSize setter and ModelPropertyChanged do not
        /// compare against it.
        /// </summary>
        private const int DEFAULT_FONT_SIZE_MAX = 512;
        private bool _boldChecked;
        private bool _italicChecked;
        private bool _underlineChecked;
        private int _fontSize;
        private bool _isShowBackground;
        private TerminalFontInfo? _selectedFont;

        /// <summary>
        /// Each instance generates its own GUID string, so two instances never share this name.
        /// </summary>
        public string FontGroupName { get; set; } = Guid.NewGuid().ToString();
        #region 属性
        private bool _isShowFontColor = true;

        /// <summary>
        /// Visibility flags such as this one are only stored and raised here; the owner sets them,
        /// as the countdown view model does for italic and underline.
        /// </summary>
        public bool IsShowFontColor
        {
            get { return _isShowFontColor; }
            set
            {
                SetProperty(ref _isShowFontColor, value);
            }
        }

        private bool _isShowFontStyle = true;

        public bool IsShowFontStyle
        {
            get { return _isShowFontStyle; }
            set
            {
                SetProperty(ref _isShowFontStyle, value);
            }
        }


        private bool _isShowFontSize = true;

        public bool IsShowFontSize
        {
            get { return _isShowFontSize; }
            set
            {
                SetProperty(ref _isShowFontSize, value);
            }
        }

        private bool _isShowBold = true;

        public bool IsShowBold
        {
            get { return _isShowBold; }
            set
            {
                SetProperty(ref _isShowBold, value);
            }
        }
        /// <summary>
        /// A change here is handled in ModelPropertyChanged, which recomputes Font.Style from both
        /// BoldChecked and ItalicChecked.
        /// </summary>
        public bool BoldChecked
        {
            get { return _boldChecked; }
            set
            {
                SetProperty(ref _boldChecked, value);
            }
        }

        private bool _isShowItalic = true;
        public bool IsShowItalic
        {
            get { return _isShowItalic; }
            set
            {
                SetProperty(ref _isShowItalic, value);
            }
        }
        public bool ItalicChecked
        {
            get { return _italicChecked; }
            set
            {
                SetProperty(ref _italicChecked, value);
            }
        }

        private bool _isShowUnderline = true;
        public bool IsShowUnderline
        {
            get { return _isShowUnderline; }
            set
            {
                SetProperty(ref _isShowUnderline, value);
            }
        }
        public bool UnderlineChecked
        {
            get { return _underlineChecked; }
            set
            {
                SetProperty(ref _underlineChecked, value);
            }
        }
        /// <summary>
        /// 字体大小
        /// </summary>
        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                SetProperty(ref _fontSize, value);
            }
        }

        private int _fontSizeMax = DEFAULT_FONT_SIZE_MAX;
        public int FontSizeMax
        {
            get { return _fontSizeMax; }
            set
            {
                SetProperty(ref _fontSizeMax, value);
            }
        }

        #region
        /// <summary>
        /// 是否显示背景色
        /// </summary>
        public bool IsShowBackground
        {
            get { return _isShowBackground; }
            set
            {
                SetProperty(ref _isShowBackground, value);
            }
        }
        /// <summary>
        /// 字体背景色
        /// </summary>
        private SolidColorBrush _fontBackground = new(Color.FromArgb(0, 0, 0, 0));

        /// <summary>
        /// Starts fully transparent; ModelPropertyChanged stores it as the brush's string form,
        /// which for this default is "#00000000".
        /// </summary>
        public SolidColorBrush FontBackground
        {
            get { return _fontBackground; }
            set
            {
                SetProperty(ref _fontBackground, value);
            }
        }
        private bool _isShowForeground = true;
        /// <summary>
        /// 是否显示字体颜色
        /// </summary>
        public bool IsShowForeground
        {
            get { return _isShowForeground; }
            set
            {
                SetProperty(ref _isShowForeground, value);
            }
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        private SolidColorBrush _fontForeground = new(Color.FromArgb(0xFF, 0xFF, 0x00, 0x00));

        /// <summary>
        /// Starts as opaque red, which ModelPropertyChanged would store in TextColor as
        /// "#FFFF0000".
        /// </summary>
        public SolidColorBrush FontForeground
        {
            get { return _fontForeground; }
            set
            {
                SetProperty(ref _fontForeground, value);
            }
        }
        #endregion
        /// <summary>
        /// 获取自定义字体
        /// </summary>
        private List<TerminalFontInfo> TerminalFontInfoList
        {
            // Not cached: each access reads CustomFontManager.Instance.AllFontList again, and the
            // command below adds to the list it returns.
            get { return CustomFontManager.Instance.AllFontList; }
        }
        /// <summary>
        /// 添加本地字体
        /// </summary>
        public ICommand AddFontCommand
        {
            get
            {
                // Every read of the property builds a new command instance, and its can-execute
                // delegate always returns true.
                return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(
                _ =>
                {
                    Microsoft.Win32.OpenFileDialog openFileDialog = new ();
                    openFileDialog.Filter = "(*.ttf)|*.ttf";
                    // ShowDialog returns a nullable bool, so only an explicit true from OK
                    // continues; cancel or closing the dialog does nothing.
                    var result = openFileDialog.ShowDialog();
                    if (result == true)
                    {
                        var path = openFileDialog.FileName;
                        var fontFamily = LoadFont(path);
                        // A file from which no family can be loaded ends the command with no list,
                        // registration or selection change.
                        if (fontFamily == null)
                        {
                            return;
                        }
                        // Family name and display name are set from the same string, so the picker
                        // shows the family name itself.
                        TerminalFontInfo newFontInfo = new ()
                        {
                            FontFamilyName = fontFamily.ToString(),
                            FontDisplayName = fontFamily.ToString(),
                            FontPath = path,
                            FontFamily = fontFamily
                        };
                        //添加到全局自定义字体资源中
                        TerminalFontInfoList.Add(newFontInfo);
                        //添加全局可用资源中
                        CustomFontManager.Instance.AddFont(newFontInfo.FontFamilyName, newFontInfo.FontPath);
                        //多媒体主进程也添加到资源中
                        qt.RtPreviewDll.AddSystemFont(newFontInfo.FontPath, newFontInfo.FontFamilyName);
                        // Selecting the new font raises SelectedFont, so ModelPropertyChanged
                        // writes its family into TextPropertyInfo and invokes
                        // PropertyChangedAction.
                        SelectedFont = newFontInfo;
                    }
                },
                arg =>
                {
                    return true;
                });
            }
        }

        /// <summary>
        /// Returns the first family in the file, or null when no font can be loaded from it.
        /// </summary>
        private static FontFamily LoadFont(string fontFilePath)
        {
            // Only the returned family's Name is kept, so the WPF FontFamily built below resolves
            // the font by name, not by file path.
            var family = CustomFontManager.AddFontToSystem(fontFilePath);
            return family == null ? null : new FontFamily(family.Name);
        }

        /// <summary>
        /// 获取或设置已选择的 font
        /// </summary>
        public TerminalFontInfo? SelectedFont
        {
            get { return _selectedFont; }
            set
            {
                SetProperty(ref _selectedFont, value);
            }
        }

        #endregion

        #region 私有变量
        TextProperty _textPropertyInfo = new TextProperty();
        #endregion

        #region 公共数据
        /// <summary>
        /// 富文本信息
        /// </summary>
        public TextProperty TextPropertyInfo
        {
            get { return _textPropertyInfo; }
            // UpData runs only when SetProperty returns true, so assigning the instance already
            // held does not refresh the UI fields. The object is kept by reference, so later edits
            // modify the caller's TextProperty in place.
            set
            {
                if (SetProperty(ref _textPropertyInfo, value))
                {
                    UpData();
                }
            }
        }
        #endregion

        #region 构造函数
        public TextAttributesBaseViewModel()
        {
            // Subscribing to its own PropertyChanged routes every UI property change through
            // ModelPropertyChanged.
            PropertyChanged += ModelPropertyChanged;
        }

        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SelectedFont):
                    // Returning here also skips PropertyChangedAction, so clearing the selection
                    // does not notify the owner.
                    if (SelectedFont is null)
                        return;
                    // Replaces the whole family list with a single entry, so any further family
                    // names in the model are dropped.
                    TextPropertyInfo.Font.Family = new ObservableCollection<string>
                    {
                        SelectedFont.FontFamilyName
                    };
                    break;
                case nameof(BoldChecked):
                case nameof(ItalicChecked):
                    // The checks run in order and the last match wins: bold only gives BOLD,
                    // italic only gives ITALIC, and with both set the final check overrides ITALIC
                    // with BOLD_ITALIC; neither gives NORMAL.
                    CustomFontStyle fontStyle = CustomFontStyle.NORMAL;
                    if (BoldChecked)
                    {
                        fontStyle = CustomFontStyle.BOLD;
                    }
                    if (ItalicChecked)
                    {
                        fontStyle = CustomFontStyle.ITALIC;
                    }
                    if (BoldChecked && ItalicChecked)
                    {
                        fontStyle = CustomFontStyle.BOLD_ITALIC;
                    }
                    TextPropertyInfo.Font.Style = fontStyle;
                    break;
                case nameof(UnderlineChecked):
                    TextPropertyInfo.Font.IsUnderline = UnderlineChecked;
                    break;
                case nameof(FontBackground):
                    // The brush's string form is "#AARRGGBB", which ConvertStringToSolidColorBrush
                    // can parse back in UpData.
                    TextPropertyInfo.BackgroundColor = FontBackground.ToString();
                    break;
                case nameof(FontForeground):
                    TextPropertyInfo.TextColor = FontForeground.ToString();
                    break;
                case nameof(FontSize):
                    // The size is written as-is; no range check against FontSizeMax happens here.
                    TextPropertyInfo.Font.Size = FontSize;
                    break;
                default:
                    break;
            }

            // Reached for every property name that does not return early, including visibility
            // flags and the font-source flags the switch ignores.
            PropertyChangedAction?.Invoke();
        }
        #endregion


        #region 公共方法
        /// <summary>
        /// Set by the owning view model to react to edits, for example CountdownPropertViewModel
        /// passes TextFontPropertyChangedAction.
        /// </summary>
        public Action? PropertyChangedAction
        {
            get; set;
        }
        #endregion
        #region 属性
        private bool? _isCheckSystem = true;
        /// <summary>
        /// Nullable flags that start as system checked and local unchecked; this class only stores
        /// and raises them.
        /// </summary>
        public bool? IsCheckSystem
        {
            get { return _isCheckSystem; }
            set
            {
                SetProperty(ref _isCheckSystem, value);
            }
        }

        private bool? _isCheckLocal = false;
        public bool? IsCheckLocal
        {
            get { return _isCheckLocal; }
            set
            {
                SetProperty(ref _isCheckLocal, value);
            }
        }
        #endregion

        #region 自定义数据
        /// <summary>
        /// 更新UI数据
        /// </summary>
        private void UpData()
        {
            // Detaching stops the values read from the model from being written back into it.
            // Without this, a font-family lookup returning null would be ignored, but colour
            // strings would be rewritten in "#AARRGGBB" form and the family list replaced.
            PropertyChanged -= ModelPropertyChanged;
            // BOLD_ITALIC sets both toggles, so the mapping is the reverse of the style choice in
            // ModelPropertyChanged.
            BoldChecked = TextPropertyInfo.Font.Style == CustomFontStyle.BOLD || TextPropertyInfo.Font.Style == CustomFontStyle.BOLD_ITALIC;
            ItalicChecked = TextPropertyInfo.Font.Style == CustomFontStyle.ITALIC || TextPropertyInfo.Font.Style == CustomFontStyle.BOLD_ITALIC;
            UnderlineChecked = TextPropertyInfo.Font.IsUnderline;
            FontSize = TextPropertyInfo.Font.Size;
            // The first family name is matched against the custom font list; no match sets
            // SelectedFont to null. An empty family list selects the first known font, or null if
            // that list is also empty.
            if (TextPropertyInfo.Font.Family.Count > 0)
            {
                SelectedFont = TerminalFontInfoList.FirstOrDefault(x => x.FontFamilyName == TextPropertyInfo.Font.Family[0]);
            }
            else
            {
                SelectedFont = TerminalFontInfoList.FirstOrDefault();
            }

            // On a failed parse the out brush is the one made by the parameterless constructor, so
            // the previous brush is replaced rather than kept. The locals shadow the properties,
            // hence the explicit this.
            ConvertStringToSolidColorBrush(TextPropertyInfo.BackgroundColor, out SolidColorBrush FontBackground);
            this.FontBackground = FontBackground;
            ConvertStringToSolidColorBrush(TextPropertyInfo.TextColor, out SolidColorBrush FontForeground);
            this.FontForeground = FontForeground;

            // The handler is reattached before the single notification, so the owner hears one
            // PropertyChangedAction for the whole refresh.
            PropertyChanged += ModelPropertyChanged;
            PropertyChangedAction?.Invoke();
        }


        /// <summary>
        /// 转换颜色
        /// </summary>
        /// <param name="colorString">"#FFFF0000"</param>
        /// <param name="solidColorBrush"></param>
        /// <returns></returns>
        public static bool ConvertStringToSolidColorBrush(string colorString, out SolidColorBrush solidColorBrush)
        {
            // Assigned first so the out parameter has a value when parsing fails.
            solidColorBrush = new SolidColorBrush();
            try
            {
                // ColorConverter accepts forms such as "#AARRGGBB", "#RRGGBB" and colour names.
                // Only FormatException is caught below; any other exception type reaches the
                // caller.
                Color lightColor = (Color)ColorConverter.ConvertFromString(colorString);
                solidColorBrush = new SolidColorBrush(lightColor);
                return true;
            }
            catch (FormatException ex)
            {
                //转换失败
                NLogHelper.LogError("ConvertStringToSolidColorBrush fail " + colorString, ex);
                return false;
            }
        }
        #endregion
    }
}
