using Newtonsoft.Json;

namespace Brireria.Bll.Model.Upgrade
{

    /// <summary>
    /// 升级状态
    /// </summary>
    public enum UpgradeState
    {
        /// <summary>
        /// 未开始
        /// </summary>
        NotStart,
        /// <summary>
        /// 等待文件下载状态 互斥状态之一
        /// </summary>
        Waiting,
        /// <summary>
        /// 文件下载中 互斥状态之一
        /// </summary>
        DownLoading,
        /// <summary>
        /// 文件下载失败 互斥状态之一
        /// </summary>
        DownLoadFailed,
        /// <summary>
        /// 设备文件下载中 互斥状态之一
        /// </summary>
        DeviceDownloading,
        /// <summary>
        /// 设备文件下载已失败 互斥状态之一
        /// </summary>
        DeviceDownloadFailed,
        /// <summary>
        /// 文件传输中 互斥状态之一
        /// </summary>
        Transferring,
        /// <summary>
        /// 文件传输失败 互斥状态之一
        /// </summary>
        TransferFailed,
        /// <summary>
        /// 升级中
        /// </summary>
        Upgrading,
        /// <summary>
        /// Ota升级中
        /// </summary>
        OtaUpgrading,
        /// <summary>
        /// 发送升级指令失败 互斥状态之一
        /// </summary>
        SendUpgradeCommandFailed,
        /// <summary>
        /// 发送OTA升级指令失败 互斥状态之一
        /// </summary>
        SendOtaUpgradeCommandFailed,
        /// <summary>
        /// 获取OTA升级状态失败
        /// </summary>
        GetOTAUpgradeStateFailed,
        /// <summary>
        /// 设备正在重启
        /// </summary>
        Restarting,
        /// <summary>
        /// 升级失败 互斥状态之一
        /// </summary>
        UpgradeFailed,
        /// <summary>
        /// 升级完成 互斥状态之一
        /// </summary>
        UpgradeSuccessed,
        /// <summary>
        /// 未知失败 互斥状态之一
        /// </summary>
        UnknownFailed,
        /// <summary>
        /// 上传文件开始 已弃用
        /// </summary>
        Started,
        /// <summary>
        /// 上传文件完成 已弃用
        /// </summary>
        TransferCompleted,
        /// <summary>
        /// 升级失败
        /// 1:升级(或已升级的设备)，前端需提示用户 2:流转端返回失败时报错信息，前端需提示用户
        /// </summary>
        FailUpgrading
    }


    /// <summary>
    /// 判断是否可以升级时的操作结果。
    /// </summary>
    public enum CheckIsCanUpgradeResult
    {
        /// <summary>
        /// 可以升级
        /// </summary>
        Can,
        /// <summary>
        /// 设备产品型号与升级文件中的机型型号不匹配
        /// </summary>
        ProductNotSupported,
        /// <summary>
        /// 当前播放器版本低于bug修复列表最后一项的播放器版本
        /// </summary>
        VersionLower,
        /// <summary>
        /// 升级可行性验证错误 升级失败原因
        /// </summary>
        FeasibilityVerificationError,
        /// <summary>
        /// 投放或播放内存或存储空间不足
        /// </summary>
        InsufficientStorageSpace,
        /// <summary>
        /// 空 不可升级
        /// </summary>
        None,
        /// <summary>
        /// 已是最新版本
        /// </summary>
        AlreadyLatest,
        /// <summary>
        /// 需先升级过渡版本
        /// </summary>
        NeedUpgradeTransitionalVersion
    }



    /// <summary>
    /// 下载类型
    /// </summary>
    public enum DownloadType
    {
        /// <summary>
        /// 下载中
        /// </summary>
        Transferring,
        /// <summary>
        /// 下载失败
        /// </summary>
        Failed,
        /// <summary>
        /// 下载成功
        /// </summary>
        Success
    }
}
