/*
 * Loads the player's font details through two chained gateway requests before a publish goes on.
 * CheckFontFile fetches the supported font list, then CheckFontPath fetches the font upload path.
 * _supportFonts and _uploadFontPath are replaced only when both requests succeed. Each branch of
 * the callbacks ends in one call to transferNextFile, so the caller's next step runs whether the
 * lookups succeed or not. Failures are logged with the device serial number, the result code and
 * the raw response.
 */
using Brireria.Core.Device.Control.JTTraffic;
using Brireria.Core.Device.Model.Publish;

namespace Brireria.Core.Device.Control.Publish
{
    public abstract class BasePublishRepository : JTRepository
    {
        #region 通用数据
        /// <summary>
        /// 当前发布的资源字体地址
        /// </summary>
        protected string _uploadFontPath = "";
        /// <summary>
        /// 当前播控支持的字体列表
        /// </summary>
        protected List<FontItem> _supportFonts = new List<FontItem>();

        protected BasePublishRepository(brireria.Core.Device.Model.Device.DeviceModel deviceModel) : base(deviceModel)
        {
        }
        /// <summary>
        /// 检查播控端字体文件
        /// </summary>
        protected void CheckFontFile(Action transferNextFile)
        {
            // Clearing first means a failed lookup leaves an empty font list rather than the
            // previous device's answer. _uploadFontPath is not reset and keeps its last value.
            _supportFonts.Clear();
            brireria.Core.Device.Protocol.GatewayProtocol.Instance.GetAsync<FontData>((gatewayProtocolResultData) =>
            {
                if (gatewayProtocolResultData.IsSuccess)
                {
                    FontData? data = gatewayProtocolResultData.Data;
                    if (data != null)
                    {
                        CheckFontPath(data.SupportFonts, transferNextFile);
                        return;
                    }
                }
                Base.Log.NLogHelper.LogError($"{DeviceModel.Sn} GetSupportFonts {gatewayProtocolResultData.Code} {gatewayProtocolResultData.OriginalData}");
                transferNextFile();
            }, DeviceModel, "/terminal/core/v1/font/support");
        }
        /// <summary>
        /// 检查播控端字体文件路径
        /// </summary>
        protected void CheckFontPath(List<FontItem> supportFonts, Action transferNextFile)
        {
            brireria.Core.Device.Protocol.GatewayProtocol.Instance.GetAsync<FontPathData>((gatewayProtocolResultData) =>
            {
                if (gatewayProtocolResultData.IsSuccess)
                {
                    var data = gatewayProtocolResultData.Data;
                    if (data != null)
                    {
                        _uploadFontPath = data.FontPath ?? string.Empty;
                        // The list is stored only after the path request also succeeds, so both
                        // fields change together; a null list becomes an empty one.
                        _supportFonts = supportFonts ?? new List<FontItem>();
                        transferNextFile();
                        return;
                    }
                }
                Base.Log.NLogHelper.LogError($"{DeviceModel.Sn} GetSupportFonts {gatewayProtocolResultData.Code} {gatewayProtocolResultData.OriginalData}");
                transferNextFile();
            }, DeviceModel, "/terminal/core/v1/font/path");
        }
        #endregion
    }
}
