/*
 * Turns simple arguments from the caller into request objects for the selected device's
 * display-control repository. It covers setting the mode, the solid color, gradient and grid test
 * patterns, and ending a test. SetDeviceModel has to run before these calls; while the repository
 * is null, requests are dropped and callbacks never fire. Black screen is the exception: it builds
 * a screen status object and hands it to ScreenStatusService.Instance, so it depends on that
 * service's own device, not on this class's repository. Color values are shifted by a fixed offset
 * before sending.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using Brireria.Core.Device.Control.DisplayControl;
using Brireria.Core.Device.Control.DisplayControl.Model;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;
using static Brireria.Core.Device.Control.DisplayControl.Model.DisplayControlModel;

namespace Brireria.Bll.Device.Control
{
    /// <summary>
    /// 屏幕控制的业务处理逻辑，画面控制和黑屏等等
    /// </summary>
    public class DisplayControlService
    {
        private static readonly DisplayControlService _instance = new DisplayControlService();
        private IDisplayControlRepository _displayControlRepository = null;
        private DeviceModel _deviceModel = null;
        public static DisplayControlService Instance
        {
            get { return _instance; }
        }

        private DisplayControlService()
        {
        }

        /// <summary>
        /// 设置接口请求的前缀
        /// </summary>
        /// <param name="treeItemModel"></param>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Anything other than a device tree item leaves the current repository unchanged.
            if (treeItemModel is TreeDeviceItemModel deviceModel)
            {
                NLogHelper.LogInfo("画面控制：" + deviceModel.Name);
                _deviceModel = deviceModel.DeviceModel;
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _displayControlRepository = deviceControlRepositories.DisplayControlRepository;
            }
        }

        /// <summary>
        /// 设置画面控制的模式
        /// </summary>
        /// <param name="type"></param>
        /// <param name="onResult"></param>
        public void SetDisplayControlMode(int type, Action<ResultData<object>> onResult)
        {
            // The integer type goes into the State field unchanged, and no range check is done
            // here.
            ControlMode controlMode = new ControlMode();
            controlMode.State = type;
            _displayControlRepository?.SetDisplayControlMode(controlMode, onResult);
        }

        /// <summary>
        /// 设置黑屏
        /// </summary>
        /// <param name="isNormal"></param>
        /// <param name="onResult"></param>
        public void SetBlackScreenValue(bool isNormal, Action<ResultData<ScreenStatusData>> onResult)
        {
            ScreenStatusData screenStatusData = new ScreenStatusData();
            // true selects the open status and false the close status; no other status can be sent
            // from here.
            if (isNormal)
            {
                // The enum name is sent upper-cased, so the wire value is the text "OPEN" or
                // "CLOSE".
                screenStatusData.Status = brireria.Core.Device.Control.CommonModel.CommonEnum.StatusModel.OPEN.ToString().ToUpper();
            }
            else
            {
                screenStatusData.Status = brireria.Core.Device.Control.CommonModel.CommonEnum.StatusModel.CLOSE.ToString().ToUpper();
            }
            // The request and its callback go to the screen status service, so the result comes
            // from there even when no display-control device has been set.
            ScreenStatusService.Instance.SetScreenState(screenStatusData, onResult);
        }

        /// <summary>
        /// 设置纯色测试,background-color是字符串，必须换算成整数接口才能返回指定的颜色值。
        /// </summary>
        /// <param name="color"></param>
        /// <param name="onResult"></param>
        public void SetSolidColorTest(int color, Action<ResultData<object>> onResult)
        {
            SolidColorTest solidColorTest = new SolidColorTest();
            // The caller's integer is reduced by 16777216 before sending. For example, 16777215
            // becomes -1 and 0 becomes -16777216.
            solidColorTest.Color = color - 16777216;  //保持原通讯方式
            _displayControlRepository?.SetSolidColorTest(solidColorTest, onResult);
        }

        /// <summary>
        /// 渐变测试,background-color是字符串，必须换算成整数接口才能返回指定的颜色值。
        /// </summary>
        /// <param name="color"></param>
        /// <param name="orientation"></param>
        /// <param name="onResult"></param>
        public void SetGradientTest(int color, int orientation, Action<ResultData<object>> onResult)
        {
            GradientTest gradientTest = new GradientTest();
            gradientTest.Color = color - 16777216;   //保持原通讯方式
            // The orientation is passed as given; only the color is offset.
            gradientTest.GradientOrientation = orientation;
            _displayControlRepository?.SetGradientTest(gradientTest, onResult);
        }

        /// <summary>
        /// 网格测试
        /// </summary>
        /// <param name="gridMode"></param>
        /// <param name="onResult"></param>
        public void SetGridTest(int gridMode, Action<ResultData<object>> onResult)
        {
            GridTest gridTest = new GridTest();
            // The grid mode value goes into Multiple unchanged.
            gridTest.Multiple = gridMode;
            _displayControlRepository?.SetGridTest(gridTest, onResult);
        }

        /// <summary>
        /// 关闭特殊测试
        /// </summary>
        /// <param name="onResult"></param>
        public void CloseTest(Action<ResultData<object>> onResult)
        {
            // Ends a running test; like the other requests, it does nothing before a device is
            // set.
            _displayControlRepository?.CloseTest(onResult);
        }
    }
}
