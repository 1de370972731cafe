/*
 * Two implementations of the colour temperature repository reach the device through the shared
 * GatewayProtocol singleton, and they differ in endpoint paths and payload shapes.
 * ColorTemperatureNewRepository uses the /screen/display/colortemperature paths. It converts
 * between ColorTemperatureData and the JSON-mapped ColorTemperatureDataNew on both read and write.
 * ColorTemperatureRepository uses /colorTemperature, passes ColorTemperatureData through
 * unchanged, and answers range queries locally. Results reach the caller only through the given
 * callback, which may be null.
 */
using System;
using Newtonsoft.Json;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;


namespace brireria.Core.Device.Control.ColorTemperature;

public class ColorTemperatureNewRepository : BaseRepository, IColorTemperatureRepository
{
    public ColorTemperatureNewRepository(DeviceModel deviceModel) : base(deviceModel)
    {

    }

    /// <summary>
    /// 获取色温的最大值和最小值
    /// </summary>
    /// <param name="onResult">返回结果数据的回调函数</param>
    public void GetColorTemperatureRange(Action<ResultData<ColorTemperatureDataRange>> onResult)
    {
        GatewayProtocol.Instance.GetAsync<ColorTemperatureDataRange>(new GatewayProtocolCallBack<ColorTemperatureDataRange>(
         (result) =>
         {
             onResult?.Invoke(result);
         }),
         DeviceModel,
         $"/terminal/core/v1/screen/display/colortemperature/range"
         );
    }

    /// <summary>
    /// 获取设备当前的色温值
    /// </summary>
    /// <param name="onResult">返回结果数据的回调函数</param>
    public void GetColorTemperature(Action<ResultData<ColorTemperatureData>> onResult)
    {
        // The response is requested as ColorTemperatureDataNew and converted before it is handed
        // back, so callers get the same ColorTemperatureData type that the other repository
        // returns.
        GatewayProtocol.Instance.GetAsync<ColorTemperatureDataNew>(new GatewayProtocolCallBack<ColorTemperatureDataNew>(
         (result) =>
         {
             // When the payload is missing, the result is reported as an error that keeps the
             // gateway's code, message, raw data and Sn, so result.Data.Value below is never read
             // through null.
             if (result.Data == null)
             {
                 onResult?.Invoke(ResultData<ColorTemperatureData>.Error(result.Code, result.OriginalMessage, result.OriginalData, result.Sn));
                 return;
             }
             // For example, a response body of {"value": 50} with code C reaches the caller as
             // ColorTemperatureData with Value 50 and the same code C.
             onResult?.Invoke(ResultData<ColorTemperatureData>.Create(result.Code, new ColorTemperatureData { Value = result.Data.Value }, result.OriginalMessage, result.OriginalData, result.Sn));
         }),
          DeviceModel,
          $"/terminal/core/v1/screen/display/colortemperature"
          );
    }

    /// <summary>
    /// 设置设备的色温值
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="onResult">返回结果数据的回调函数</param>
    public void SetColorTemperature(ColorTemperatureData obj, Action<ResultData<ColorTemperatureData>> onResult)
    {
        // The reply is typed as ColorTemperatureData, but the body sent is a
        // ColorTemperatureDataNew, so only obj.Value goes out, serialized as "value".
        GatewayProtocol.Instance.PostAsync<ColorTemperatureData>(new GatewayProtocolCallBack<ColorTemperatureData>(
          (result) =>
          {
              onResult?.Invoke(result);
          }),
           DeviceModel,
           $"/terminal/core/v1/screen/display/colortemperature",
           null,
           new ColorTemperatureDataNew { Value = obj.Value }
          );
    }
}

/// <summary>
/// Wire shape for the newer endpoints. JsonProperty maps Value to the lowercase key "value" in both
/// directions.
/// </summary>
public class ColorTemperatureDataNew
{
    [JsonProperty("value")]
    public int Value { get; set; }
}

public class ColorTemperatureRepository : BaseRepository, IColorTemperatureRepository
{
    public ColorTemperatureRepository(DeviceModel deviceModel) : base(deviceModel)
    {

    }

    /// <summary>
    /// 获取色温的最大值和最小值
    /// </summary>
    /// <param name="onResult">返回结果数据的回调函数</param>
    public void GetColorTemperatureRange(Action<ResultData<ColorTemperatureDataRange>> onResult)
    {
        // No device request is made here. The fixed bounds MinValue 0 and MaxValue 2 are returned
        // synchronously, so the callback runs before this method returns.
        onResult?.Invoke(ResultData<ColorTemperatureDataRange>.Success(new ColorTemperatureDataRange() { MaxValue = 2, MinValue = 0 }));
    }

    /// <summary>
    /// 获取设备当前的色温值
    /// </summary>
    /// <param name="onResult">返回结果数据的回调函数</param>
    public void GetColorTemperature(Action<ResultData<ColorTemperatureData>> onResult)
    {
        GatewayProtocol.Instance.GetAsync<ColorTemperatureData>(new GatewayProtocolCallBack<ColorTemperatureData>(
          (result) =>
          {
              onResult?.Invoke(result);
          }),
          DeviceModel,
          $"/terminal/core/v1/colorTemperature"
          );
    }

    /// <summary>
    /// 设置设备的色温值
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="onResult">返回结果数据的回调函数</param>
    public void SetColorTemperature(ColorTemperatureData obj, Action<ResultData<ColorTemperatureData>> onResult)
    {
        // Unlike the newer repository, obj is posted as is, with no conversion.
        GatewayProtocol.Instance.PostAsync<ColorTemperatureData>(new GatewayProtocolCallBack<ColorTemperatureData>(
          (result) =>
          {
              onResult?.Invoke(result);
          }),
           DeviceModel,
           $"/terminal/core/v1/colorTemperature",
           null,
           obj
          );
    }
}
