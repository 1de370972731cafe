/*
 * Drives a native colorful-text preview widget exported by apppreviewcore.dll. Each NColorfulText_
 * export is declared with P/Invoke and has a thin wrapper that forwards one value for the
 * inherited WidgetId. String values go through the inherited ConvertStringAndExecute. UI strings
 * and enums are mapped to the integers the native side expects. The grouped setters
 * SetTextProprity, SetFontProperty, SetScrollProprity, SetParagraphProprity and SetEffectProprity
 * push whole model objects by calling those wrappers in a fixed order. Metadata is normalized into
 * a ColorfulTextMediaInfo with a converted scroll speed, and after creation a snapshot of the
 * widget is saved to a per-widget cache path.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Config;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.UI.Program.qt.widgets
{
    /// <summary>
    /// Every native setter here returns an int. The wrappers report true only when that int is 0,
    /// and false when the native call returns anything else or when there is no native widget to
    /// address.
    /// </summary>
    public class ColorTextWidgetPreview : WidgetPreviewBase
    {
        #region  函数类型定义
        //创建对应控件
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr NColorfulText_createWidget();


        //multiColorEnable 允许多彩
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setColorfulEnable(
            IntPtr widget,
            [MarshalAs(UnmanagedType.Bool)] bool enable);

        /// <summary>
        /// Receives the color list as a native string pointer. SetColors and SetEffectProprity send
        /// it as one comma-joined string.
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setColors(
            IntPtr widget,
            IntPtr colors);


        /// <summary>
        /// Receives the effect type already shifted up by one in SetEffectProprity.
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setColorfulType(
            IntPtr widget,
            int type);

        //设置纹理路径
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setTexturePath(
            IntPtr widget,
            IntPtr path);

        //描边是否开启
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setStroke(
            IntPtr widget,
            [MarshalAs(UnmanagedType.Bool)] bool enable);

        //描边宽度
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setStrokeWidth(
            IntPtr widget,
            int width);

        //描边颜色
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setStrokeColor(
            IntPtr widget,
            IntPtr color);

        //滚动动效
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setDisplayType(
            IntPtr widget,
            int type); // 1: Scroll, 2: Jump

        //滚动类型
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setScrollType(
            IntPtr widget,
            int type);

        //滚动速度
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setScrollSpeed(
            IntPtr widget,
            int speed);

        //首尾相连
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setScrollHeadTail(
            IntPtr widget,
            [MarshalAs(UnmanagedType.Bool)] bool enable);

        //设置滚动方向
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setScrollDirection(
            IntPtr widget,
            int direction);

        //首尾相连间距
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setScrollHeadTailSpacing(
            IntPtr widget,
            int spacing);

        //背景颜色
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setBackgroundColor(
            IntPtr widget,
            IntPtr color);

        //设置闪烁
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setBlink(
            IntPtr widget,
            [MarshalAs(UnmanagedType.Bool)] bool enable);

        //设置顶部偏移
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setYOffset(
            IntPtr widget,
            int offset);

        //设置文本
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setText(
           IntPtr widget,
           IntPtr text);

        // 设置文本颜色
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setTextColor(
           IntPtr widget,
           IntPtr color);

        // 设置字体大小
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setFontSize(
           IntPtr widget,
           int size);

        //设置字体
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setFontFamily(
           IntPtr widget,
           IntPtr family);

        /// <summary>
        /// Bold, italic and underline are separate native switches. SetFontProperty derives bold
        /// and italic from a single CustomFontStyle value.
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setFontBold(
           IntPtr widget,
           [MarshalAs(UnmanagedType.Bool)] bool bold);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setFontItalic(
           IntPtr widget,
           [MarshalAs(UnmanagedType.Bool)] bool italic);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setFontUnderline(
           IntPtr widget,
           [MarshalAs(UnmanagedType.Bool)] bool enable);

        // 设置行距
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setLineSpacing(
           IntPtr widget,
           int spacing);

        //设置字符间距
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setLetterSpacing(
           IntPtr widget,
           int spacing);

        //垂直对齐
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setVerticalAlignment(
           IntPtr widget,
           int vAlign);

        //水平对齐
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int NColorfulText_setHorizontalAlignment(
           IntPtr widget,
           int hAlign);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NText_setScrollSpeed(IntPtr widgetId, int speed);
        #endregion

        #region  构造函数

        /// <summary>
        /// Delegates with IntPtr.Zero as the container handle, through the two-argument constructor
        /// below, which passes isCreate as true.
        /// </summary>
        public ColorTextWidgetPreview(WidgetData widgetData)
            : this(IntPtr.Zero, widgetData)
        {
        }

        public ColorTextWidgetPreview(IntPtr containerId, WidgetData widgetData)
            : base(containerId, widgetData, true)
        {

        }

        /// <summary>
        /// A call with only two arguments binds to the constructor above, because C# prefers the
        /// overload that needs no default value filled in. This one is reached only when isCreate
        /// is passed explicitly.
        /// </summary>
        public ColorTextWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true)
            : base(containerId, widgetData, isCreate)
        {

        }
        #endregion



        /// <summary>
        /// Normalizes the metadata into a ColorfulTextMediaInfo whose scroll speed has been
        /// converted. Anything that deserializes to null falls back to the base handling.
        /// </summary>
        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            ColorfulTextMediaInfo originMediaInfo;
            if (metadata is ColorfulTextMediaInfo)
            {
                originMediaInfo = (ColorfulTextMediaInfo)metadata;
            }
            else
            {
                // A string is deserialized as it is. Any other object is deserialized from its
                // ToString text.
                originMediaInfo = iJsonConvert.DeserializeObject<ColorfulTextMediaInfo>(metadata.GetType() == typeof(string) ? (string)metadata : metadata.ToString());
            }

            if (originMediaInfo == null)
            {
                // Hands the untouched metadata to the base class when deserialization yields null.
                return base.ProcessWidgetDataMetadata(metadata);
            }

            // The speed is rewritten on the object returned by CopyObject rather than on
            // originMediaInfo itself.
            var newMediaInfo = iJsonConvert.CopyObject<ColorfulTextMediaInfo>(originMediaInfo);
            // GetSpeedByPix is called here with false as the pixel-speed flag, whereas
            // SetScrollSpeed passes the model's own SpeedByPixelEnable.
            newMediaInfo.ContentInfo.ScrollAttributes.Effect.Speed = GetSpeedByPix(false, newMediaInfo.ContentInfo.ScrollAttributes.Effect.Speed);
            return newMediaInfo;
        }

        protected override void AfterCreateWidget()
        {
            // The base creation step runs before the snapshot is taken.
            base.AfterCreateWidget();
            // The widget's Uuid supplies both the file name (Uuid plus .png) and the second
            // argument of the cache-path helper.
            string filename = CommonFolderHelper.GetColorfulTextImagesCachePath(WidgetData.Uuid.ToString() + ".png", WidgetData.Uuid.ToString());
            GrabWidgetImage(filename, true);
        }

        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.ColorText;
        }

        /// <summary>
        /// 能否多彩
        /// </summary>
        /// <param name="enable"></param>
        public bool SetColorfulEnable(bool enable)
        {
            // A zero WidgetId means there is no native widget to address, so the call is skipped
            // and false is returned. Every setter in this class starts with this guard.
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setColorfulEnable(WidgetId, enable) == 0;
        }

        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="colors"></param>
        /// <returns></returns>
        public bool SetColors(string colors)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // A null color list is sent as an empty string. Unlike the other string setters, this
            // call uses the ConvertStringAndExecute overload that takes no widget handle.
            return ConvertStringAndExecute(colors ?? "", NColorfulText_setColors) == 0;
        }

        /// <summary>
        /// Only SetEffectProprity calls this, with the effect type already shifted by one.
        /// </summary>
        private bool SetColorfulType(int type)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setColorfulType(WidgetId, type) == 0;
        }

        private bool SetTexturePath(string path)
        {
            // Also returns false, without any native call, when the texture file does not exist on
            // disk.
            if (WidgetId == IntPtr.Zero || !System.IO.File.Exists(path))
            {
                return false;
            }

            // Backslashes become forward slashes before sending, so C:\tex\a.png is sent as
            // C:/tex/a.png.
            return ConvertStringAndExecute(WidgetId, path.Replace(@"\", "/"), NColorfulText_setTexturePath) == 0;
        }

        /// <summary>
        /// 开启描边
        /// </summary>
        /// <param name="enable"></param>
        public bool SetStroke(bool enable)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setStroke(WidgetId, enable) == 0;
        }

        /// <summary>
        /// 设置描边宽度
        /// </summary>
        /// <param name="width"></param>
        public bool SetStrokeWidth(int width)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setStrokeWidth(WidgetId, width) == 0;
        }

        /// <summary>
        /// 设置描边颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public bool SetStrokeColor(string color)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute(WidgetId, color, NColorfulText_setStrokeColor) == 0;
        }

        public bool SetDisplayType(string type)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // Only the exact, case-sensitive string SCROLL maps to 1. Every other value, including
            // null, lowercase scroll or JUMP, maps to 2.
            int t = type == "SCROLL" ? 1 : 2;
            return NColorfulText_setDisplayType(WidgetId, t) == 0;
        }

        /// <summary>
        /// 滚动类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool SetScrollType(int type)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // SetScrollProprity passes 1 here when speed is measured by pixel and 0 otherwise.
            return NColorfulText_setScrollType(WidgetId, type) == 0;
        }

        /// <summary>
        /// 设置滚动速度
        /// </summary>
        /// <param name="speed"></param>
        public bool SetScrollSpeed(bool speedByPixelEnable, int speed)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // The raw speed is converted by the inherited GetSpeedByPix, using the pixel-speed
            // flag, before it reaches the native widget.
            speed = GetSpeedByPix(speedByPixelEnable, speed);

            return NColorfulText_setScrollSpeed(WidgetId, speed) == 0;
        }

        /// <summary>
        /// 设置首尾相连
        /// </summary>
        public bool SetScrollHeadTail(bool enable)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setScrollHeadTail(WidgetId, enable) == 0;
        }

        /// <summary>
        /// 设置滚动方向
        /// </summary>
        /// <param name="direction"></param>
        public bool SetScrollDirection(int direction)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // SetScrollProprity passes the integer value of the MoveType enum.
            return NColorfulText_setScrollDirection(WidgetId, direction) == 0;
        }

        /// <summary>
        /// 设置首尾相连间距
        /// </summary>
        /// <param name="spacing"></param>
        public bool SetScrollHeadTailSpacing(int spacing)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setScrollHeadTailSpacing(WidgetId, spacing) == 0;
        }

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public bool SetBackgroundColor(string color)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // A null or empty color is sent as transparent rather than as an empty string.
            if (string.IsNullOrEmpty(color))
            {
                color = "transparent";
            }

            return ConvertStringAndExecute(WidgetId, color, NColorfulText_setBackgroundColor) == 0;
        }

        /// <summary>
        /// 设置闪烁
        /// </summary>
        /// <param name="enable"></param>
        public bool SetBlink(bool enable)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setBlink(WidgetId, enable) == 0;
        }

        /// <summary>
        /// y轴偏移
        /// </summary>
        /// <param name="offset"></param>
        public bool SetYOffset(int offset)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setYOffset(WidgetId, offset) == 0;
        }

        /// <summary>
        /// 设置文本
        /// </summary>
        /// <param name="text"></param>
        public bool SetText(string text)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute(WidgetId, text, NColorfulText_setText) == 0;
        }

        /// <summary>
        /// 设置文本颜色 只有关闭多彩后可以显示出来
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public bool SetTextColor(string color)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute(WidgetId, color, NColorfulText_setTextColor) == 0;
        }


        /// <summary>
        /// 设置字号
        /// </summary>
        /// <param name="size"></param>
        public bool SetFontSize(int size)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setFontSize(WidgetId, size) == 0;
        }

        /// <summary>
        /// 设置字体
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public bool SetFontFamily(string family)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute(WidgetId, family, NColorfulText_setFontFamily) == 0;
        }

        /// <summary>
        /// 设置字体是否加粗
        /// </summary>
        /// <param name="bold"></param>
        public bool SetFontBold(bool bold)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setFontBold(WidgetId, bold) == 0;
        }

        /// <summary>
        /// 设置字体是否倾斜
        /// </summary>
        /// <param name="italic"></param>
        public bool SetFontItalic(bool italic)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setFontItalic(WidgetId, italic) == 0;
        }

        /// <summary>
        /// 设置字体是否使用下划线
        /// </summary>
        /// <param name="enable"></param>
        public bool SetFontUnderline(bool enable)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setFontUnderline(WidgetId, enable) == 0;
        }

        /// <summary>
        /// 设置行距
        /// </summary>
        /// <param name="spacing"></param>
        public bool SetLineSpacing(int spacing)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setLineSpacing(WidgetId, spacing) == 0;
        }

        /// <summary>
        /// 设置字间距
        /// </summary>
        /// <param name="spacing"></param>
        public bool SetLetterSpacing(int spacing)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NColorfulText_setLetterSpacing(WidgetId, spacing) == 0;
        }

        /// <summary>
        /// 设置垂直对齐方式
        /// </summary>
        /// <param name="verticalAlignment"></param>
        public bool SetVerticalAlignment(string verticalAlignment)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // Case-sensitive mapping: TOP gives 0 and CENTER gives 1. Anything else, such as
            // BOTTOM, null or lowercase top, gives 2.
            int vAlign = verticalAlignment == "TOP" ? 0 :
                verticalAlignment == "CENTER" ? 1 :
                2; // BOTTOM

            return NColorfulText_setVerticalAlignment(WidgetId, vAlign) == 0;
        }

        /// <summary>
        /// 设置水平对齐方式
        /// </summary>
        /// <param name="horizontalAlignment"></param>
        public bool SetHorizontalAlignment(string horizontalAlignment)
        {
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // Uses the same scheme as the vertical case: LEFT gives 0, CENTER gives 1, and every
            // other string gives 2.
            int hAlign = horizontalAlignment == "LEFT" ? 0 :
                horizontalAlignment == "CENTER" ? 1 :
                2; // RIGHT

            return NColorfulText_setHorizontalAlignment(WidgetId, hAlign) == 0;
        }

        /// <summary>
        /// 设置文本相关文字属性
        /// </summary>
        /// <param name="textProperty"></param>
        public void SetTextProprity(ColorfulTextProperty textProperty)
        {
            // The colorful flag is always sent. The color list is sent only while that flag is on,
            // so turning it off leaves the last list in place on the native widget.
            SetColorfulEnable(textProperty.ColorfulEnable);
            if (textProperty.ColorfulEnable)
            {
                // Colors are joined with commas, so a list holding red and blue is sent as
                // red,blue.
                SetColors(string.Join(",", textProperty.EffectTypeInfo.ColorList));
            }

            // Stroke color and width follow the same rule: they are sent only while stroke is
            // enabled.
            SetStroke(textProperty.StrokeEnable);
            if (textProperty.StrokeEnable)
            {
                SetStrokeColor(textProperty.StrokeColor);
                SetStrokeWidth(textProperty.StrokeWidth);
            }


            SetLetterSpacing(textProperty.LetterSpacing);
            // Font settings are applied last, after letter spacing.
            SetFontProperty(textProperty);
        }

        /// <summary>
        /// 设置文本相关字体属性
        /// </summary>
        /// <param name="textProperty"></param>
        public void SetFontProperty(ColorfulTextProperty textProperty)
        {
            SetTextColor(textProperty.TextColor);
            SetFontSize(textProperty.Font.Size);

            // BOLD_ITALIC turns on both switches. For example, ITALIC gives bold false and italic
            // true, while BOLD_ITALIC gives true for both.
            bool textBoldEnable = textProperty.Font.Style == CustomFontStyle.BOLD || textProperty.Font.Style == CustomFontStyle.BOLD_ITALIC;
            SetFontBold(textBoldEnable);
            bool textItalicEnable = textProperty.Font.Style == CustomFontStyle.ITALIC || textProperty.Font.Style == CustomFontStyle.BOLD_ITALIC;
            SetFontItalic(textItalicEnable);

            SetFontUnderline(textProperty.Font.IsUnderline);

            // Only the first family name is sent. An empty list leaves the native widget with the
            // family it already has.
            if (textProperty.Font.Family.Count > 0)
            {
                SetFontFamily(textProperty.Font.Family[0]);
            }
        }

        /// <summary>
        /// 设置滚动属性
        /// </summary>
        /// <param name="scrollAttributes"></param>
        public void SetScrollProprity(ScrollAttributes scrollAttributes)
        {
            // The scroll type mirrors the pixel-speed flag: 1 when the flag is true, 0 otherwise.
            int scrollType = scrollAttributes.Effect.SpeedByPixelEnable == true ? 1 : 0;
            SetScrollType(scrollType);

            SetScrollSpeed(scrollAttributes.Effect.SpeedByPixelEnable, scrollAttributes.Effect.Speed);
            SetScrollHeadTail(scrollAttributes.Effect.IsHeadTail);
            SetScrollDirection((int)scrollAttributes.Effect.MoveType);
            // HeadTailSpacing is a string read with int.Parse. A null or non-numeric value throws
            // here, after the type, speed, head-tail and direction settings have already been
            // sent.
            SetScrollHeadTailSpacing(int.Parse(scrollAttributes.Effect.HeadTailSpacing));
        }

        /// <summary>
        /// 设置段落属性
        /// </summary>
        /// <param name="paragraphAttributes"></param>
        public void SetParagraphProprity(Paragraph paragraphAttributes)
        {
            // The (int) cast drops any fractional part of LineSpacing.
            SetLineSpacing((int)paragraphAttributes.LineSpacing);
            SetVerticalAlignment(paragraphAttributes.VerticalAlignment);
            SetHorizontalAlignment(paragraphAttributes.HorizontalAlignment);
        }


        /// <summary>
        /// Texture effects send only the texture path. Every other effect type sends its integer
        /// value plus one as the colorful type, followed by the comma-joined color list; for
        /// example, an effect whose enum value is 0 is sent as type 1.
        /// </summary>
        internal void SetEffectProprity(ColorfulTextEffectTypeInfo effectTypeInfo)
        {
            //设置颜色类型
            //设置颜色列表
            //ColorList:颜色列表
            int effectType = (int)effectTypeInfo.EffectType;
            if (effectType == (int)ColorfulTextEffectType.TEXTURE)
            {
                // If the temporary texture file is missing, SetTexturePath returns false and
                // nothing is sent.
                SetTexturePath(effectTypeInfo.TempTexturePath);
            }
            else
            {
                // The native type numbering runs one above the ColorfulTextEffectType values.
                SetColorfulType(effectType + 1);
                SetColors(string.Join(",", effectTypeInfo.ColorList));
            }
        }
    }
}
