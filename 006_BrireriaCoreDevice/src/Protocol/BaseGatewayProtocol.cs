/*
 * Generic delegate through which gateway protocol calls deliver their ResultData.
 */
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Protocol
{
    public delegate void GatewayProtocolCallBack<T>(ResultData<T> gatewayProtocolResultData);

}
