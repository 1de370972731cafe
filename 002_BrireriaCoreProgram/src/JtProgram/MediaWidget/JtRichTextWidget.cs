using System.Linq;
using System.Text;
using Brireria.Base.Log;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    /// <summary>
    /// 富文本小组件（包含文字语音）
    /// </summary>
    public class JtRichTextWidget : JtWidgetContainer
    {
        /// <summary>
        /// 字体名称
        /// </summary>
        public string? FontName { get; set; }

        /// <summary>
        /// 字号
        /// </summary>
        public int? FontSize { get; set; }

        /// <summary>
        /// 字体样式：0-常规, 1-一级标题(粗体),2-二级标题(粗斜体),3-粗斜体，4-下划线
        /// </summary>
        public int? FontStyle { get; set; }

        /// <summary>
        /// 水平对齐方式：0-居左，1-居右，2-居中
        /// </summary>
        public int? HorizontalAlignment { get; set; }

        /// <summary>
        /// 垂直对齐方式：0-居上，1-居下，2-居中
        /// </summary>
        public int? VerticalAlignment { get; set; }

        /// <summary>
        /// 行间距
        /// </summary>
        public int? LineSpacing { get; set; }

        /// <summary>
        /// 间距值
        /// </summary>
        public int? LetterSpacing { get; set; }

        /// <summary>
        /// 字体颜色(color的 RGB 值, 格式同第4节中图片参数说明)
        /// </summary>
        public string? FontColor { get; set; }

        /// <summary>
        /// 背景颜色(color的 RGB 值, 格式同第4节中图片参数说明)
        /// </summary>
        public string? BackgroundColor { get; set; }

        /// <summary>
        /// 文字内容
        /// </summary>
        public string? TextContent { get; set; }

        /// <summary>
        /// 动画类型码,只介绍直接类型
        /// <para>
        /// 动画类型	          代码
        /// -不执行动画	       0
        /// -显出上至下	       2
        /// -显出下至上	       3
        /// -显出右至左	       4
        /// -显出左至右	       5
        /// -从下往上移入       6
        /// -从上往下移入       7
        /// -从右往左移入       8
        /// -从左往右移入       9
        /// -淡入淡出	       10
        /// -随机动画	       255
        /// </para>
        /// </summary>
        public int? AnimationTypeValue { get; set; }

        /// <summary>
        /// 动画速度：0-4，数值越大越快
        /// </summary>
        public int? AnimationSpeed { get; set; }

        /// <summary>
        /// 是否包含语音： 0-不包含  1-包含
        /// </summary>
        public int? HasAudioAttribute { get; set; }

        /// <summary>
        /// 播报次数
        /// </summary>
        public int? PlayCount { get; set; }

        /// <summary>
        /// 是否文字转语音：0-否，1-是
        /// </summary>
        public int? IsTextSync { get; set; }

        /// <summary>
        /// 发音人：取值范围：0-10，0代表女声，1代表男声，2代表男声，3代表女声
        /// </summary>
        public int? Speaker { get; set; }

        /// <summary>
        /// 音量：取值范围：0-100
        /// </summary>
        public int? Volume { get; set; }

        /// <summary>
        /// 语速：取值范围：0-15
        /// </summary>
        public int? Speed { get; set; }

        /// <summary>
        /// 语调：取值范围：0-15
        /// </summary>
        public int? Intonation { get; set; }

        /// <summary>
        /// 转换成交通部协议数据模型
        /// </summary>
        /// <typeparam name="T">需要转换的数据类型</typeparam>
        /// <param name="translateData">需要转换的数据</param>
        /// <returns>转换结果</returns>
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            // The guard rejects WidgetData without Metadata; the log text names the environment
            // widget even though this is the rich text widget.
            if (translateData is not WidgetData widgetData || widgetData.Metadata == null)
            {
                NLogHelper.LogInfo("JtEnvironmentWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }
            
            RichTextInfo? richTextInfo = widgetData.Metadata as RichTextInfo ?? widgetData.GetMetadata<RichTextInfo>();
            if (richTextInfo == null)
            {
                NLogHelper.LogInfo("JtRichTextWidget is not JtRichTextWidget");
                return JtTranslatorCode.IsNotWidgetData;
            }

            // With no text attributes there is no font to read, so this is reported as an empty
            // data source.
            if (richTextInfo.Content.TextAttributes.Count == 0)
            {
                return JtTranslatorCode.DataSourceIsNull;
            }
            
            // Font and color for the whole widget come from the first attribute only, and
            // alignment from the first paragraph; per-segment styling is dropped.
            TextProperty textProperty = richTextInfo.Content.TextAttributes[0].TextInfo;
            //Record the font name information for the rich text
            FontName = textProperty.Font.Family[0]; 
            //Record the font size information for the rich text
            FontSize = textProperty.Font.Size;  
            //Record the font style information for the rich text
            FontStyle = (int)textProperty.Font.Style;  
            // Underline adds 4 to the style value, so italic (2) with underline gives 6.
            if (textProperty.Font.IsUnderline) FontStyle += 4;
            var paragraph = richTextInfo.Content.Paragraphs[0];
            //horizontal alignment
            HorizontalAlignment = paragraph.HorizontalAlignment switch
            {
                "LEFT" => 0,  // 左对齐
                "RIGHT" => 1, // 右对齐
                "CENTER" => 2, // 居中
                _ => 0
            };
            //By default, it will be aligned to the top
            VerticalAlignment = paragraph.VerticalAlignment switch
            {
                "TOP" => 0,  // 顶部
                "BOTTOM" => 1, // 底部
                "CENTER" => 2, // 中部
                _ => 0
            };
            //LineSpacing Record rich text LineSpacing information
            LineSpacing = (int)paragraph.LineSpacing; 
            //LetterSpacing 
            LetterSpacing = paragraph.LetterSpacing; 
            //Record the text color information of rich text
            FontColor = textProperty.TextColor.Replace("#", "");
            //Record the background color information of the rich text
            BackgroundColor = widgetData.BackgroundColor.Replace("#", "");    
           
            //Determine the switching mode
            var displayStyle = richTextInfo.Content.DisplayStyle;
            _ = displayStyle.Type; // Symbolizes the display style of text
            // A display type not listed here leaves both animation fields null, and they print as
            // empty fields.
            switch (displayStyle.Type)
            {
                case SwitchingType.PAGE_SWITCH:
                    //The switching effect of text, value
                    var (animationType, animationSpeed) = GetPageAnimationParameters(displayStyle);
                    AnimationTypeValue = animationType;
                    AnimationSpeed = animationSpeed;
                    break;
                case SwitchingType.SCROLL:
                    //The switching effect of text
                    var (animationTypeV, animationSpeedV) =  GetScrollAnimationParameters(displayStyle.ScrollAttributes.Effect);
                    AnimationTypeValue = animationTypeV;
                    AnimationSpeed = animationSpeedV;
                    break;
                case SwitchingType.STATIC:
                    // Use static type
                    AnimationTypeValue = 0;
                    AnimationSpeed = 0;
                    break;
            }
         
            // Without an audio attribute all speech fields stay null and print as empty values.
            if (richTextInfo.Content.AudioAttribute != null)
            {
                HasAudioAttribute = richTextInfo.Content.AudioAttribute.Enable ? 1 : 0;
                PlayCount = richTextInfo.Content.AudioAttribute.PlayCount;
                IsTextSync = richTextInfo.Content.AudioAttribute.IsTextSync ? 1 : 0;
                Speaker = richTextInfo.Content.AudioAttribute.Speaker;
                Volume =richTextInfo.Content.AudioAttribute.Volume;
                Speed =richTextInfo.Content.AudioAttribute.Speed;
                Intonation = richTextInfo.Content.AudioAttribute.Intonation;
            }
            
            // Text combination
            foreach (var para in richTextInfo.Content.Paragraphs)
            {
                // Segments are concatenated without separators, and each paragraph ends with the
                // two characters backslash and n instead of a real newline.
                foreach (var line in para.Lines)
                {
                    foreach (var seg in line.Segs)
                    {
                        //Process special characters
                        TextContent += EscapeSpecialCharacters(seg.Content);
                    }
                }
                TextContent += "\\n";
            }

            //After combining the text, remove the last "\n"
            TextContent ??= string.Empty;
            // 去除末尾多余的"\n"
            if (TextContent.EndsWith("\\n"))
            {
                // Removes the two-character separator that the last paragraph appended.
                TextContent = TextContent.Substring(0, TextContent.Length - 2);
            }

            return JtTranslatorCode.Success;
        }
        
        /// <summary>
        /// 转换成交通部协议数据
        /// </summary>
        /// <returns>转换结果</returns>
        public override string ToTrafficProtocol()
        {
            // TextContent sits in the middle of the comma list, which is why commas, equals signs
            // and backslashes in it must be escaped.
            return
                $"txtext{Z}={X},{Y},{W},{H},{FontName},{FontSize},{FontStyle},{HorizontalAlignment},{VerticalAlignment},{LineSpacing},{LetterSpacing},{FontColor},{BackgroundColor},{AnimationTypeValue},{AnimationSpeed},{Duration},{PlayCount},{TextContent},{HasAudioAttribute},{IsTextSync},{Speaker},{Volume},{Speed},{Intonation}{"\r\n"}";
        }

        /// <summary>
        /// 处理特殊字符：在,、=和\前加上\
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <returns>处理后的字符串</returns>
        private static string EscapeSpecialCharacters(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                // Each ",", "=" or "\" gets a backslash in front, so "a,b" becomes "a\,b" and the
                // protocol parser does not split on it.
                if (c == ',' || c == '=' || c == '\\')
                {
                    sb.Append('\\');
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 分页切换的动画参数
        /// </summary>
        /// <param name="displayStyle"></param>
        /// <returns></returns>
        private static (int animationType, int animationSpeed) GetPageAnimationParameters(DisplayStyle displayStyle)
        {
            // Maps the entry animation to protocol codes 0 to 10 or 255; unknown types fall back
            // to 0, meaning no animation.
            var animationType = (AnimationType)displayStyle.PageSwitchAttributes.InAnimation.Type switch
            {
                AnimationType.NONE_RENDER => 0,
                AnimationType.REVEAL_RENDER_TO_UP => 2,
                AnimationType.REVEAL_RENDER_TO_BOTTOM => 3,
                AnimationType.REVEAL_RENDER_RIGHT_TO_LEFT => 4,
                AnimationType.REVEAL_RENDER_LEFT_TO_RIGHT => 5,
                AnimationType.BOTTOM_MOVING_IN => 6,
                AnimationType.TOP_MOVE_IN => 7,
                AnimationType.RIGHT_MOVE_IN => 8,
                AnimationType.LEFT_MOVE_IN => 9,
                AnimationType.FADE_IN => 10,
                AnimationType.RANDOM => 255,
                _ => 0,
            };
            var duration = displayStyle.PageSwitchAttributes.InAnimation.Duration;

            // A longer duration gives a lower speed: 1000 ms or more is 0, 500 ms is 3, and
            // anything under 400 ms is 4.
            var animationSpeed = duration switch
            {
                >= 1000 => 0,
                >= 800 => 1,
                >= 600 => 2,
                >= 400 => 3,
                >= 200 => 4,
                _ => 4
            };
            return (animationType, animationSpeed);
        }
        
        /// <summary>
        /// 左右滚动切换的动画参数
        /// </summary>
        /// <param name="effect"></param>
        /// <returns></returns>
        private static (int animationType, int animationSpeed) GetScrollAnimationParameters(ScrollEffect effect)
        {
            // Marquee effects use codes 12 to 15, which are not in the code table on
            // AnimationTypeValue; PAN_LEFT reuses 8, the right-to-left move-in code.
            var animationType = effect.MoveType switch
            {
                MoveType.NONE => 0,
                MoveType.MARQUEE_LEFT => 12,
                MoveType.MARQUEE_RIGHT => 13,
                MoveType.MARQUEE_UP => 14,
                MoveType.MARQUEE_DOWN => 15,
                MoveType.PAN_LEFT => 8,
                _ => 0,
            };
            // Editor speeds 1 and 2 both give 0, and values from 6 up, or 0 and below, give the
            // fastest speed, 4.
            var duration = effect.Speed switch
            {
                1 => 0,
                2 => 0,
                3 => 1,
                4 => 2,
                5 => 3,
                _ => 4,
            };
            return (animationType, duration);
        }
    }
}
