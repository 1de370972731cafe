/*
 * Serves the JT traffic repository calls for a virtual device without contacting the gateway: each
 * method reads or writes the store in Program.DemoProgramDicHelper, keyed by the device serial
 * number in DeviceModel.Sn. Set, Send and Add style methods save the value and echo it back, and
 * getters return whatever the store holds. Results are wrapped as success and delivered through
 * BaseRepository.ToUiThread, so callers get the same callback shape as with the gateway-backed
 * repository. Because data is keyed by serial, two instances built for the same device share the
 * same stored state.
 */
using System;
using System.Linq;
using System.Text;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.JTTraffic;

namespace Brireria.Core.Device.Control.JTTraffic
{
    /// <summary>
    /// Inherits JtBaseRepository only for the shared device model; none of its gateway send helpers
    /// are used here.
    /// </summary>
    public class DemoJTRepository : JtBaseRepository, IJTRepository
    {
		/// <param name="deviceModel">设备模型。<para>设备模型。</para></param>
		public DemoJTRepository(brireria.Core.Device.Model.Device.DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void GetPartialUpdateContent(int index, Action<byte[]> action)
        {
            // Unlike every other method here, the bytes go to action directly on the calling
            // thread rather than through ToUiThread.
            var programContent = Program.DemoProgramDicHelper.GetPartialUpdate(this.DeviceModel.Sn, index);
            action(programContent);
        }

        public void GetFileNameList(JtFileType jtFileNameType, Action<ResultData<JtFileInfo>> onResult)
        {
            // Starts as a success with an empty name array, so any file type other than
            // PartialUpdate, or a device with no stored updates, yields an empty list rather than
            // an error.
            var res = new JtFileInfo { IsSuccess = true, FileNames = [] };
            if (jtFileNameType == JtFileType.PartialUpdate)
            {
                var list = Program.DemoProgramDicHelper.GetPartialUpdateIds(this.DeviceModel.Sn);
                if (list != null)
                {
                    // Ids become their decimal text, e.g. stored ids 1 and 3 give the names "1"
                    // and "3".
                    res.FileNames = list.Select(x => $"{x}").ToArray();
                }
            }

            BaseRepository.ToUiThread<JtFileInfo>(onResult, ResultData<JtFileInfo>.Success(res));
        }

        /// <summary>
        /// 移除局部更新
        /// </summary>
        public void RemovePartialUpdate(int index, Action<ResultData<bool>> onResult)
        {
            // Reports success without examining whether an entry existed for this index.
            Program.DemoProgramDicHelper.DeletePartialUpdate(this.DeviceModel.Sn, index);
            BaseRepository.ToUiThread(onResult, ResultData<bool>.Success(true));
        }
        public void SendPartialUpdate(int index, byte[] palyData, Action<ResultData<bool>> onResult)
        {
            // The index keys the stored bytes, so the same index later feeds
            // GetPartialUpdateContent, appears in GetFileNameList and is removed by
            // RemovePartialUpdate.
            Program.DemoProgramDicHelper.AddPartialUpdate(this.DeviceModel.Sn, index, palyData);
            BaseRepository.ToUiThread(onResult, ResultData<bool>.Success(true));
        }
        public void GetTextBoxInfo(Action<ResultData<TextBoxInfo>> onResult)
        {
            BaseRepository.ToUiThread(onResult, ResultData<TextBoxInfo>.Success(Program.DemoProgramDicHelper.GetTextBoxInfo(this.DeviceModel.Sn)));
        }

        public void SetTextBoxInfo(TextBoxInfo textBoxInfo, Action<ResultData<TextBoxInfo>> onResult)
        {
            Program.DemoProgramDicHelper.AddTextBoxInfo(this.DeviceModel.Sn, textBoxInfo);
            BaseRepository.ToUiThread(onResult, ResultData<TextBoxInfo>.Success(textBoxInfo));
        }
        public void GetVirtualConnection(Action<ResultData<VirtualConnection>> onResult)
        {
            BaseRepository.ToUiThread(onResult, ResultData<VirtualConnection>.Success(Program.DemoProgramDicHelper.GetVirtualConnection(this.DeviceModel.Sn)));
        }

        public void SetVirtualConnection(VirtualConnection virtualConnection, Action<ResultData<VirtualConnection>> onResult)
        {
            Program.DemoProgramDicHelper.AddVirtualConnection(this.DeviceModel.Sn, virtualConnection);
            BaseRepository.ToUiThread(onResult, ResultData<VirtualConnection>.Success(virtualConnection));
        }
        public void GetSwitchingProtocol(Action<ResultData<SwitchingProtocol>> onResult)
        {
            BaseRepository.ToUiThread(onResult, ResultData<SwitchingProtocol>.Success(Program.DemoProgramDicHelper.GetSwitchingProtocol(this.DeviceModel.Sn)));
        }

        public void SetSwitchingProtocol(SwitchingProtocol switchingProtocol, Action<ResultData<SwitchingProtocol>> onResult)
        {
            Program.DemoProgramDicHelper.AddSwitchingProtocol(this.DeviceModel.Sn, switchingProtocol);
            BaseRepository.ToUiThread(onResult, ResultData<SwitchingProtocol>.Success(switchingProtocol));
        }
        public void GetEncryption(Action<ResultData<Encryption>> onResult)
        {
            BaseRepository.ToUiThread(onResult, ResultData<Encryption>.Success(Program.DemoProgramDicHelper.GetEncryption(this.DeviceModel.Sn)));
        }

        public void SetEncryption(Encryption encryption, Action<ResultData<Encryption>> onResult)
        {
            Program.DemoProgramDicHelper.AddEncryption(this.DeviceModel.Sn, encryption);
            BaseRepository.ToUiThread(onResult, ResultData<Encryption>.Success(encryption));
        }
        public void GetPublicSDK(Action<ResultData<PublicSdk>> onResult)
        {
            BaseRepository.ToUiThread(onResult, ResultData<PublicSdk>.Success(Program.DemoProgramDicHelper.GetPublicSdk(this.DeviceModel.Sn)));
        }

        public void SetPublicSDK(PublicSdk publicSdk, Action<ResultData<PublicSdk>> onResult)
        {
            Program.DemoProgramDicHelper.AddPublicSdk(this.DeviceModel.Sn, publicSdk);
            BaseRepository.ToUiThread(onResult, ResultData<PublicSdk>.Success(publicSdk));
        }
        public void GetAllProgramContent(Action<ResultData<DeviceNowPlayItem>> onResult)
        {
            // pkv is a nullable pair of program id and UTF-8 bytes; when the device has no current
            // program, item stays null and the success callback carries null data.
            var pkv = Program.DemoProgramDicHelper.GetCurrentJtProgram(this.DeviceModel.Sn);
            DeviceNowPlayItem? item = null;

            if (pkv != null)
            {
                var val = pkv.Value.Value;
                item = new DeviceNowPlayItem
                {
                    Content = Encoding.UTF8.GetString(val),
                    PlayId = pkv.Value.Key,
                };
            }

            BaseRepository.ToUiThread(onResult, ResultData<DeviceNowPlayItem>.Success(item!));
        }

        public void GetCurProgramContent(Action<ResultData<DeviceNowPlayItem>> onResult)
        {
            // Current and all content are treated alike: both report the single program stored as
            // current.
            GetAllProgramContent(onResult);
        }

        public void SetProgramContent(int id, string content, Action<ResultData<bool>> onResult)
        {
            // The content is saved both under its id and as the device's current program, so
            // GetAllProgramContent then returns the program set last; each call encodes its own
            // byte array.
            Program.DemoProgramDicHelper.AddJtProgram(this.DeviceModel.Sn, id, Encoding.UTF8.GetBytes(content));
            Program.DemoProgramDicHelper.AddCurrentJtProgram(this.DeviceModel.Sn, id, Encoding.UTF8.GetBytes(content));
            BaseRepository.ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        public void RemovePlaylist(int id, Action<ResultData<bool>> onResult)
        {
            Program.DemoProgramDicHelper.DeleteJtProgram(this.DeviceModel.Sn, id);
            // Mirrors SetProgramContent by clearing the id from both the program store and the
            // current-program store.
            Program.DemoProgramDicHelper.RemoveCurrentJtProgram(this.DeviceModel.Sn, id);
            BaseRepository.ToUiThread(onResult, ResultData<bool>.Success(true));
        }
    }
}
