using Brireria.Core.Device.Model.JTTraffic;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Core.Device.Control.JTTraffic
{
    /// <summary>
    /// 交通协议接口
    /// </summary>
    public interface IJTRepository
    {
        /// <summary>
        /// 获取局部更新内容（截取的设备端的图像数据）
        /// </summary>
        public void GetPartialUpdateContent(int index, Action<byte[]?> action);

        /// <summary>
        /// 获取文件列表
        /// </summary>
        public void GetFileNameList(
            JtFileType jtFileNameType,
            Action<ResultData<JtFileInfo>> onResult);

        /// <summary>
        /// 删除局部更新文字
        /// </summary>
        public void RemovePartialUpdate(int index, Action<ResultData<bool>> onResult);

        /// <summary>
        /// 发送局部更新文字
        /// </summary>
        public void SendPartialUpdate(
            int index, byte[] palyData,
            Action<ResultData<bool>> onResult);

        /// <summary>
        /// 获取文本框信息
        /// </summary>
        public void GetTextBoxInfo(Action<ResultData<TextBoxInfo>> onResult);

        /// <summary>
        /// 设置文本框信息
        /// </summary>
        public void SetTextBoxInfo(TextBoxInfo textBoxInfo, Action<ResultData<TextBoxInfo>> onResult);

        /// <summary>
        /// 获取虚拟链接
        /// </summary>
        public void GetVirtualConnection(Action<ResultData<VirtualConnection>> onResult);

        /// <summary>
        /// 设置虚拟链接
        /// </summary>
        public void SetVirtualConnection(VirtualConnection virtualConnection,
            Action<ResultData<VirtualConnection>> onResult);


        /// <summary>
        /// 获取协议转换
        /// </summary>
        public void GetSwitchingProtocol(Action<ResultData<SwitchingProtocol>> onResult);

        /// <summary>
        /// 设置协议转换
        /// </summary>
        public void SetSwitchingProtocol(SwitchingProtocol switchingProtocol,
            Action<ResultData<SwitchingProtocol>> onResult);

        /// <summary>
        /// 获取加密配置
        /// </summary>
        public void GetEncryption(Action<ResultData<Encryption>> onResult);

        /// <summary>
        /// 设置加密配置
        /// </summary>
        public void SetEncryption(Encryption encryption, Action<ResultData<Encryption>> onResult);

        /// <summary>
        /// 获取公共接口
        /// </summary>
        public void GetPublicSDK(Action<ResultData<PublicSdk>> onResult);

        /// <summary>
        /// 设置公共接口
        /// </summary>
        public void SetPublicSDK(PublicSdk encryption, Action<ResultData<PublicSdk>> onResult);

        /// <summary>
        /// 获取设备播放信息
        /// </summary>
        public void GetAllProgramContent(Action<ResultData<DeviceNowPlayItem>> onResult);

        /// <summary>
        /// 获取一个节目的设备播放信息
        /// </summary>
        public void GetCurProgramContent(Action<ResultData<DeviceNowPlayItem>> onResult);

        /// <summary>
        /// 修改播放列表的设备播放信息
        /// </summary>
        public void SetProgramContent(int id, string content, Action<ResultData<bool>> onResult);

        /// <summary>
        /// 删除播放列表的设备播放信息
        /// </summary>
        public void RemovePlaylist(int id, Action<ResultData<bool>> onResult);
    }
}
