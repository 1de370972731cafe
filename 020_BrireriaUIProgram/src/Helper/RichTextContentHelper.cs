/*
 * Applies a text edit to a rich text document made of paragraphs of lines of styled segments.
 * Edits are addressed by a global character offset: FindPosition walks the segments, counting one
 * extra character at the end of each line, and turns that offset into paragraph, line, segment and
 * local offset. Without a selection the text is inserted at the cursor. With a selection, the
 * selected range within one paragraph is replaced by a single new segment, and neighbouring
 * segments with equal style keys are merged afterwards.
 */
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.UI.Program.Helper
{
    public static class RichTextContentHelper
    {
        /// <summary>
        /// selectionStart defaults to -1, which FindPosition resolves to the first segment with
        /// local offset -1; the insert path treats that as appending when the style matches.
        /// </summary>
        public static void ProcessEdit(this RichTextContent doc, string newText, int currentStyleKey = 2,
         int selectionStart = -1, int selectionLength = 0)
        {
            // 情况1：存在选中文本
            if (selectionLength > 0)
            {
                HandleSelectedEdit(doc, newText, currentStyleKey, selectionStart, selectionLength);
            }
            // 情况2：普通插入
            else
            {
                HandleInsertEdit(doc, newText, selectionStart, currentStyleKey);
            }
        }

        // 插入文本处理
        private static void HandleInsertEdit(RichTextContent doc, string text, int cursorPosition, int styleKey)
        {
            // The insert path uses FindPosition's indices directly, so the cursor must fall inside
            // the document.
            var (pIndex, lIndex, sIndex, localPos) = FindPosition(doc, cursorPosition);
            var line = doc.Paragraphs[pIndex].Lines[lIndex];
            var seg = line.Segs[sIndex];

            // With the same style the text simply joins the existing segment, and no split or
            // merge is needed.
            if (seg.AttributeKey == styleKey)
            {
                // 在光标位置插入文本
                seg.Content = localPos < 0 ? seg.Content + text : seg.Content.Insert(localPos, text);
                return;
            }

            // Splits the segment at the cursor. Example: key 1 "hello", inserting "X" with key 2
            // at offset 2 gives [1:"he", 2:"X", 1:"llo"].
            string suffix = seg.Content.Substring(localPos);
            seg.Content = seg.Content.Substring(0, localPos);
            line.Segs.Insert(sIndex + 1, new Seg { AttributeKey = styleKey, Content = text });
            if (!string.IsNullOrEmpty(suffix))
            {
                line.Segs.Insert(sIndex + 2, new Seg { AttributeKey = seg.AttributeKey, Content = suffix });
            }
            // When the cursor was at offset 0 the prefix is empty, so the empty original segment
            // is removed.
            if (seg.Content.Length == 0)
            {
                line.Segs.RemoveAt(sIndex);
            }
            MergeAdjacentSegments(line, styleKey);
        }

        // 选中文本替换处理
        private static void HandleSelectedEdit(RichTextContent doc, string newText, int styleKey,
                                               int start, int length)
        {
            // Resolves both ends of the selection. A boundary that falls between segments resolves
            // to the end of the earlier one.
            var (startP, startL, startS, startPos) = FindPosition(doc, start);
            var (endP, endL, endS, endPos) = FindPosition(doc, start + length);

            // 跨段落处理需要特殊逻辑
            if (startP != endP)
            {
                // Selections that span paragraphs are handed to HandleMultiParagraphEdit, and
                // nothing else is done here.
                HandleMultiParagraphEdit(doc, newText, styleKey, (startP, startL, startS, startPos), (endP, endL, endS, endPos));
                return;
            }

            var line = doc.Paragraphs[startP].Lines[startL];
            var seg = line.Segs[startS];

            // 分割原始段落
            string prefix = seg.Content.Substring(0, startPos);
            // Suffix is taken from the segment where the selection ends.
            var lines = doc.Paragraphs[startP].Lines;
            var endSeg = lines[endL].Segs[endS];
            // Example: line [1:"abc", 2:"def"] with start 1 and length 3 resolves to (seg 0,
            // offset 1) and (seg 1, offset 1). That gives prefix "a", suffix "ef" and result
            // [1:"a", new, 2:"ef"].
            string suffix = endSeg.Content.Substring(endPos);

            // 创建新段落元素
            var newSeg = new Seg { AttributeKey = styleKey, Content = newText };

            // 重建段落结构
            if (endL == startL)
            {
                // Removes from the back so that earlier indices stay valid while deleting.
                for (int i = endS; i >= startS; i--)
                {
                    line.Segs.RemoveAt(i);
                }
            }
            else
            {
                var endLine = lines[endL];
                // Across lines, the start line is cut from startS onward and takes the end line's
                // segments after endS, and then the lines from startL+1 through endL are removed,
                // iterating downward.
                for (int i = line.Segs.Count - 1; i >= startS; i--)
                {
                    line.Segs.RemoveAt(i);
                }
                for (int i = endS + 1; i < endLine.Segs.Count; i++)
                {
                    line.Segs.Add(endLine.Segs[i]);
                }
                for (int l = endL; l > startL; l--)
                {
                    lines.RemoveAt(l);
                }
            }
            // 插入前缀（如果存在）
            if (!string.IsNullOrEmpty(prefix))
            {
                line.Segs.Insert(startS, new Seg
                {
                    AttributeKey = seg.AttributeKey,
                    Content = prefix
                });
            }

            // 插入新内容
            line.Segs.Insert(startS + (!string.IsNullOrEmpty(prefix) ? 1 : 0), newSeg);

            // 插入后缀（如果存在）
            if (!string.IsNullOrEmpty(suffix))
            {
                // The suffix goes after the new segment; its index depends on whether a prefix
                // segment was inserted before it.
                line.Segs.Insert(startS + (string.IsNullOrEmpty(prefix) ? 1 : 2), new Seg
                {
                    AttributeKey = endSeg.AttributeKey,
                    Content = suffix
                });
            }

            // 合并相邻段落
            MergeAdjacentSegments(line, seg.AttributeKey);
        }

        // 通过全局位置查找文档结构位置
        public static (int pIndex, int lIndex, int sIndex, int localPos) FindPosition(
                RichTextContent doc, int globalPosition)
        {
            // Tracks the global offset at the start of the current segment; each line end adds 1,
            // as if a line break were one character. Example: lines ["ab","cd"] and ["ef"]: offset
            // 3 gives (0,0,1,1), and offset 5 gives (0,1,0,0).
            int accumulated = 0;
            for (int p = 0; p < doc.Paragraphs.Count; p++)
            {
                var paragraph = doc.Paragraphs[p];
                for (int l = 0; l < paragraph.Lines.Count; l++)
                {
                    var line = paragraph.Lines[l];
                    for (int s = 0; s < line.Segs.Count; s++)
                    {
                        var seg = line.Segs[s];
                        // Uses <= so that an offset equal to a segment's end resolves to that
                        // segment rather than the next one.
                        if (globalPosition <= accumulated + seg.Content.Length)
                        {
                            return (p, l, s, globalPosition - accumulated);
                        }
                        accumulated += seg.Content.Length;
                    }

                    accumulated += 1;
                }
            }

            // An offset past the end of the document yields -1 for every field.
            return (-1, -1, -1, -1);
        }

        // 相邻段落合并（相同样式自动合并）
        private static void MergeAdjacentSegments(Line line, int originalKey)
        {
            // Walks from the end so that removals do not shift indices still to be visited.
            // Example: [A:"x", A:"y", B:"z"] becomes [A:"xy", B:"z"].
            for (int i = line.Segs.Count - 1; i > 0; i--)
            {
                if (line.Segs[i].AttributeKey == line.Segs[i - 1].AttributeKey)
                {
                    line.Segs[i - 1].Content += line.Segs[i].Content;
                    line.Segs.RemoveAt(i);
                }
            }
        }

        // 跨段落编辑处理
        private static void HandleMultiParagraphEdit(RichTextContent doc, string newText,int styleKey,
            (int pIndex, int lIndex, int sIndex, int localPos) startPos, (int pIndex, int lIndex, int sIndex, int localPos) endPos)
        {
        }
    }
}
