/*
 * Serves fixed color temperature answers for virtual devices without contacting any device. The
 * range follows the same configuration flag that the factory checks.
 */
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;

namespace brireria.Core.Device.Control.ColorTemperature
{
    public class DemoColorTemperatureRepository : BaseRepository, IColorTemperatureRepository
    {
        public DemoColorTemperatureRepository(DeviceModel deviceModel) : base(deviceModel)
        {

        }

        /// <summary>
        /// 色温范围查询
        /// </summary>
        /// <param name="onResult"></param>
        public void GetColorTemperatureRange(Action<ResultData<ColorTemperatureDataRange>> onResult)
        {
            // With the flag true the range is 2000 to 10000; when CscParameters is missing or the
            // flag is false it is 0 to 2. This result is invoked directly rather than through
            // ToUiThread.
            if (DeviceModel.SFConfig?.ConfigInfo.CscParameters != null)
            {
                if (DeviceModel.SFConfig?.ConfigInfo.CscParameters.ColorTemperature == true)
                {
                    onResult?.Invoke(ResultData<ColorTemperatureDataRange>.Success(new ColorTemperatureDataRange() { MinValue = 2000, MaxValue = 10000 }));
                    return;
                }
            }
            onResult?.Invoke(ResultData<ColorTemperatureDataRange>.Success(new ColorTemperatureDataRange() { MinValue = 0, MaxValue = 2 }));
        }

        /// <summary>
        /// 当前色温值查询
        /// </summary>
        public void GetColorTemperature(Action<ResultData<ColorTemperatureData>> onResult)
        {
            // Always reports 6500 through ToUiThread, no matter what was set before.
            ToUiThread(onResult, ResultData<ColorTemperatureData>.Success(new ColorTemperatureData() { Value = 6500 }));
        }

        ///  <summary>
        /// 设置色温
        ///  </summary>
        /// <param name="obj"></param>
        /// <param name="onResult"></param>
        public void SetColorTemperature(ColorTemperatureData obj, Action<ResultData<ColorTemperatureData>> onResult)
        {
            // Echoes obj back as a success without storing it, so a later GetColorTemperature
            // still returns 6500.
            ToUiThread(onResult, ResultData<ColorTemperatureData>.Success(obj));
        }
    }
}
