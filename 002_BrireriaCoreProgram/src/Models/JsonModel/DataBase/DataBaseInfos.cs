using System;
using Brireria.Core.Program.Models.JsonModel.Table;
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel.DataBase;

[Serializable]
public class DataBaseInfos
{
    /// <summary>
    /// ItemSource has no JSON attribute and is serialized under its own member name.
    /// </summary>
    public string ItemSource { set; get; } = string.Empty;

    /// <summary>
    /// Overrides the scroll speed from the inherited table content to 3 for database widgets.
    /// </summary>
    public DataBaseInfos()
    {
        Content = new DataBaseContent();
        Content.DisplayStyle.ScrollAttributes.Effect.Speed = 3;
    }

    /// <summary>
    /// 获取或设置 内容
    /// </summary>
    [JsonProperty("content")]
    public DataBaseContent Content { set; get; }
}

[Serializable]
public class DataBaseContent : TableContent
{
    /// <summary>
    /// 获取或设置 数据库查询 信息
    /// </summary>
    [JsonProperty("queryDB")]
    public DBInfo QueryDB { set; get; } = new();
}

[Serializable]
public class DBInfo : ViewModelBase
{
    /// <summary>
    /// 获取或设置 数据库类型
    /// </summary>
    [JsonProperty("type")]
    public string Type { set; get; } = string.Empty;

    /// <summary>
    /// 获取或设置 数据库IP
    /// </summary>
    [JsonProperty("dbIP")]
    public string DBIP { set; get; } = string.Empty;

    /// <summary>
    /// 获取或设置 数据库IP端口
    /// </summary>
    [JsonProperty("dbPort")]
    public string DBPort { set; get; }

    /// <summary>
    /// 获取或设置 数据库Sid
    /// </summary>
    [JsonProperty("dbName")]
    public string DBName { set; get; } = string.Empty;

    /// <summary>
    /// 获取或设置 数据库 用户名
    /// </summary>
    [JsonProperty("dbUsername")]
    public string DBUsername { set; get; } = string.Empty;

    /// <summary>
    /// 获取或设置 数据库 密码
    /// </summary>
    [JsonProperty("dbPassword")]
    public string DBPassword { set; get; } = string.Empty;

    /// <summary>
    /// 获取或设置 数据库刷新时间
    /// </summary>
    [JsonProperty("dbcycleTime")]
    public int DBCycleTime { set; get; } = 5;

    /// <summary>
    /// 获取或设置 查询语句SQL语句
    /// </summary>
    [JsonProperty("dbSQL")]
    public string DBSql { set; get; } = string.Empty;

    /// <summary>
    /// 获取或设置 字符集
    /// </summary>
    [JsonProperty("charset")]
    public string Charset { set; get; } = "UTF-8";
}
