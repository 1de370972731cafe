/*
 * Sends display-control requests for one device through the shared GatewayProtocol singleton. It
 * reads and sets the display control mode, and starts or closes solid color, gradient and grid
 * test patterns. Each method wraps the caller's onResult in a GatewayProtocolCallBack, then issues
 * a GET or POST with the DeviceModel held by BaseRepository, an endpoint path and, for setters,
 * the model object as the last argument. Results come back only through the callback. A null
 * onResult is skipped by ?.Invoke, so the request is still sent but its result is dropped.
 */
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;

namespace Brireria.Core.Device.Control.DisplayControl
{
    public class DisplayControlRepository : BaseRepository, IDisplayControlRepository
    {
        public DisplayControlRepository(DeviceModel deviceModel) : base(deviceModel)
        {

        }

        public void GetDisplayControlMode(Action<ResultData<Model.DisplayControlModel.ControlMode>> onResult)
        {
            // Reads use GET and deserialize into ControlMode; SetDisplayControlMode below uses
            // POST on the same path.
            GatewayProtocol.Instance.GetAsync<Model.DisplayControlModel.ControlMode>(new GatewayProtocolCallBack<Model.DisplayControlModel.ControlMode>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/power/display/control", null);
        }
        public void SetDisplayControlMode(Model.DisplayControlModel.ControlMode mode, Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>(new GatewayProtocolCallBack<object>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/power/display/control", null, mode);
        }

        public void SetSolidColorTest(Model.DisplayControlModel.SolidColorTest mode, Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>(new GatewayProtocolCallBack<object>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/display/test/color", null, mode);
        }
        public void SetGradientTest(Model.DisplayControlModel.GradientTest mode, Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>(new GatewayProtocolCallBack<object>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/display/test/gradient", null, mode);
        }
        public void SetGridTest(Model.DisplayControlModel.GridTest mode, Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>(new GatewayProtocolCallBack<object>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/display/test/grid", null, mode);
        }
        /// <summary>
        /// Unlike the three test setters, this POST passes no model after the null argument.
        /// </summary>
        public void CloseTest(Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>(new GatewayProtocolCallBack<object>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/screen/display/test/close", null);
        }


    }
}
