/*
 * Single shared service that forwards device operations to a JT repository taken from the device
 * last passed to SetDeviceModel. These cover partial-update files, text broadcast, playlist
 * content and several device settings. SetDeviceModel must run first; until then the repository is
 * null and calls return without invoking their callback, except GetPartialUpdateContent, which
 * reports null. Because Instance is one object for the whole process, switching devices in one
 * place redirects every caller. A few read methods and SetProgramContent log through
 * ValidateDeviceData when no repository exists; the rest rely only on the null-conditional call.
 */
using Newtonsoft.Json.Converters;
using brireria.Core.Device;
using Brireria.Core.Device.Control.JTTraffic;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using System;

namespace Brireria.Bll.JTTraffic
{
    public class PartialUpdateService
    {
        ///单例
        private static readonly Lazy<PartialUpdateService> _instance = new Lazy<PartialUpdateService>(() => new PartialUpdateService());
        public static PartialUpdateService Instance => _instance.Value;
        private PartialUpdateService() { }

        /// <summary>
        /// Null until SetDeviceModel runs; every forwarding method checks it before use.
        /// </summary>
        private IJTRepository? _jtRepository;
        private DeviceModel _deviceModel;

        /// <summary>
        /// Builds a fresh DeviceControlRepositories for the given device and keeps only its
        /// JTRepository, replacing whatever device was set before.
        /// </summary>
        public void SetDeviceModel(DeviceModel treeItemModel)
        {
            _deviceModel = treeItemModel;
            var dc = new DeviceControlRepositories(_deviceModel);
            _jtRepository = dc.JTRepository;
        }
        /// <summary>
        /// 获取局部更新文件列表
        /// </summary>
        /// <param name="onResult"></param>
        public void GetPartialUpdate(Action<ResultData<JtFileInfo>> onResult)
        {
            if (!ValidateDeviceData()) return;
            // Asks for the file name list filtered to the PartialUpdate file type, so other file
            // types are not listed here.
            _jtRepository?.GetFileNameList(JtFileType.PartialUpdate, onResult);
        }

        public void RemovePartialUpdate(int index, Action<ResultData<bool>> onResult)
        {
            _jtRepository?.RemovePartialUpdate(index, onResult);
        }


        public void RemovePlaylist(int id, Action<ResultData<bool>> onResult)
        {
            _jtRepository?.RemovePlaylist(id, onResult);
        }

        /// <summary>
        /// The index and raw bytes go to the repository's SendPartialUpdate unchanged; no length or
        /// range check happens here.
        /// </summary>
        public void SetPartialUpdate(int index, byte[] palyData, Action<ResultData<bool>> onResult)
        {
            _jtRepository?.SendPartialUpdate(index, palyData, onResult);
        }

        /// <summary>
        /// 获取文字播报
        /// </summary>
        /// <param name="onResult"></param>
        public void GetTextBoxInfo(Action<ResultData<TextBoxInfo>> onResult)
        {
            _jtRepository?.GetTextBoxInfo(onResult);
        }
        /// <summary>
        /// 设置文字播报
        /// </summary>
        /// <param name="textBoxInfo"></param>
        /// <param name="onResult"></param>
        public void SetTextBoxInfo(TextBoxInfo textBoxInfo, Action<ResultData<TextBoxInfo>> onResult)
        {
            _jtRepository?.SetTextBoxInfo(textBoxInfo, onResult);
        }

        /// <summary>
        /// 获取滚动字幕显示配置
        /// </summary>
        /// <param name="onResult"></param>
        public void GetVirtualConnection(Action<ResultData<VirtualConnection>> onResult)
        {
            _jtRepository?.GetVirtualConnection(onResult);
        }

        public void SetVirtualConnection(VirtualConnection virtualConnection, Action<ResultData<VirtualConnection>> onResult)
        {
            _jtRepository?.SetVirtualConnection(virtualConnection, onResult);
        }

        /// <summary>
        /// 获取转换协议
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSwitchingProtocol(Action<ResultData<SwitchingProtocol>> onResult)
        {
            _jtRepository?.GetSwitchingProtocol(onResult);
        }

        public void SetSwitchingProtocol(SwitchingProtocol switchingProtocol, Action<ResultData<SwitchingProtocol>> onResult)
        {
            _jtRepository?.SetSwitchingProtocol(switchingProtocol, onResult);
        }

        /// <summary>
        /// 获取加密方式
        /// </summary>
        /// <param name="onResult"></param>
        public void GetEncryption(Action<ResultData<Encryption>> onResult)
        {
            _jtRepository?.GetEncryption(onResult);
        }

        public void SetEncryption(Encryption encryption, Action<ResultData<Encryption>> onResult)
        {
            _jtRepository?.SetEncryption(encryption, onResult);
        }

        /// <summary>
        /// 获取公共传感器
        /// </summary>
        /// <param name="onResult"></param>
        public void GetPublicSDK(Action<ResultData<PublicSdk>> onResult)
        {
            _jtRepository?.GetPublicSDK(onResult);
        }

        public void SetPublicSDK(PublicSdk encryption, Action<ResultData<PublicSdk>> onResult)
        {
            _jtRepository?.SetPublicSDK(encryption, onResult);
        }

        /// <summary>
        /// 获取列表播放内容
        /// </summary>
        /// <param name="onResult"></param>
        public void GetAllProgramContent(Action<ResultData<DeviceNowPlayItem>> onResult)
        {
            if (!ValidateDeviceData()) return;

            _jtRepository?.GetAllProgramContent(onResult);
        }

        /// <summary>
        /// 获取列表当前项目播放内容
        /// </summary>
        /// <param name="onResult"></param>
        public void GetCurProgramContent(Action<ResultData<DeviceNowPlayItem>> onResult)
        {
            if (!ValidateDeviceData()) return;

            _jtRepository?.GetCurProgramContent(onResult);
        }

        /// <summary>
        /// 设置列表播放内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="onResult"></param>
        public void SetProgramContent(int id, string content, Action<ResultData<bool>> onResult)
        {
            // The empty check runs before the device check. Null or empty content is therefore
            // rejected with error code -1 and the message that play content cannot be empty, even
            // when no device is set.
            if (string.IsNullOrEmpty(content))
            {
                onResult.Invoke(ResultData<bool>.Error(-1, "播放内容不能为空"));
                return;
            }
            if (!ValidateDeviceData()) return;
            _jtRepository?.SetProgramContent(id, content, onResult);
        }

        public void GetPartialUpdateContent(int index, Action<byte[]> action)
        {
            // Unlike the other methods, this one always calls back, with null bytes when no device
            // has been set, so callers must handle a null array.
            if (_jtRepository == null)
            {
                action.Invoke(null);
                return;
            }
            _jtRepository.GetPartialUpdateContent(index, action);
        }

        /// <summary>
        /// When the repository is missing, logs the device serial (or an empty prefix when no
        /// device model exists) and returns false; the callers then return without calling back.
        /// </summary>
        private bool ValidateDeviceData()
        {
            if (_jtRepository == null)
            {
                NLogHelper.LogInfo(_deviceModel?.Sn + " PartialUpdateService _jtRepository is null");
                return false;
            }
            return true;
        }

    }
}
