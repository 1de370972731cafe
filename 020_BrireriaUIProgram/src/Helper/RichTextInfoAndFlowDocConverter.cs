#pragma warning disable CA1416

using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Practices.Composite;
using NPOI.Util;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.UI.Program.Helper
{
    /// <summary>
    /// Has no fields, so each call works only on the arguments it is given.
    /// </summary>
    public class RichTextInfoAndFlowDocConverter
    {
        public FlowDocument ConvertToFlowDocument(RichTextInfo richTextInfo, FlowDocument? defFlowDocument = null)
        {
            try
            {
                // A passed-in document is cleared and filled in place, and that same instance is
                // returned; otherwise a new one is built.
                var rightFlowDocument = defFlowDocument ?? new FlowDocument();
                rightFlowDocument.Blocks.Clear();

                foreach (var paragraph in richTextInfo.Content.Paragraphs)
                {
                    // The document-wide alignment is set once per model paragraph, so after the
                    // loop it holds the last paragraph's value. A null or unknown value falls back
                    // to Left.
                    switch (paragraph.HorizontalAlignment)
                    {
                        case "LEFT":
                            rightFlowDocument.TextAlignment = TextAlignment.Left;
                            break;

                        case "CENTER":
                            rightFlowDocument.TextAlignment = TextAlignment.Center;
                            break;

                        case "RIGHT":
                            rightFlowDocument.TextAlignment = TextAlignment.Right;
                            break;

                        default:
                            rightFlowDocument.TextAlignment = TextAlignment.Left;
                            break;
                    }

                    // This writes back into the model, and with several paragraphs the last one
                    // wins. ConvertToRichTextInfo later stamps this value onto every paragraph it
                    // rebuilds.
                    richTextInfo.VerTextAlignment = paragraph.VerticalAlignment;

                    foreach (var lineitem in paragraph.Lines)
                    {
                        // Each model line becomes its own WPF Paragraph, so a model paragraph with
                        // three lines yields three blocks.
                        var p = new System.Windows.Documents.Paragraph();

                        // Starts at Left and is replaced only on an exact uppercase match, so
                        // "center" or "JUSTIFY" stays Left.
                        p.TextAlignment = TextAlignment.Left;
                        if ("LEFT" == paragraph.HorizontalAlignment)
                        {
                            p.TextAlignment = TextAlignment.Left;
                        }
                        if ("CENTER" == paragraph.HorizontalAlignment)
                        {
                            p.TextAlignment = TextAlignment.Center;
                        }
                        if ("RIGHT" == paragraph.HorizontalAlignment)
                        {
                            p.TextAlignment = TextAlignment.Right;
                        }

                        foreach (var sitem in lineitem.Segs)
                        {
                            var r = new System.Windows.Documents.Run();
                            r.Text = sitem.Content;

                            // If no attribute has the segment's key, the run keeps the document's
                            // default formatting.
                            var att = richTextInfo.Content.TextAttributes.FirstOrDefault(x => x.Key == sitem.AttributeKey);
                            if (att != null)
                            {
                                TextAttrToDocRun(att, ref r);
                            }

                            p.Inlines.Add(r);
                        }

                        rightFlowDocument.Blocks.Add(p);
                    }
                }

                return rightFlowDocument;
            }
            catch (Exception)
            {
                // Any exception, such as an unparsable color string, yields null. A document
                // passed in may already be cleared and partly filled by then.
                return null;
            }
        }

        /// <summary>
        /// Applies one attribute to a run. Colors are strings parsed by WPF's ColorConverter, for
        /// example "#FF00FF00"; a string it cannot read throws, and ConvertToFlowDocument catches
        /// that.
        /// </summary>
        private void TextAttrToDocRun(TextAttribute taxtInfo, ref Run run)
        {
            if (taxtInfo.TextInfo.BackgroundColor != null)
            {
                run.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(taxtInfo.TextInfo.BackgroundColor));
            }

            if (taxtInfo.TextInfo.TextColor != null)
            {
                run.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(taxtInfo.TextInfo.TextColor));
            }
            else
            {
                // A missing text color draws the run in red.
                run.Foreground = new SolidColorBrush(Colors.Red);
            }
            var fontPath = CustomFontManager.Instance.GetFontPathV2(taxtInfo.TextInfo.Font.Family[0]);
            run.FontFamily = fontPath != null
                ? new FontFamily(new Uri(fontPath), "./#" + taxtInfo.TextInfo.Font.Family[0])
                : new FontFamily(taxtInfo.TextInfo.Font.Family[0]);
            run.FontSize = taxtInfo.TextInfo.Font.Size;

            if (taxtInfo.TextInfo.Font.IsUnderline)
            {
                run.TextDecorations.Add(new TextDecoration { Location = TextDecorationLocation.Underline });
            }

            // NORMAL leaves the inherited weight and style, and BOLD_ITALIC sets both.
            switch (taxtInfo.TextInfo.Font.Style)
            {
                case Core.Program.Models.Enums.CustomFontStyle.NORMAL:
                    break;

                case Core.Program.Models.Enums.CustomFontStyle.BOLD:
                    run.FontWeight = FontWeights.Bold;
                    break;

                case Core.Program.Models.Enums.CustomFontStyle.ITALIC:
                    run.FontStyle = FontStyles.Italic;
                    break;

                case Core.Program.Models.Enums.CustomFontStyle.BOLD_ITALIC:
                    run.FontWeight = FontWeights.Bold;//加粗
                    run.FontStyle = FontStyles.Italic;//斜体
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the model's paragraphs and attributes from FlowDocument XAML. Nothing changes
        /// if the model has no RichText or the text is blank. A parse error is logged, and the
        /// previous paragraphs and attributes are put back.
        /// </summary>
        public void ConvertToRichTextInfo(string flowDocumentText, RichTextInfo richTextInfo, bool isSingleLine = false)
        {
            if (richTextInfo.RichText != null && !string.IsNullOrWhiteSpace(flowDocumentText))
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(flowDocumentText)))
                {
                    // The snapshots are taken before anything is cleared so that the catch block
                    // can restore them. Each is null if Content or the list is null.
                    var oldParagraphs = richTextInfo.Content?.Paragraphs?.ToList();
                    var oldAttributes = richTextInfo.Content?.TextAttributes?.ToList();
                    try
                    {
                        //WPF XAML 加载
                        var document = (FlowDocument)XamlReader.Load(stream);

                        // Clearing the attributes restarts keys at 0, because
                        // ConvertParagraphToLine keys each new attribute by the current count.
                        richTextInfo.Content.Paragraphs.Clear();
                        richTextInfo.Content.TextAttributes.Clear();

                        // Only List and Paragraph blocks are converted; other block types are
                        // skipped.
                        foreach (var item in document.Blocks)
                        {
                            var flowList = item as System.Windows.Documents.List;
                            if (flowList != null)
                            {
                                // A whole WPF list becomes one model paragraph, with one line per
                                // paragraph inside its items. The background is the document
                                // background's string form, or transparent "#00000000" when there
                                // is none.
                                var p = new Core.Program.Models.JsonModel.RichText.Paragraph
                                {
                                    BackgroundColor = document.Background?.ToString() ?? "#00000000",
                                    VerticalAlignment = richTextInfo.VerTextAlignment
                                };
                                foreach (System.Windows.Documents.ListItem listItem in flowList.ListItems)
                                {
                                    foreach (var bitem in listItem.Blocks)
                                    {
                                        var flowParagraph = bitem as System.Windows.Documents.Paragraph;
                                        if (flowParagraph != null)
                                        {
                                            // This is overwritten for each item paragraph, so the
                                            // last one decides. For example Center becomes
                                            // "CENTER", and Justify becomes "JUSTIFY", which
                                            // ConvertToFlowDocument renders as Left.
                                            p.HorizontalAlignment = bitem.TextAlignment.ToString().ToUpper();

                                            var line = ConvertParagraphToLine(flowParagraph, ref richTextInfo);
                                            p.Lines.Add(line);
                                        }
                                    }
                                }
                                richTextInfo.Content.Paragraphs.Add(p);
                            }
                            else
                            {
                                var flowParagraph = item as System.Windows.Documents.Paragraph;
                                if (flowParagraph != null)
                                {
                                    var line = ConvertParagraphToLine(flowParagraph, ref richTextInfo);

                                    // A line with segments goes to ConvertLineBreaks, which can
                                    // add several paragraphs, one per '\n'-separated row.
                                    if (line.Segs.Count > 0)
                                    {
                                        //处理换行符，按\n分割Seg对象
                                        ConvertLineBreaks(document, line, richTextInfo, item);
                                    }
                                    else
                                    {
                                        var p = new Core.Program.Models.JsonModel.RichText.Paragraph
                                        {
                                            BackgroundColor = document.Background?.ToString() ?? "#00000000",
                                            VerticalAlignment = richTextInfo.VerTextAlignment,
                                            HorizontalAlignment = item.TextAlignment.ToString().ToUpper()
                                        };
                                        p.Lines.Clear();
                                        p.Lines.Add(line);
                                        richTextInfo.Content.Paragraphs.Add(p);
                                    }
                                }
                            }
                        }
                        // 新增校验
                        if (isSingleLine && richTextInfo.Content.Paragraphs.Count > 1)
                        {
                            for (int i = 1; i < richTextInfo.Content.Paragraphs.Count; i++)
                            {
                                richTextInfo.Content.Paragraphs[0].Lines[0].Segs.AddRange(richTextInfo.Content.Paragraphs[i].Lines[0].Segs);
                            }
                            // Removal runs from the end so that the indexes still to be removed
                            // stay valid.
                            for (int i = richTextInfo.Content.Paragraphs.Count - 1; i >= 1; i--)
                            {
                                richTextInfo.Content.Paragraphs.RemoveAt(i);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError("ConvertToRichTextInfo error ", ex);
                        if (oldParagraphs != null)
                        {
                            // The snapshots are added back into the same collection objects rather
                            // than replacing them.
                            richTextInfo.Content.Paragraphs.Clear();
                            foreach (var op in oldParagraphs)
                            {
                                richTextInfo.Content.Paragraphs.Add(op);
                            }
                        }
                        if (oldAttributes != null)
                        {
                            richTextInfo.Content.TextAttributes.Clear();
                            foreach (var oa in oldAttributes)
                            {
                                richTextInfo.Content.TextAttributes.Add(oa);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a line on '\n' into one paragraph per text row. Each segment is copied once per
        /// piece, so its attribute key is kept, and a segment starts on the row where the one
        /// before it ended. Example: segments "ab\ncd" and "e" give row 0 = ["ab"] and row 1 =
        /// ["cd", "e"].
        /// </summary>
        private static void ConvertLineBreaks(FlowDocument doc, Core.Program.Models.JsonModel.RichText.Line line, RichTextInfo richTextInfo, Block pitem)
        {
            // The key is a row index counted from this line's first row.
            var lineSegsSplitArray = new Dictionary<int, List<Seg>>();//0:存放第1行的Seg对象，1存放第2行的Seg对象
            var row = 0;
            foreach (var seg in line.Segs)
            {
                // A segment with n '\n' characters splits into n+1 pieces, and piece i goes to row
                // + i.
                var contentArray = seg.Content.Split('\n');
                for (int i = 0; i < contentArray.Length; i++)
                {
                    if (!lineSegsSplitArray.TryGetValue(row + i, out var newLineSeg))
                    {
                        newLineSeg = new List<Seg>();
                        lineSegsSplitArray[row + i] = newLineSeg;
                    }

                    var copySeg = seg.Copy();
                    // The trim stops "\r\n" endings from leaving a stray '\r' at the end of a row.
                    copySeg.Content = contentArray[i].TrimEnd('\r');
                    newLineSeg.Add(copySeg);
                }
                // Advancing by the number of breaks makes the next segment continue on the row
                // where this one ended.
                row += contentArray.Length - 1;
            }

            // Sorting by key adds the rows in text order. Each row gets the source block's
            // background, its horizontal alignment and the model's vertical alignment.
            foreach (var item in lineSegsSplitArray.OrderBy(x => x.Key))
            {
                var p = new Core.Program.Models.JsonModel.RichText.Paragraph
                {
                    BackgroundColor = doc.Background?.ToString() ?? "#00000000",
                    VerticalAlignment = richTextInfo.VerTextAlignment,
                    HorizontalAlignment = pitem.TextAlignment.ToString().ToUpper()
                };
                var lt = new Core.Program.Models.JsonModel.RichText.Line();
                foreach (var sitem in item.Value)
                {
                    lt.Segs.Add(sitem);
                }
                p.Lines.Clear();
                p.Lines.Add(lt);
                richTextInfo.Content.Paragraphs.Add(p);
            }
        }

        /// <summary>
        /// Turns each inline into one segment. It always appends a fresh TextAttribute keyed by the
        /// current count, so keys match list positions 0, 1, 2 and so on.
        /// </summary>
        private Core.Program.Models.JsonModel.RichText.Line ConvertParagraphToLine(System.Windows.Documents.Paragraph pitem, ref RichTextInfo rti)
        {
            var line = new Core.Program.Models.JsonModel.RichText.Line();
            foreach (var inlineItem in pitem.Inlines)  //<Run> //<Span>
            {
                //段落中有多个字体属性 //Model.TextInfo中写成List　
                var taxtInfo = new TextAttribute();
                taxtInfo.Key = rti.Content.TextAttributes.Count;
                rti.Content.TextAttributes.Add(taxtInfo);

                var sg = new Seg();

                // For a Span, each nested Run writes into the same segment and attribute, so the
                // last Run's text and style are what remain.
                if (inlineItem as System.Windows.Documents.Run != null)
                {
                    sg.Content = (inlineItem as System.Windows.Documents.Run).Text;
                    TodoInline((System.Windows.Documents.Run)inlineItem, ref taxtInfo);
                }
                else if (inlineItem as System.Windows.Documents.Span != null)
                {
                    foreach (var spanInline in ((System.Windows.Documents.Span)inlineItem).Inlines)
                    {
                        if (spanInline as System.Windows.Documents.Run != null)
                        {
                            sg.Content = (spanInline as System.Windows.Documents.Run).Text;
                            TodoInline((System.Windows.Documents.Run)spanInline, ref taxtInfo);
                        }
                    }
                }

                // An inline with no brushes of its own and a font matching attribute 0 reuses key
                // 0. Its new attribute stays in the list either way.
                if (inlineItem.Background == null && inlineItem.Foreground == null && taxtInfo.TextInfo.Font.Family == rti.Content.TextAttributes[0].TextInfo.Font.Family
                    && taxtInfo.TextInfo.Font.Size == rti.Content.TextAttributes[0].TextInfo.Font.Size
                    && taxtInfo.TextInfo.Font.Style == rti.Content.TextAttributes[0].TextInfo.Font.Style
                    && taxtInfo.TextInfo.Font.IsUnderline == rti.Content.TextAttributes[0].TextInfo.Font.IsUnderline)
                {
                    sg.AttributeKey = rti.Content.TextAttributes[0].Key;
                    line.Segs.Add(sg);
                }
                else
                {
                    sg.AttributeKey = taxtInfo.Key;
                    line.Segs.Add(sg);
                }
            }

            // A paragraph with no inlines still yields one empty segment, so a blank row survives
            // the round trip.
            if (line.Segs.Count == 0)
            {
                line.Segs.Add(new Seg { Content = "" });
            }

            return line;
        }

        /// <summary>
        /// Copies a run's brushes, underline and font into the attribute. Brushes are cast to
        /// SolidColorBrush, and Color.ToString gives the "#AARRGGBB" form that ColorConverter
        /// parses back.
        /// </summary>
        private void TodoInline(Run item, ref TextAttribute taxtInfo)
        {
            if (item.Background != null)
            {
                // The shadow color always follows the background color.
                taxtInfo.TextInfo.BackgroundColor = ((SolidColorBrush)item.Background).Color.ToString();
                taxtInfo.TextInfo.ShadowColor = taxtInfo.TextInfo.BackgroundColor;
            }
            else
            {
                // With no background of its own the run is stored as fully transparent.
                taxtInfo.TextInfo.BackgroundColor = "#00000000";
            }

            // With no foreground of its own, TextColor keeps the value the attribute already had.
            if (item.Foreground != null)
            {
                taxtInfo.TextInfo.TextColor = ((SolidColorBrush)item.Foreground).Color.ToString();
            }

            taxtInfo.TextInfo.ShadowEnable = false;//阴影
            taxtInfo.TextInfo.ShadowRadius = 10; // 阴影发散范围
            taxtInfo.TextInfo.ShadowDx = 2;      // 阴影 X 轴上的偏移
            taxtInfo.TextInfo.ShadowDy = 2;      // 阴影 Y 轴上的偏移

            var isUnderLine = false;
            // The font counts as underlined if any of the run's decorations sits at the underline
            // location.
            if (item.TextDecorations != null)
            {
                foreach (var t in item.TextDecorations)
                {
                    if (t.Location == TextDecorationLocation.Underline)
                    {
                        isUnderLine = true;
                    }
                }
            }

            // Removes the "./#" prefix that TextAttrToDocRun adds for fonts loaded from a file.
            var fontFamilyName = item.FontFamily.ToString().Replace("./#", "");
            // Convert.ToInt32 rounds half to even, so a size of 12.5 is stored as 12. The style
            // comes from the uppercased WPF name, so "Italic" parses to ITALIC.
            taxtInfo.TextInfo.Font = new CustomFont
            {
                Family = new() { fontFamilyName },
                Size = Convert.ToInt32(item.FontSize),
                Style = (Core.Program.Models.Enums.CustomFontStyle)Enum.Parse(typeof(Core.Program.Models.Enums.CustomFontStyle), item.FontStyle.ToString().ToUpper()),
                IsUnderline = isUnderLine
            };
            // Weight is folded into the style: Normal with Bold becomes BOLD, and Italic with Bold
            // becomes BOLD_ITALIC. Weights such as SemiBold do not match "Bold" and are ignored.
            if (item.FontWeight.ToString() == "Bold" && taxtInfo.TextInfo.Font.Style == Core.Program.Models.Enums.CustomFontStyle.NORMAL)
            {
                taxtInfo.TextInfo.Font.Style = Core.Program.Models.Enums.CustomFontStyle.BOLD;
            }
            if (item.FontWeight.ToString() == "Bold" && taxtInfo.TextInfo.Font.Style == Core.Program.Models.Enums.CustomFontStyle.ITALIC)
            {
                taxtInfo.TextInfo.Font.Style = Core.Program.Models.Enums.CustomFontStyle.BOLD_ITALIC;
            }
        }

        #region MyRegion

        /// <summary>
        /// Removes "px" and converts the rest to an integer, so "24px" gives 24. "1.5px" fails to
        /// convert, so the error is logged and 0 is returned.
        /// </summary>
        private static float GetLineSpacing(string lineHeight)
        {
            if (string.IsNullOrWhiteSpace(lineHeight))
            {
                return 0;
            }
            try
            {
                return Convert.ToInt32(lineHeight.Replace("px", string.Empty));
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("GetLineSpacing parse error", ex);
                return 0;
            }
        }

        /// <summary>
        /// Lowercases the text first, so "2PX" also gives 2.
        /// </summary>
        private static int GetLetterSpacing(string letterSpacing)
        {
            if (string.IsNullOrWhiteSpace(letterSpacing))
            {
                return 0;
            }
            try
            {
                return Convert.ToInt32(letterSpacing.ToLower().Replace("px", string.Empty));
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("GetLetterSpacing parse error", ex);
                return 0;
            }
        }

        /// <summary>
        /// 从字符串中提取 LineHeight
        /// </summary>
        private string ExtractAttr(string richText, string attrName = "LineHeight")
        {
            // The attribute name goes into the regex unescaped, and only the first attrName="..."
            // match is read. A missing or empty value gives "0px", and a value containing "px" is
            // returned as it is. A bare number is suffixed: "24" becomes "24px", while "0.5" or
            // "Auto" (read as 0) becomes "0px".
            string pattern = $@"{attrName}=""([^""]*)""";

            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(richText, pattern);
            if (match.Success)
            {
                string lineHeight = match.Groups[1].Value;
                if (string.IsNullOrEmpty(lineHeight))
                {
                    return "0px";
                }

                if (lineHeight.Trim().Contains("px"))
                {
                    return lineHeight;
                }
                else
                {
                    if (StringPxToDouble(lineHeight) < 1)
                    {
                        return "0px";
                    }
                    else
                    {
                        return lineHeight + "px";
                    }
                }
            }
            else
            {
                return "0px";
            }
        }

        private float StringPxToDouble(string pxStr)
        {
            if (string.IsNullOrWhiteSpace(pxStr))
            {
                return 0;
            }
            try
            {
                // A failed TryParse leaves the result at 0, so "abc" returns 0; "12px" returns 12.
                float.TryParse(pxStr.Replace("px", string.Empty).Trim(), out var result);
                return result;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private string UpdateLineHeight(string richText, string newLineHeight)
        {
            if (string.IsNullOrWhiteSpace(newLineHeight))
            {
                return richText;
            }

            // Digits-only values gain "px", and any other value without "px" leaves the text
            // unchanged; "1.5" contains a dot, so it is rejected.
            if (!newLineHeight.EndsWith("px") && isNumberic(newLineHeight))
            {
                newLineHeight = newLineHeight + "px";
            }
            else if (!newLineHeight.EndsWith("px"))
            {
                return richText;
            }

            string pattern = $@"LineHeight=""([^""]*)""";

            // A zero height is written as "0.1" without a unit. For example, "0" becomes "0px"
            // above, then "0.1" here.
            if (newLineHeight == "0" || newLineHeight == "0px")
            {
                newLineHeight = "0.1";
            }

            // Every LineHeight attribute in the text is replaced, not just the first.
            return System.Text.RegularExpressions.Regex.Replace(richText, pattern, $"LineHeight=\"{newLineHeight}\"");
        }

        /// <summary>
        /// Accepts only Char.IsDigit characters, so "-5", "1.5" and an empty string all return
        /// false.
        /// </summary>
        private static bool isNumberic(string _string)
        {
            if (string.IsNullOrEmpty(_string))
            {
                return false;
            }
            foreach (var item in _string)
            {
                if (!Char.IsDigit(item))
                    return false;
            }
            return true;
        }

        #endregion
    }
}
