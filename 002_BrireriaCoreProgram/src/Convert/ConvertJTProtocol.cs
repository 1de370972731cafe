/*
 * Converts an edited playlist into the traffic protocol. It builds a JtProgram sized from the
 * playlist's width and height and fills it with ToTrafficModel. It then wraps the
 * ToTrafficProtocol text in a single DesUnit, which becomes the only entry in Planlist.Playlists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brireria.Base.Log;
using Brireria.Core.Program.JtProgram;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Publish;
using System.Collections.Generic;

namespace Brireria.Core.Program.Convert;


public class ConvertJTProtocol : BaseConvertProtocol
{
    public override Planlist ToJson(PlayListData PlayListModel, DeviceModel deviceModel, ref List<DesUnit> mediaList, InterruptData? insetData = null,
        List<brireria.Core.Device.Model.Publish.FileInfo>? pageThumbnailList = null, bool isExport = false, bool isLower = false, bool isUDiskPlay = false)
    {
        NLogHelper.LogInfo("Enter ConvertJTProtocol ToJson");

        Planlist res = new Planlist();
        
        // 转换PlayListData 为 JtProgram
        var program = new JtProgram.JtProgram((int)PlayListModel.Width, (int)PlayListModel.Height);
        // ToTrafficModel has to run before ToTrafficProtocol. Any code other than Success is
        // logged and ends the conversion.
        var result = program.ToTrafficModel(PlayListModel);
        if (result != JtTranslatorCode.Success)
        {
            NLogHelper.LogError(LogModuleType.Program, $"JtProgram.ToTrafficModel error:{result}");
            // When translation fails, callers get null instead of a Planlist.
            return null;
        }

        // 生成Json
        var playlists = new List<DesUnit>()
        {
            new DesUnit()
            {
                Protocol = program.ToTrafficProtocol()
            }
        };

        res.Playlists = playlists;

        return res;
    }

    /// <summary>
    /// Only logs entry; it parses nothing and builds no object.
    /// </summary>
    public override void ToObj(string Json)
    {
        NLogHelper.LogInfo("Enter ConvertJTProtocol ToObj");
    }
}
