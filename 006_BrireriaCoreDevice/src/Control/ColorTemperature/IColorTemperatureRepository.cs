using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Model.Protocol;
using System;

namespace brireria.Core.Device.Control.ColorTemperature
{
    /// <summary>
    /// 色温仓库
    /// </summary>
    public interface IColorTemperatureRepository
    {
        /// <summary>
        /// 获取色温有效范围
        /// </summary>
        /// <param name="onResult"></param>
        public void GetColorTemperatureRange(Action<ResultData<ColorTemperatureDataRange>> onResult);

        /// <summary>
        /// 获取色温值
        /// </summary>
        /// <param name="onResult"></param>
        public void GetColorTemperature(Action<ResultData<ColorTemperatureData>> onResult);

        /// <summary>
        ///设置色温数据
        /// </summary>
        /// <param name="colorTemperatureData">色温实体</param>
        /// <param name="onResult"></param>
        public void SetColorTemperature(ColorTemperatureData colorTemperatureData, Action<ResultData<ColorTemperatureData>> onResult);

    }
}
