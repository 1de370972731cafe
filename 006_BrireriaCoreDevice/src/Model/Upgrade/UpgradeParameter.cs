using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// 升级参数
    /// </summary>
    public class UpgradeParameter
    {
        /// <summary>
        /// 任务来源
        /// </summary>
        [JsonProperty("source")]
        public TaskSource Source { get; set; } = new TaskSource();

        /// <summary>
        /// 任务
        /// </summary>
        [JsonProperty("tasks")]
        public List<UpgradeTask> Tasks { get; set; } = new List<UpgradeTask>();

        /// <summary>
        /// 是否本地升级
        /// </summary>
        [JsonProperty("isLocal")]
        public bool IsLocal { get; set; }

        /// <summary>
        /// 升级类型，一直为《UPDATE》
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "UPDATE";
    }

    /// <summary>
    /// 任务来源
    /// </summary>
    public class TaskSource
    {

        /// <summary>
        /// 任务来源
        /// </summary>
        public TaskSource()
        {

        }
        /// <summary>
        /// 任务来源
        /// </summary>
        /// <param name="plantformType"></param>
        /// <param name="terminalType"></param>
        public TaskSource(PlantformType plantformType, Terminal terminalType)
        {
            // Both values overwrite the property defaults, which apply only through the
            // parameterless constructor.
            Type = plantformType;
            TerminalType = terminalType;
        }
        /// <summary>
        /// 平台类型
        /// </summary>
        [JsonProperty("type")]
        public PlantformType Type { get; set; } = PlantformType.NovaPlanform;
        /// <summary>
        /// 终端类型
        /// </summary>
        [JsonProperty("platform")]
        public Terminal TerminalType { get; set; } = Terminal.ComputerTerminal;
    }

    /// <summary>
    /// 升级任务
    /// </summary>
    public class UpgradeTask
    {

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="version"></param>
        /// <param name="size"></param>
        /// <param name="md5"></param>
        /// <param name="sourcePath"></param>
        public UpgradeTask(string version, long size, string md5, string sourcePath)
        {
            // ExecutionType and UpdataType are not set here and keep their enum defaults unless
            // assigned later.
            Version = version;
            Size = size;
            Md5 = md5;
            SourcePath = sourcePath;
        }
        /// <summary>
        /// 版本号
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// 执行类型
        /// </summary>
        [JsonProperty("executionType")]
        public ExecutionType ExecutionType { get; set; }

        /// <summary>
        /// 文件大小，用来显示升级文件大小
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }

        /// <summary>
        /// 安装包文件md5
        /// </summary>
        [JsonProperty("md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// 升级方式
        /// </summary>
        [JsonProperty("updateType")]
        public UpdateType UpdataType { get; set; }

        /// <summary>
        /// 安装后启动，《主程序》升级完成后启动应用程序
        /// </summary>
        [JsonProperty("startupAfterInstalled")]
        public bool StartupAfterInstalled { get; set; } = false;

        /// <summary>
        /// 开机立即启动，定义Windows启动项启动应用程序，设置为《1》：开机启动，设置为《0》：不开机启动
        /// </summary>
        [JsonProperty("startupAfterBoot")]
        public bool StartupAfterBoot { get; set; } = false;
        /// <summary>
        /// 升级安装包地址,当升级类型为《主程序》时会动态加载
        /// </summary>
        [JsonProperty("source")]
        public string SourcePath { get; set; }

        /// <summary>
        /// 安装包类型
        /// </summary>
        [JsonProperty("packageType")]
        public PackageType PackageType { get; set; } = PackageType.NUZIP;

        /// <summary>
        /// 时间条件
        /// </summary>
        [JsonProperty("conditions")]
        public List<UpDateConditions> Conditions { get; set; } = new List<UpDateConditions>();
    }

    /// <summary>
    /// 时间条件
    /// </summary>
    public class UpDateConditions
    {
        /// <summary>
        /// 启动时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 触发时机
        /// </summary>
        public string[] TriggerConditions { get; set; }

        /// <summary>
        /// 截至时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="triggerConditions"></param>
        /// <param name="endTime"></param>
        public UpDateConditions(DateTime startTime, string[] triggerConditions, DateTime endTime)
        {
            // No check is made that StartTime comes before EndTime; the values are stored as
            // given.
            StartTime = startTime;
            TriggerConditions = triggerConditions;
            EndTime = endTime;
        }
    }
}
