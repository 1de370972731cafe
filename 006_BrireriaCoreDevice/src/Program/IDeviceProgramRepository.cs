using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Model.Publish;
using Brireria.Core.Device.Program.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Program
{
    /// <summary>
    /// 节目功能相关仓储类
    /// </summary>
    public interface IDeviceProgramRepository
    {
        /// <summary>
        /// 获取设备播放列表节目数据
        /// </summary>
        /// <param name="onResult"></param>
        public void GetDeviceProgramList(Action<ResultData<DevicePlayListData>> onResult, Dictionary<string, string> paramInfo);

        /// <summary>
        /// 发布方案
        /// </summary>
        public Task<ResultData<ProgramInfo>> PutPlaySolution();

        /// <summary>
        /// 播放方案确认
        /// </summary>
        public Task<ResultData<ProgramInfo>> GetPlayState();

        /// <summary>
        /// 获取某个节目的NOVA协议播放列表对应的数量
        /// </summary>
        /// <param name="onResult"></param>
        /// <param name="request"></param>
        public void GetDeviceProgramCounts(Action<ResultData<ProgramCountInfo>> onResult, DeviceProgramCountRequest request);

        /// <summary>
        /// 当前节目详细信息
        /// </summary>
        /// <param name="programId"></param>
        public ResultData<ProgramInfoData> GetProgramDetailed(string programId);

        /// <summary>
        /// This call is synchronous and generic; T must be a class so the result can hold null when
        /// nothing is parsed.
        /// </summary>
        public ResultData<T> GetJsonFile<T>(string remotePath, string folder) where T : class;
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public ResultData<GatewayFilePath> DownloadFile(string remotePath, string localPath,
            HttpProgressCallback httpProgressCallback = null);

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="deleteList"></param>
        /// <param name="onSuccess"></param>
        void Delete(SolutionListData deleteList, Action<ResultData<object>> onSuccess);

        /// <summary>
        /// 删除全部节目
        /// </summary>
        /// <param name="onSuccess"></param>
        void DeleteAllMedia(Action<ResultData<object>> onSuccess);

        /// <summary>
        /// 删除全部节目（不包含正在播放的）
        /// </summary>
        /// <param name="onSuccess"></param>
        void DeleteAllMediaNotContainPlay(Action<ResultData<object>> onSuccess);
    }
}
