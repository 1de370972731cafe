/*
 * Sends reboot commands to one device, and reads its reboot policy, through GatewayProtocol using
 * the DeviceModel held by BaseRepository. Results come back through the onResult callback, which
 * may be null. All four write methods post to /terminal/core/v1/execute/reboot and differ only in
 * the RebootData body and the expected result type. The policy is read from
 * /terminal/core/v1/reboot/policy.
 */
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using static brireria.Core.Device.Control.CommonModel.CommonEnum;

namespace brireria.Core.Device.Control.Reboot
{
    public class RebootRepository : BaseRepository, IRebootRepository
    {
        public RebootRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void Reboot(Action<ResultData<object>> onResult)
        {
            // Default body: immediate execution with reason "User Restart".
            var rebootData = new RebootData();

            GatewayProtocol.Instance.PostAsync<object>(
                result =>
                {
                    onResult?.Invoke(result);
                }, DeviceModel, "/terminal/core/v1/execute/reboot", null, rebootData);
        }

        public void EmergencyReboot(Action<ResultData<object>> onResult)
        {
            var rebootData = new RebootData();
            // Only the reason differs from a normal reboot.
            rebootData.Reason = "Emergency Restart";

            GatewayProtocol.Instance.PostAsync<object>(
                result =>
                {
                    onResult?.Invoke(result);
                }, DeviceModel, "/terminal/core/v1/execute/reboot", null, rebootData);
        }

        public void GetRebootSolution(Action<ResultData<RebootData>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<RebootData>(
                result =>
                {
                   onResult?.Invoke(result);
                }, DeviceModel, "/terminal/core/v1/reboot/policy");
        }

        public void SetRebootSolution(RebootData rebootData, Action<ResultData<RebootData>> onResult)
        {
            // Posts the caller's data to the same endpoint that Reboot uses, but expects a
            // RebootData result.
            GatewayProtocol.Instance.PostAsync<RebootData>(
            result =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/execute/reboot", null, rebootData);
        }


        /// <summary>
        /// Lets the caller supply the whole body, for example a different execution type or a list
        /// of conditions.
        /// </summary>
        public void Reboot(RebootData rebootData, Action<ResultData<object>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<object>(
                result =>
                {
                    onResult?.Invoke(result);
                }, DeviceModel, "/terminal/core/v1/execute/reboot", null, rebootData);
        }
    }
}
