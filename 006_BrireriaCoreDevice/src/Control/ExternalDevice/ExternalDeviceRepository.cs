/*
 * Sensor, relay-card sensor and LoRa/RF sync settings are read and written on a device. Each
 * method sends one request through GatewayProtocol.Instance and forwards the result to the
 * callback unchanged. Reads use GET; the RF and sensor config writes use POST, and the sensor
 * update config write uses PUT. Each of /lora/sync/config and /sensor/config serves both its read
 * and its write. The factory at the end builds the repository under the same port check used for
 * display echo.
 */
using Brireria.Core.Device.Control.ExternalDevice.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Newtonsoft.Json.Linq;
using brireria.Core.Device.Model.Device;
using Polly;

namespace brireria.Core.Device.Control.ExternalDevice;

public class ExternalDeviceRepository : BaseRepository, IExternalDeviceRepository
{
    public ExternalDeviceRepository(DeviceModel deviceModel) : base(deviceModel)
    {
    }


    /// <summary>
    /// 获取MFN（多功能网关）传感器信息
    /// </summary>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetMFNSensorInfo(Action<ResultData<List<MFNSensorList>>> onResult)
    {
        // The generic type is inferred from the callback as List<MFNSensorList>, so the response
        // must deserialize as a JSON array.
        GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<List<MFNSensorList>>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/relay/function/card/sensor/data");
    }

    /// <summary>
    /// This reads /lora/info into a LoraInfo and returns it as is. Deciding whether LoRa is
    /// supported is left to the caller, based on the returned fields.
    /// </summary>
    public void IsSupportLora(Action<ResultData<LoraInfo>> onResult)
    {
        GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<LoraInfo>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/lora/info");
    }
    /// <summary>
    /// 获取RF管理信息
    /// </summary>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetRFInfo(Action<ResultData<RFManageInfo>> onResult)
    {
        GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<RFManageInfo>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/lora/sync/config");
    }

    /// <summary>
    /// 设置RF信息
    /// </summary>
    /// <param name="reqData">请求的RF管理信息数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void SetRFInfo(RFManageInfo reqData, Action<ResultData<object>> onResult)
    {
        // The reply is typed as object, so whatever the gateway deserializes comes back untyped.
        // The body is the same RFManageInfo shape that GetRFInfo reads.
        GatewayProtocol.Instance.PostAsync<object>(new GatewayProtocolCallBack<object>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/lora/sync/config", null, reqData);
    }

    /// <summary>
    /// 获取传感器信息
    /// </summary>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetSensorInfo(Action<ResultData<SensorList>> onResult)
    {
        GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<SensorList>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/sensor/config");
    }

    /// <summary>
    /// 设置传感器信息
    /// </summary>
    /// <param name="reqData">请求的传感器信息数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void SetSensorInfo(SensorList reqData, Action<ResultData<SensorList>> onResult)
    {
        // The whole SensorList is posted to the same path GetSensorInfo reads, so a get, modify,
        // set round trip uses one model type.
        GatewayProtocol.Instance.PostAsync<SensorList>(new GatewayProtocolCallBack<SensorList>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/sensor/config", null, reqData);
    }

    /// <summary>
    /// 获取传感器检查路径
    /// </summary>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void GetSensorPath(Action<ResultData<SensorCheckPath>> onResult)
    {
        GatewayProtocol.Instance.GetAsync<SensorCheckPath>(new GatewayProtocolCallBack<SensorCheckPath>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/sensor/check/path");
    }

    /// <summary>
    /// 设置传感器更新配置
    /// </summary>
    /// <param name="reqData">请求的传感器更新配置数据</param>
    /// <param name="onResult">操作结果返回的回调函数</param>
    public void SetSensorUpdateConfig(SensorUpdateConfig reqData, Action<ResultData<SensorUpdateConfig>> onResult)
    {
        // Unlike the other setters in this class, this one uses PUT, and the reply is deserialized
        // back into SensorUpdateConfig.
        GatewayProtocol.Instance.PutAsync<SensorUpdateConfig>(new GatewayProtocolCallBack<SensorUpdateConfig>(
        (result) =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, $"/terminal/core/v1/sensor/update/config", null, reqData);
    }
}

/// <summary>
/// IExternalDeviceRepository 的工厂类，用于根据设备类型创建存储库对象。
/// </summary>
internal static class IExternalDeviceRepositoryFactory
{
    /// <summary>
    /// 根据指定设备模型创建 ExternalDeviceRepository 类型的存储库对象。
    /// </summary>
    /// <param name="baseDeviceModel">设备的基类模型。</param>
    /// <returns>返回一个 ExternalDeviceRepository 存储库对象，或者为 null 如果设备模型不匹配。</returns>
    public static ExternalDeviceRepository? Create(BaseDeviceModel baseDeviceModel)
    {
        // Returns the concrete ExternalDeviceRepository rather than the interface. Null is
        // returned when the model is not a DeviceModel or its HTTPS port is not 16674.
        if (baseDeviceModel is DeviceModel deviceModel)
        {
            if (deviceModel.TerminalEntrancePortHttps == 16674)
            {
                return new ExternalDeviceRepository(deviceModel);
            }
        }
        return null;
    }
}
