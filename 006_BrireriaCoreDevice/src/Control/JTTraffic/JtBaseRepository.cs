/*
 * Provides the shared plumbing for JT traffic repositories: sending JTData frames to the gateway's
 * TCP or UDP traffic endpoints, checking replies and turning them into typed results. Derived
 * repositories call GetJTData or GetJTudpData, test the reply with SuccessData and report through
 * SetResultInvoke. PartialUpdate follows exactly this sequence for the real-time update
 * instruction.
 */
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Model.JTTraffic;
using System;

namespace Brireria.Core.Device.Control.JTTraffic
{
    public abstract class JtBaseRepository
		: BaseRepository
    {
        /// <summary>
        /// 成功码
        /// </summary>
        protected const byte SUCCESS_CODE = 0x01;

        protected const string DOWNLOAD_URL = "/sdcard/nova/viplex_terminal/updateProgram/";

        protected JtBaseRepository(brireria.Core.Device.Model.Device.DeviceModel deviceModel) : base(deviceModel)
        {

        }

        /// <summary>
        /// True only when the transport succeeded and the reply carries more than lenth traffic
        /// bytes; passing lenth 1 guarantees that indices 0 and 1 exist. recvData itself is
        /// dereferenced without a null test, so callers check it first, as PartialUpdate does.
        /// </summary>
        protected static bool SuccessData( ResultData<JTData> result, JTData recvData, int lenth = 0)
        {
            return result is not null && result.IsSuccess && recvData.TrafficData is not null && recvData.TrafficData.Length > lenth;
        }
        /// <summary>
        /// 统一设置结果返回
        /// </summary>
        protected static void SetResultInvoke<T>(ResultData<JTData> result, Action<ResultData<T>> onResult, T res)
        {
            // Copies the transport's code, serial number and original message onto the typed
            // result, so a false value still carries the gateway's status; a null onResult is
            // tolerated.
            ResultData<T> resultReturnData = new ResultData<T>(result.Code, default,null,null,null)
            {
                Sn = result.Sn,
                OriginalMessage = result.OriginalMessage,
                Data = res
            };
            onResult?.Invoke(resultReturnData);
        }
        protected void GetJTData(JTData data, Action<brireria.Core.Device.Model.Protocol.ResultData<JTData>> onResult)
        {
            // The callback runs when the gateway replies, and the raw JTData result is forwarded
            // unchanged.
            brireria.Core.Device.Protocol.GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<JTData>((result) => 
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/traffic/tcp",null, data);
        }
        protected void GetJTudpData(JTData data, Action<brireria.Core.Device.Model.Protocol.ResultData<JTData>> onResult)
        {
            brireria.Core.Device.Protocol.GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<JTData>((result) =>
            {
                onResult?.Invoke(result);
            }), DeviceModel, "/terminal/core/v1/traffic/udp",null, data);
        }

        /// <summary>
        /// 局部更新
        /// </summary>
        /// <param name="index"></param>
        /// <param name="partialUpdateOperationType"></param>
        /// <param name="onResult"></param>
        /// <param name="content"></param>
        protected void PartialUpdate(int index, PartialUpdateOperationType partialUpdateOperationType, Action<brireria.Core.Device.Model.Protocol.ResultData<bool>> onResult, byte[]? content = null)
        {
            // The parameter bytes are the operation type, then the index; in the default unchecked
            // context the byte cast keeps only the low eight bits, so index 257 would be sent as
            // 1.
            var sendData = new JTData(InstructionCode.RealTimeUpdate, content, [(byte)partialUpdateOperationType, (byte)index]);
            this.GetJTData(sendData, new Action<brireria.Core.Device.Model.Protocol.ResultData<JTData>>((ResultData<JTData> result) =>
            {
                var recevData = result.Data;
                // 成功返回：0x7E 0x89 0x01 ... CHKSUM 0x7E  
                if (recevData is not null && SuccessData(result, recevData, 1) && recevData.TrafficData[0] == 0x89 && recevData.TrafficData[1] == SUCCESS_CODE)
                {
                    SetResultInvoke<bool>(result, onResult, true);
                }
                else
                {
                    SetResultInvoke<bool>(result, onResult, false);
                }
            }));
        }
    }
}
