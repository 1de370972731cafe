/*
 * Serves fixed screen-configuration answers for a device without touching hardware. Every setter
 * reports success at once, and every getter builds a canned object. Each result goes to the
 * caller's onResult through the base class's ToUiThread rather than being returned. Only
 * GetLinkStates depends on the device: it chooses a port count from DeviceModel's type checks and
 * product name and hands it to GetPorts, which builds the list. The canned screen layout and scan
 * board size agree on one 128 by 64 board, so callers reading either one see matching dimensions.
 */
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.ScreenConfig
{
    public class DemoScreenControlRepository : BaseRepository, IScreenControlRepository
    {
        /// <summary>
        /// The constructor is protected internal, so instances come from code in the same assembly
        /// or from subclasses; BaseRepository keeps the model for GetLinkStates and GetPorts.
        /// </summary>
        protected internal DemoScreenControlRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void SetMappingStatus(MappingInfo state, Action<ResultData<object>> onResult)
        {
            ToUiThread(onResult, ResultData<object>.Success());
        }

        /// <summary>
        /// Picks a port count by checks in order, the first match winning: IsTuDevice with a
        /// product name starting TU4 or TV4 gives 20, any other IsTuDevice gives 6, IsTbDevice
        /// starting T60 or TB60 gives 4, any other IsTbDevice gives 2, and everything else gives 1.
        /// Spaces are removed before the prefix test, so "TU 4" matches as "TU4", but the test is
        /// case sensitive, so "tu4" falls through to 6.
        /// </summary>
        public void GetLinkStates(Action<ResultData<List<PortLinkInfo>>> onResult)
        {
            if (DeviceModel.IsTuDevice())
            {
                if (DeviceModel.ProductName.Replace(" ", "").StartsWith("TU4") || DeviceModel.ProductName.Replace(" ", "").StartsWith("TV4"))
                {
                    GetPorts(onResult, 20);
                    return;
                }
            }

            if (DeviceModel.IsTuDevice())
            {
                GetPorts(onResult, 6);
                return;
            }

            if (DeviceModel.IsTbDevice())
            {
                if (DeviceModel.ProductName.Replace(" ", "").StartsWith("T60") || DeviceModel.ProductName.Replace(" ", "").StartsWith("TB60"))
                {
                    GetPorts(onResult, 4);
                    return;
                }
            }

            if (DeviceModel.IsTbDevice())
            {
                GetPorts(onResult, 2);
                return;
            }
            GetPorts(onResult, 1);
        }

        /// <summary>
        /// Builds portCount entries indexed 0 to portCount-1, all with Status 1 and IsMasterPort
        /// true, and only port 0 gets LoadRate 1. For portCount 2 the list is port 0 with LoadRate
        /// 1 and port 1 with LoadRate 0; a portCount of 0 yields an empty list.
        /// </summary>
        private void GetPorts(Action<ResultData<List<PortLinkInfo>>> onResult, int portCount)
        {
            List<PortLinkInfo> ports = new List<PortLinkInfo>();
            for (int i = 0; i < portCount; i++)
            {
                PortLinkInfo portLinkInfo = new PortLinkInfo() { PortIndex = i, Status = 1, IsMasterPort = true, BelongPort = 0, LoadRate = 0, Type = 0 };
                ports.Add(portLinkInfo);
                if (i == 0)
                {
                    ports[0].LoadRate = 1;
                }
            }
            // The device serial number goes in as the fourth Success argument, next to the list.
            ToUiThread(onResult, ResultData<List<PortLinkInfo>>.Success(ports, null, null, DeviceModel.Sn));
          }

        /// <summary>
        /// Returns one screen made of a single 1 by 1 grid of scan boards on port 0, whose one
        /// board is 128 wide and 64 high, matching GetFirstLinkScanBoardCardInfo.
        /// </summary>
        public void GetScreenConfigInfo(Action<ResultData<ScreenConfigInfo>> onResult)
        {
            ScreenConfigInfo screenConfigInfo = new ScreenConfigInfo()
            {
                ScreenAttributes = new List<ScreenInfo>()
                {
                    new ScreenInfo()
                    {
                        ID = 1,
                        ScreenSource = 2,
                        ScreenType = 1,
                        XCount = 1,
                        YCount = 1,
                        XOffset = 0,
                        YOffset = 0,
                        PortNumber = 0,
                        Orders = new int[1],
                        ScanInfos = new List<ScanBoardInfo>()
                        {
                            new ScanBoardInfo() { PortIndex = 0, ConnectIndex = 0, ColIndex = 0, RowIndex = 0, Height = 64, Width = 128, X = 1, Y = 1, XInPort = 0 }
                        }
                    }
                }
            };
            ToUiThread(onResult, ResultData<ScreenConfigInfo>.Success(screenConfigInfo));
        }

        public void SetScreenConfigInfo(ScreenConfigInfo screenConfgInfo, Action<ResultData<OverLoadInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<OverLoadInfo>.Success(new OverLoadInfo()));
        }

        public void GetFirstLinkScanBoardCardInfo(Action<ResultData<ScanBoardSize>> onResult)
        {
            ToUiThread(onResult, ResultData<ScanBoardSize>.Success(new()
            {
                Width = 128,
                Height = 64
            }));
        }

        public void SetBackupPortsInfo(BackupPortsInfo portsInfo, Action<ResultData<object>> onResult)
        {
            ToUiThread(onResult, ResultData<object>.Success());
        }

        public void SetPortConfigInfo(ScreenConfigInfo screenConfgInfo, Action<ResultData<object>> onResult)
        {
            ToUiThread(onResult, ResultData<object>.Success());

        }

        /// <summary>
        /// Reports success with an empty GatewayFilePath; no file is read or sent, and the progress
        /// callback is never invoked.
        /// </summary>
        public void UploadFile(string localPath, string romatePath, Action<ResultData<brireria.Core.Device.Protocol.GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            ToUiThread(onResult, ResultData<brireria.Core.Device.Protocol.GatewayFilePath>.Success(new brireria.Core.Device.Protocol.GatewayFilePath()));
        }

        private void defaultHttpProgressCallback(long totalBytes, long bytesTransferred)
        {

        }

        public void SetConfigFileInfo(ScanBoardConfig configInfo, Action<ResultData<object>> onResult)
        {
            ToUiThread(onResult, ResultData<object>.Success());
        }

        public void CheckResolutionStatus(int width, int height, Action<ResultData<ResolutionCheckStatus>> onResult)
        {
            // Status 1 is what every demo resolution check reports, whatever width and height are
            // given.
            ToUiThread(onResult, ResultData<ResolutionCheckStatus>.Success(new ResolutionCheckStatus() { status = 1 }));
        }

        public void ReportScreenConfigFinished()
        {
        }

        public void SetRealScreenResolution(int width, int height, Action<ResultData<object>> onResult)
        {
            ToUiThread(onResult, ResultData<object>.Success());
        }

        public void GetRealScreenResolution(Action<ResultData<ScreenSize>> onResult)
        {
            ToUiThread(onResult, ResultData<ScreenSize>.Success());
        }
    }
}
