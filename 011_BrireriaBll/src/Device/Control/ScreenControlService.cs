/*
 * Wraps a per-device screen-configuration repository behind one shared instance: SetDeviceModel
 * builds the repository for the chosen device, and the other calls forward to it with a result
 * callback. Module lists from the caller are turned into one ScreenConfigInfo before sending, both
 * for the full screen setup and for port rate settings. Resolution checking is also offered as a
 * Task by adapting the repository's callback. The repository sits in one field, so all callers
 * share the device set last, and calls made before any device is set do nothing.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Bll.Model.ScreenConfig;
using brireria.Core.Device;
using Brireria.Core.Device.Control.ScreenConfig;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System.Threading;
using System.Threading.Tasks;

namespace Brireria.Bll.Device.Control
{
    public class ScreenControlService
    {
        private static readonly ScreenControlService _instance = new ScreenControlService();
        /// <summary>
        /// Null until SetDeviceModel receives a non-null model; every forwarding method uses a
        /// null-conditional call, so until then requests are dropped and their callbacks are never
        /// invoked.
        /// </summary>
        private IScreenControlRepository _screenControlRepository; 
        private DeviceModel? _deviceModel;

        /// <summary>
        /// Remote folder that UploadFile joins to the file name by plain concatenation; the
        /// trailing slash here is the only separator added.
        /// </summary>
        public const string FILEPATHPRE = "/sdcard/nova/viplex_terminal/receive_card/";

        public static ScreenControlService Instance { get { return _instance; } }

        private ScreenControlService()
        {
        }

        /// <summary>
        /// A null model is ignored and leaves the previous device and repository in place;
        /// otherwise a new DeviceControlRepositories is built for the model and only its
        /// screen-control repository is kept, replacing the one all later calls use.
        /// </summary>
        public void SetDeviceModel(DeviceModel deviceModel)
        {
            if (deviceModel != null)
            {
                NLogHelper.LogInfo("配屏相关：" + deviceModel.AliasName);
                _deviceModel = deviceModel;
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _screenControlRepository = deviceControlRepositories.ScreenControlRepository;
            }
        }


        /// <summary>
        /// 设置映射状态
        /// </summary>
        /// <param name="state">true:开启映射 false:关闭映射</param>
        /// <param name="onResult">结果</param>
        public void SetMappingStatus(bool state, Action<ResultData<object>> onResult)
        {
            MappingInfo map = new MappingInfo();
            map.State = state;
            _screenControlRepository?.SetMappingStatus(map, onResult);
        }

        /// <summary>
        /// 获取接口连接模组的状态及接口信息   
        /// </summary>
        /// <param name="onResult">结果</param>
        public void GetLinkStates(Action<ResultData<List<Brireria.Core.Device.Control.ScreenConfig.Model.PortLinkInfo>>> onResult)
        {
            _screenControlRepository?.GetLinkStates(onResult);
        }


        /// <summary>
        /// 获取屏配置信息
        /// </summary>
        /// <param name="onResult">结果</param>
        public void GetScreenConfigInfo(Action<ResultData<Brireria.Core.Device.Control.ScreenConfig.Model.ScreenConfigInfo>> onResult)
        {
            _screenControlRepository?.GetScreenConfigInfo(onResult);
        }

        /// <summary>
        /// 设置配屏信息
        /// </summary>
        /// <param name="cabs">传入全部模组组成的列表</param>
        /// <param name="onResult">结果</param>
        public void SetScreenConfigInfo(List<CabnietData> cabs, Action<ResultData<Brireria.Core.Device.Control.ScreenConfig.Model.OverLoadInfo>> onResult, bool isCheckPortLoad = true)
        {
            // Converts the module list first and then sets IsCheckPortLoad, which is true when the
            // caller leaves it out.
            Brireria.Core.Device.Control.ScreenConfig.Model.ScreenConfigInfo screenConfigInfo = ConvertToScreenConfigInfo(cabs);
            screenConfigInfo.IsCheckPortLoad = isCheckPortLoad;
            _screenControlRepository?.SetScreenConfigInfo(screenConfigInfo, onResult);
        }

        /// <summary>
        /// Builds one ScreenInfo holding every module: XCount and YCount count the distinct
        /// LocationX and LocationY values, and PortNumber counts distinct port indexes other than
        /// 0xFE and 0xFF. For example, four modules at (0,0), (1,0), (0,1), (1,1) on ports 0, 0, 1
        /// and 0xFF give XCount 2, YCount 2 and PortNumber 2. An empty list gives zeros and no scan
        /// entries; a null list throws from DistinctBy.
        /// </summary>
        private Brireria.Core.Device.Control.ScreenConfig.Model.ScreenConfigInfo ConvertToScreenConfigInfo(List<CabnietData> cabs)
        {
            Brireria.Core.Device.Control.ScreenConfig.Model.ScreenConfigInfo configInfo = new ();
            Brireria.Core.Device.Control.ScreenConfig.Model.ScreenInfo screenInfo = new Brireria.Core.Device.Control.ScreenConfig.Model.ScreenInfo();
            int XCount = cabs.DistinctBy(r => r.LocationX).Count();
            int YCount = cabs.DistinctBy(r => r.LocationY).Count();
            screenInfo.XCount = XCount;
            screenInfo.YCount = YCount;
            // Modules with PortIndex 0xFE or 0xFF are left out of the port count only; they still
            // get a scan entry below.
            List<CabnietData> hasPorts = cabs.FindAll(r => r.PortIndex != (byte)0xFF && r.PortIndex != (byte)0xFE).ToList();
            screenInfo.PortNumber = hasPorts.DistinctBy(r => r.PortIndex).Count();
            foreach (CabnietData item in cabs)
            {
                // One scan entry per module in input order, with port index 0xFE or 0xFF written
                // as -1 and the other fields copied as they are.
                screenInfo.ScanInfos.Add(new ScanBoardInfo()
                {
                    ConnectIndex = item.ConnectIndex,
                    ColIndex = item.ColIndex,
                    RowIndex = item.RowIndex,
                    Height = item.Height,
                    Width = item.Width,
                    PortIndex = item.PortIndex == (byte)0xFE || item.PortIndex == (byte)0xFF ? -1 : item.PortIndex,
                    X = item.X,
                    Y = item.Y,
                    XInPort = item.XInPort,
                    YInPort = item.YInPort,
                });
            }
            // Only one screen is added to ScreenAttributes here.
            configInfo.ScreenAttributes.Add(screenInfo);

            return configInfo;
        }

        /// <summary>
        /// 获取首模组信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetFirstLinkScanBoardCardInfo(Action<ResultData<Brireria.Core.Device.Control.ScreenConfig.Model.ScanBoardSize>> onResult)
        {
            _screenControlRepository?.GetFirstLinkScanBoardCardInfo(onResult);
        }

        /// <summary>
        /// 配屏前备份网口速率
        /// </summary>
        /// <param name="portsInfo"></param>
        /// <param name="onResult"></param>
        public void SetBackupPortsInfo(Brireria.Core.Device.Control.ScreenConfig.Model.BackupPortsInfo portsInfo, Action<ResultData<object>> onResult)
        {
            _screenControlRepository?.SetBackupPortsInfo(portsInfo, onResult);
        }


        /// <summary>
        /// 设置网口速率
        /// </summary>
        /// <param name="cabs">传入全部模组组成的列表</param>
        /// <param name="onResult">结果</param>
        public void SetPortConfigInfo(List<CabnietData> cabs, Action<ResultData<object>> onResult)
        {
            // Same conversion as SetScreenConfigInfo, but IsCheckPortLoad is not set here.
            _screenControlRepository?.SetPortConfigInfo(ConvertToScreenConfigInfo(cabs), onResult);
        }

        /// <summary>
        /// 模组参数文件上传
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="localFilePath"></param>
        /// <param name="onResult"></param>
        public void UploadFile(string fileName, string localFilePath, Action<ResultData<brireria.Core.Device.Protocol.GatewayFilePath>> onResult)
        {
            // The local path is passed first and the remote path second, the remote one being
            // FILEPATHPRE followed directly by fileName.
            _screenControlRepository?.UploadFile(localFilePath, FILEPATHPRE + fileName, onResult);
        }

        /// <summary>
        /// 依据模组配置文件下发至硬件，使模组采用新配置。
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="onResult"></param>
        public void SetConfigFileInfo(Brireria.Core.Device.Control.ScreenConfig.Model.ScanBoardConfig configInfo, Action<ResultData<object>> onResult)
        {
            _screenControlRepository?.SetConfigFileInfo(configInfo, onResult);
        }

        /// <summary>
        /// 检测分辨率状态
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public async Task<ResultData<ResolutionCheckStatus>> CheckResolutionStatus(int width, int height)
        {
            // Awaits the static adapter with no cancellation token, so the task completes only
            // once the repository calls back.
            return await CheckResolutionStatusAsync(_screenControlRepository, width, height);
        }


        /// <summary>
        /// 上报配屏结束
        /// </summary>
        public void ReportScreenConfigFinished()
        {
            _screenControlRepository?.ReportScreenConfigFinished();
        }

        /// <summary>
        /// Adapts the repository's callback-based CheckResolutionStatus to a Task through a
        /// TaskCompletionSource. Cancelling the token marks the task cancelled; since every
        /// completion uses a Try method, the first outcome wins and later ones are ignored. With
        /// neither a callback nor cancellation, the task stays pending.
        /// </summary>
        public static Task<ResultData<ResolutionCheckStatus>> CheckResolutionStatusAsync(
      IScreenControlRepository instance,
      int width,
      int height,
      CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionSource<ResultData<ResolutionCheckStatus>>();

            // 注册取消回调
            cancellationToken.Register(() => tcs.TrySetCanceled());

            // 调用底层回调方法
            instance.CheckResolutionStatus(width, height, result =>
            {
                // A result that arrives after cancellation is discarded rather than reported.
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    return;
                }

                // A null result faults the task with InvalidOperationException instead of
                // completing it with null, so awaiting callers never receive a null ResultData.
                if (result == null)
                {
                    tcs.TrySetException(new InvalidOperationException("结果为空"));
                    return;
                }

                tcs.TrySetResult(result);
            });


            return tcs.Task;
        }

        /// <summary>
        /// 设置真实分辨率
        /// </summary>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="onResult">结果回调,可以根据code以及message判断设置的结果</param>
        public void SetRealScreenResolution(int width, int height, Action<ResultData<object>> onResult)
        {
            _screenControlRepository?.SetRealScreenResolution(width, height, onResult);
        }

        /// <summary>
        /// 获取真实分辨率
        /// </summary>
        /// <param name="onResult">结果回调</param>
        public void GetRealScreenResolution(Action<ResultData<ScreenSize>> onResult)
        {
            _screenControlRepository?.GetRealScreenResolution(onResult);
        }
    }
}
