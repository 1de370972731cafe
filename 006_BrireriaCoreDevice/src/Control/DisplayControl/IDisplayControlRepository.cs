using Brireria.Core.Device.Control.DisplayControl.Model;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Core.Device.Control.DisplayControl
{
    /// <summary>
    /// 显示控制接口
    /// </summary>
    public interface IDisplayControlRepository
    {
        /// <summary>
        /// 获取显示屏测试模式
        /// </summary>
        public void GetDisplayControlMode(Action<ResultData<DisplayControlModel.ControlMode>> onResult);

        /// <summary>
        /// 设置显示屏测试模式
        /// </summary>
        public void SetDisplayControlMode(DisplayControlModel.ControlMode mode, Action<ResultData<object>> onResult);

        /// <summary>
        /// 设置纯色测试
        /// </summary>
        public void SetSolidColorTest(DisplayControlModel.SolidColorTest mode, Action<ResultData<object>> onResult);

        /// <summary>
        /// 设置8色条纹测试
        /// </summary>
        public void SetGradientTest(DisplayControlModel.GradientTest mode, Action<ResultData<object>> onResult);

        /// <summary>
        /// 设置灰阶测试
        /// </summary>
        public void SetGridTest(DisplayControlModel.GridTest mode, Action<ResultData<object>> onResult);

        /// <summary>
        /// 设置关闭测试
        /// </summary>
        public void CloseTest(Action<ResultData<object>> onResult);
    }
}
