/*
 * Builds a whole program from PlayListData, one JtPage per scene, and writes it as a sectioned
 * text document. The document has an [all] header with the page count, an [itemN] block for each
 * page that has output, and a final info line with the program width and height. Pages are
 * translated in scene order, and the first failure stops the build.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.Core.Program.JtProgram.MediaWidget;
using MediaInfo = Brireria.Core.Program.Model.Data.MediaInfo;

namespace Brireria.Core.Program.JtProgram
{
    public class JtProgram : IJtTranslator
    {
        public JtProgram(int w, int h)
        {
            W = w;
            H = h;
            Pages = new List<JtPage>();
        }

        public int W { get; set; }
        public int H { get; set; }

        public List<JtPage> Pages { get; set; }

        public string ToTrafficProtocol()
        {
            // The items value counts every page, including those whose output is empty and so get
            // no block below.
            StringBuilder stringBuilder = new StringBuilder($"[all]\r\nitems={Pages.Count}\r\n");
            int count = 0;

            foreach (JtPage page in Pages.ToList())
            {
                // The count rises before the emptiness check, so item numbers follow page
                // positions; with three pages where the second is empty, the output has [item1]
                // and [item3] under items=3.
                count++;
                string pageProtocol = page.ToTrafficProtocol();
                if (!string.IsNullOrWhiteSpace(pageProtocol))
                {
                    stringBuilder.Append($"[item{count}]\r\nparam={page.Duration},1,1,1,0,5,1\r\n");
                    stringBuilder.Append(pageProtocol);
                }
            }

            // The info line comes last and has no trailing line break.
            stringBuilder.Append($"info={W},{H}");
            return stringBuilder.ToString();
        }


        public JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is not PlayListData playListData)
            {
                NLogHelper.LogInfo("JtProgram.ToTrafficModel<PlayListData> is not");
                return JtTranslatorCode.IsNotPlayListData;
            }

            foreach (var sceneData in playListData.SceneItems.ToList())
            {
                // Scene durations are divided by 100 with integer division: 1500 becomes 15, 150
                // becomes 1, and a missing duration becomes 0.
                var jtPage = new JtPage(sceneData.Duration.GetValueOrDefault() / 100);
                var jtTranslatorCode = jtPage.ToTrafficModel(sceneData.Page);
                if (jtTranslatorCode == JtTranslatorCode.Success)
                {
                    Pages.Add(jtPage);
                }
                else
                {
                    // Pages translated before the failing scene stay in Pages; the failing one is
                    // not added.
                    return jtTranslatorCode;
                }
            }

            return JtTranslatorCode.Success;
        }
    }
}
