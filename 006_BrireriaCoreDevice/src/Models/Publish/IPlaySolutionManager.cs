using Brireria.Base.Network.Tcp;
using Brireria.Core.Device.Model.Data;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using System;
using System.Collections.Generic;

namespace Brireria.Core.Device.Models.Publish
{
    /// <summary>
    /// Every call returns an IRequest handle, and results arrive only through onSuccess or onError.
    /// </summary>
    interface IPlaySolutionManager
    {
        /// <summary>
        /// 获取设备所有方案描述
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest GetAllPlaySolutionDiscriptions(string sn, Action<ResultData<List<SolutionDiscription>>> onSuccess, Action<ResultData<object>> onError, object obj = null, string ip = "", int port = 0, string token = "");

        /// <summary>
        /// 开始播放
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="identifier">播放指定的方案（默认-name）</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest StartPlay(string sn, string identifier, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, object obj, string ip = "", int port = 0, string token = "");

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="identifier">播放指定的方案（默认-name）</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest PausePlay(string sn, string identifier, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, object obj = null, string ip = "", int port = 0, string token = "");

        /// <summary>
        /// 继续播放
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="identifier">播放指定的方案（默认-name）</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest ResumePlay(string sn, string identifier, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, object obj = null, string ip = "", int port = 0, string token = "");

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="identifier">播放指定的方案（默认-name）</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="ip">
        ///  设备ip
        /// </param>
        /// <param name="port">
        /// 端口
        /// </param>
        /// <param name="token">
        /// token
        /// </param> 
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest StopPlay(string sn, string identifier, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, string ip, int port, string token, object obj = null);

        /// <summary>
        /// 发布方案步骤1：节目覆盖检查/上传节目信息文件
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="pulishInfos">节目信息</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest StartTransfer(string sn, PreloadInformation pulishInfos, Action<ResultData<CheckTransferResult>> onSuccess, Action<ResultData<object>> onError, object obj = null, string ip = "", int port = 0, string token = "");

        /// <summary>
        /// 发布方案步骤2：发布方案确认处理结果
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="confirmInfo">确认信息</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest EndTransfer(string sn, ConfirmInformation confirmInfo, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, object obj = null, string ip = "", int port = 0, string token = "");

        /// <summary>
        /// 发布方案错误
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest ErrorTransfer(string sn, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, object obj = null);

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="deleteList">待删除方案列表</param>
        /// <param name="onSuccess">成功回调</param>
        /// <param name="onError">失败回调</param>
        /// <param name="obj">其他传输参数(json类型，方便添加字段)</param>
        IRequest Delete(string sn, List<BaseSolutionDiscription> deleteList, Action<ResultData<object>> onSuccess, Action<ResultData<object>> onError, object obj = null);
    }
}
