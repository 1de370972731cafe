/*
 * Database row for a user-entered server address, optionally tied to a device serial and tagged
 * with an NTPServiceType.
 */
using Brireria.Base.DB.DAL.DBModels;
using Brireria.Core.Device.Model.Device;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace brireria.Core.Device.DAL.DBModel;

/// <summary>
/// 自定义服务器实体
/// </summary>
public class CustomServerEntity : DBBaseEntity
{
    public CustomServerEntity()
    {
    }

    public CustomServerEntity(string address, DateTime time, string deviceSn = null,
        NTPServiceType serviceType = NTPServiceType.Service)
    {
        Address = address;
        CreatedTime = time;
        ServiceType = serviceType;
        DeviceSN = deviceSn;
    }

    /// <summary>
    /// Address is the key, so each address is stored once whatever its device or service type.
    /// </summary>
    [Key]
    [JsonProperty("address")]
    public string Address { get; set; }

    public DateTime CreatedTime { get; set; }

    public NTPServiceType ServiceType { get; set; }

    public string DeviceSN { get; set; }
}
