/*
 * Writes a Planlist to disk as one file per protocol unit plus a planlist.json index. Each method
 * walks the constraint, solution, relation, playlist and audio lists and writes every unit's
 * Protocol text under its FileName. It then serializes the whole Planlist, leaving out null values
 * and using PublishContractResolver, and returns the index path. Publishing builds a per-run
 * folder from Sn, the local time and a random number. Exporting writes straight into the folder
 * the caller supplies.
 */
using Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows;
using System.IO;

namespace Brireria.Core.Program.Convert;

/// <summary>
/// 节目协议转化为文件
/// </summary>
public class ConvertToJsonFile
{
    /// <summary>
    /// 设备sn
    /// </summary>
    public string Sn { get; set; }
    /// <summary>
    /// Fixed name of the index file, written after all unit files in both methods.
    /// </summary>
    const string PlanListFileName = "planlist.json";

    /// <summary>
    /// 构造
    /// </summary>
    public ConvertToJsonFile()
    {
    }

    /// <summary>
    /// 获取加密安全的随机数
    /// </summary>
    /// <param name="minValue">最小值（包含）</param>
    /// <param name="maxValue">最大值（不包含）</param>
    /// <returns>返回指定范围内的加密安全随机数</returns>
    private int GetCryptographicallySecureRandomInt(int minValue, int maxValue)
    {
        // Four random bytes from the system cryptographic generator are read as a signed 32-bit
        // integer.
        var randomBytes = new byte[4];
        RandomNumberGenerator.Fill(randomBytes); // 使用加密安全的随机数生成器填充字节数组
        // The remainder keeps the sign of the integer, so Math.Abs folds it into 0..span-1 before
        // minValue is added. For (1, 1000), an integer of -2005 gives remainder -7, then 7, then
        // 8, so results lie in 1..999. maxValue must exceed minValue, because equal bounds divide
        // by zero and throw.
        return Math.Abs(BitConverter.ToInt32(randomBytes, 0) % (maxValue - minValue)) + minValue; // 将字节数组转换为整数
    }

    /// <summary>
    /// 将协议写入到文件
    /// </summary>
    public string WriteConvertProtocolToFile(Planlist PlanlistData)
    {
        var number = GetCryptographicallySecureRandomInt(1, 1000);
        // A null Sn becomes an empty segment, and Path.Combine then returns the timestamp folder
        // alone.
        var sn = Sn ?? "";
        // The folder name joins year, month, day, hour, minute, second and the random number with
        // no separators or zero padding. DateTime.Now is read once per component.
        var path =
            Path.Combine(sn,
                $"{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}{number}");

        // Each of the five lists must be non-null, since foreach over null throws. An empty list
        // simply writes nothing.
        foreach (var data in PlanlistData.ScheduleConstraints)
        {
            FileManager.WriteToFile(CommonFolderHelper.GetPublishPath(data.FileName, path), data.Protocol);
        }

        foreach (var data in PlanlistData.PlaySolutions)
        {
            FileManager.WriteToFile(CommonFolderHelper.GetPublishPath(data.FileName, path), data.Protocol);
        }

        foreach (var data in PlanlistData.PlayRelations)
        {
            FileManager.WriteToFile(CommonFolderHelper.GetPublishPath(data.FileName, path), data.Protocol);
        }

        foreach (var data in PlanlistData.Playlists)
        {
            FileManager.WriteToFile(CommonFolderHelper.GetPublishPath(data.FileName, path), data.Protocol);
        }

        foreach (var data in PlanlistData.Audiolists)
        {
            FileManager.WriteToFile(CommonFolderHelper.GetPublishPath(data.FileName, path), data.Protocol);
        }

        var pathPublishJson = CommonFolderHelper.GetPublishPath(PlanListFileName, path);
        // Null properties are left out of the index, and PublishContractResolver decides which
        // members and names appear.
        var setting = new JsonSerializerSettings();
        setting.NullValueHandling = NullValueHandling.Ignore;
        setting.ContractResolver = new PublishContractResolver();
        var protocol = JsonConvert.SerializeObject(PlanlistData, Newtonsoft.Json.Formatting.Indented, setting);
        FileManager.WriteToFile(pathPublishJson, protocol);
        return pathPublishJson;
    }
    
    /// <summary>
    /// Mirrors WriteConvertProtocolToFile, but every file, including planlist.json, goes directly
    /// into exportPath. The same index path is returned.
    /// </summary>
    public string ExportConvertProtocolToFile(Planlist PlanlistData,string exportPath)
    {
        var number = GetCryptographicallySecureRandomInt(1, 1000);
        var sn = Sn ?? "";
        var path =
            Path.Combine(sn,
                $"{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}{number}");

        // 约束文件转 Json
        foreach (var data in PlanlistData.ScheduleConstraints)
        {
            FileManager.WriteToFile(Path.Combine(exportPath, data.FileName), data.Protocol);
        } 

        // 播放方案转 Json
        foreach (var data in PlanlistData.PlaySolutions)
        {
            FileManager.WriteToFile(Path.Combine(exportPath, data.FileName), data.Protocol);
        }
 
        // 派生文件转 Json
        foreach (var data in PlanlistData.PlayRelations)
        {
            FileManager.WriteToFile(Path.Combine(exportPath, data.FileName), data.Protocol);
        } 

        // 播放列表文件转 Json
        foreach (var data in PlanlistData.Playlists)
        {
            FileManager.WriteToFile(Path.Combine(exportPath, data.FileName), data.Protocol);
        }

        // Audio文件转Json
        foreach (var data in PlanlistData.Audiolists)
        {
            FileManager.WriteToFile(Path.Combine(exportPath, data.FileName), data.Protocol);
        }

        // 写入planlist.json
        var pathPublishJson = Path.Combine(exportPath, PlanListFileName);
        var setting = new JsonSerializerSettings();
        setting.NullValueHandling = NullValueHandling.Ignore;
        setting.ContractResolver = new PublishContractResolver();
        var protocol = JsonConvert.SerializeObject(PlanlistData, Newtonsoft.Json.Formatting.Indented, setting);
        FileManager.WriteToFile(pathPublishJson, protocol);
        return pathPublishJson;
    }
}
