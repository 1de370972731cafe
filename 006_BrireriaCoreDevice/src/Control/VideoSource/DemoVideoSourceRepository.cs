/*
 * Answers the video source repository interface with values fixed in the code. Getters build
 * constant objects or parse one of four embedded JSON strings, and each setter, SwitchSource
 * included, reports its own argument back as a success. Callback methods pass their result and
 * callback to the inherited ToUiThread, while the one async method returns an already completed
 * task. No state is kept between calls, so a value given to a setter never shows up in a later
 * getter. The only branching is in GetALLVideoSourceInfo, which picks a source list from the
 * device model's family checks and product name.
 */
using Brireria.Base.Utils.Helper;
using Helper = Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace brireria.Core.Device.Control.VideoSource
{
    /// <summary>
    /// VideoSourceRepositoryFactory builds this class for any DeviceModel whose DeviceType is
    /// VirtualDevice, before the HTTPS port check that the real repository needs.
    /// </summary>
    public class DemoVideoSourceRepository : BaseRepository, IVideoSourceRepository
    {
        #region 私有变量

        /// <summary>
        /// Parsed by GetSupportedResolution. It holds 26 entries in the form 1280x720p-60: the same
        /// 13 sizes listed once ending in -60 and once ending in -50.
        /// </summary>
        private const string JTVideoSourceJsonString = "{\"result\":[{\"value\":\"1280x720p-60\"},{\"value\":\"1920x1080p-60\"},{\"value\":\"1920x1196p-60\"},{\"value\":\"1088x1920p-60\"},{\"value\":\"1216x1600p-60\"},{\"value\":\"1360x1600p-60\"},{\"value\":\"1600x1400p-60\"},{\"value\":\"1728x1280p-60\"},{\"value\":\"960x2048p-60\"},{\"value\":\"1800x1200p-60\"},{\"value\":\"2048x1080p-60\"},{\"value\":\"1080x2048p-60\"},{\"value\":\"480x2048p-60\"},{\"value\":\"1920x1080p-50\"},{\"value\":\"1280x720p-50\"},{\"value\":\"1920x1196p-50\"},{\"value\":\"1088x1920p-50\"},{\"value\":\"1216x1600p-50\"},{\"value\":\"1360x1600p-50\"},{\"value\":\"1600x1400p-50\"},{\"value\":\"1728x1280p-50\"},{\"value\":\"960x2048p-50\"},{\"value\":\"1800x1200p-50\"},{\"value\":\"2048x1080p-50\"},{\"value\":\"1080x2048p-50\"},{\"value\":\"480x2048p-50\"}]}";
        /// <summary>
        /// Source list for Tb devices. It has two sources numbered 0 and 1, and currentSource is 0.
        /// Source 0 is the only one with linkStatus and isInternalSource true. Its hdmiInfo allows
        /// widths and heights down to 512, while source 1 starts at 800x600.
        /// </summary>
        private const string TbVideoSourceJsonString = "{\"currentSource\":0,\"videoSourceList\":[{\"sourceNum\":0,\"name\":\"Android\",\"linkStatus\":true,\"height\":1080,\"width\":1900,\"rate\":60.0,\"parentId\":-1,\"sourceDepth\":-1,\"HDRMode\":-1,\"colorSpace\":-1,\"supportResolutions\":[{\"fps\":[50,60],\"height\":480,\"width\":720},{\"fps\":[50,60],\"height\":720,\"width\":1280},{\"fps\":[50,60],\"height\":4096,\"width\":400},{\"fps\":[50,60],\"height\":1600,\"width\":1216},{\"fps\":[50,60],\"height\":2048,\"width\":960},{\"fps\":[50,60],\"height\":4096,\"width\":480},{\"fps\":[50,60],\"height\":1080,\"width\":1920},{\"fps\":[50,60],\"height\":1920,\"width\":1088},{\"fps\":[50,60],\"height\":512,\"width\":4096},{\"fps\":[50,60],\"height\":936,\"width\":2288},{\"fps\":[50,60],\"height\":1600,\"width\":1360},{\"fps\":[50,60],\"height\":880,\"width\":2480},{\"fps\":[50,60],\"height\":832,\"width\":2640},{\"fps\":[50,60],\"height\":1280,\"width\":1728},{\"fps\":[50,60],\"height\":1400,\"width\":1600},{\"fps\":[50,60],\"height\":960,\"width\":2400},{\"fps\":[50,60],\"height\":1200,\"width\":1920},{\"fps\":[60],\"height\":1080,\"width\":1900},{\"fps\":[50],\"height\":768,\"width\":3072}],\"sourceFPS\":[60.0],\"hdmiInfo\":{\"load\":2300000,\"bandWidth\":0,\"load50FPS\":0,\"pixelUpperLimit\":153,\"minWidth\":512,\"maxWidth\":4096,\"minHeight\":512,\"maxHeight\":4096,\"algorithmType\":\"cvt_rb\",\"type\":\"HDMI1.3\"},\"supportCustomResolution\":true,\"isInternalSource\":true},{\"sourceNum\":1,\"name\":\"HDMI 1\",\"linkStatus\":false,\"height\":1080,\"width\":1920,\"rate\":0.0,\"parentId\":-1,\"sourceDepth\":255,\"HDRMode\":-1,\"colorSpace\":-1,\"supportResolutions\":[{\"fps\":[60],\"height\":1080,\"width\":2048},{\"fps\":[60],\"height\":1080,\"width\":1920},{\"fps\":[60],\"height\":1050,\"width\":1680},{\"fps\":[60],\"height\":1200,\"width\":1600},{\"fps\":[60],\"height\":900,\"width\":1600},{\"fps\":[60],\"height\":900,\"width\":1440},{\"fps\":[60],\"height\":1024,\"width\":1364},{\"fps\":[60],\"height\":1024,\"width\":1280},{\"fps\":[60],\"height\":800,\"width\":1280},{\"fps\":[60],\"height\":720,\"width\":1280},{\"fps\":[60],\"height\":864,\"width\":1152},{\"fps\":[60],\"height\":768,\"width\":1024},{\"fps\":[60],\"height\":600,\"width\":800}],\"sourceFPS\":[60.0],\"hdmiInfo\":{\"load\":2300000,\"bandWidth\":0,\"load50FPS\":0,\"pixelUpperLimit\":153,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvt_rb\",\"type\":\"HDMI1.3\"},\"supportCustomResolution\":true,\"isInternalSource\":false}],\"message\":\"\"}";
        /// <summary>
        /// Source list for Tu devices whose name does not start with TU4 or TV4. currentSource is
        /// 1, and the entries carry sourceNum 1, 3, 2 in that order, so list position and sourceNum
        /// differ. Both external sources report 0x0 at rate 0.0 with linkStatus false.
        /// </summary>
        private const string TU2KVideoSourceJsonString = "{\"currentSource\":1,\"videoSourceList\":[{\"sourceNum\":1,\"name\":\"Android\",\"linkStatus\":true,\"height\":1080,\"width\":1500,\"rate\":60.0,\"parentId\":-1,\"sourceDepth\":8,\"HDRMode\":0,\"colorSpace\":0,\"supportResolutions\":[{\"fps\":[60],\"height\":480,\"width\":720},{\"fps\":[60],\"height\":720,\"width\":1280},{\"fps\":[60],\"height\":4096,\"width\":400},{\"fps\":[60],\"height\":1600,\"width\":1216},{\"fps\":[60],\"height\":2048,\"width\":960},{\"fps\":[60],\"height\":4096,\"width\":480},{\"fps\":[60],\"height\":1920,\"width\":1088},{\"fps\":[60],\"height\":936,\"width\":2288},{\"fps\":[60],\"height\":1600,\"width\":1360},{\"fps\":[60],\"height\":880,\"width\":2480},{\"fps\":[60],\"height\":832,\"width\":2640},{\"fps\":[60],\"height\":1280,\"width\":1728},{\"fps\":[60],\"height\":1400,\"width\":1600},{\"fps\":[60],\"height\":960,\"width\":2400},{\"fps\":[60],\"height\":1200,\"width\":1920},{\"fps\":[60],\"height\":1170,\"width\":2080},{\"fps\":[60],\"height\":2080,\"width\":1170},{\"fps\":[60],\"height\":1600,\"width\":1600},{\"fps\":[60],\"height\":1080,\"width\":2560},{\"fps\":[60],\"height\":1440,\"width\":1920},{\"fps\":[60],\"height\":1920,\"width\":1440},{\"fps\":[60],\"height\":1080,\"width\":2688},{\"fps\":[60],\"height\":1080,\"width\":1500},{\"fps\":[60],\"height\":1080,\"width\":1920}],\"sourceFPS\":[60.0],\"hdmiInfo\":{\"load\":3900000,\"bandWidth\":2880000,\"load50FPS\":0,\"pixelUpperLimit\":200,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-rk\",\"type\":\"HDMI1.3\"},\"supportCustomResolution\":true,\"isInternalSource\":true,\"edidInfo\":{\"width\":1920,\"height\":1080,\"rate\":60.0}},{\"sourceNum\":3,\"name\":\"HDMI 1\",\"linkStatus\":false,\"height\":0,\"width\":0,\"rate\":0.0,\"parentId\":-1,\"sourceDepth\":8,\"HDRMode\":-1,\"colorSpace\":0,\"supportResolutions\":[{\"fps\":[30,50,60],\"height\":1200,\"width\":1920},{\"fps\":[30,50,60],\"height\":1080,\"width\":1920},{\"fps\":[30,50,60],\"height\":1200,\"width\":1600},{\"fps\":[30,50,60],\"height\":1536,\"width\":1536},{\"fps\":[30,50,60],\"height\":900,\"width\":1440},{\"fps\":[30,50,60],\"height\":768,\"width\":1366},{\"fps\":[30,50,60],\"height\":720,\"width\":1280},{\"fps\":[30,50,60],\"height\":768,\"width\":1024}],\"sourceFPS\":[30.0,50.0,60.0],\"hdmiInfo\":{\"load\":2880000,\"bandWidth\":2880000,\"load50FPS\":2880000,\"pixelUpperLimit\":200,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-rk\",\"type\":\"HDMI1.3\"},\"supportCustomResolution\":true,\"isInternalSource\":false,\"edidInfo\":{\"width\":1600,\"height\":1200,\"rate\":60.0}},{\"sourceNum\":2,\"name\":\"HDMI 2\",\"linkStatus\":false,\"height\":0,\"width\":0,\"rate\":0.0,\"parentId\":-1,\"sourceDepth\":-1,\"HDRMode\":-1,\"colorSpace\":-1,\"supportResolutions\":[{\"fps\":[30,50,60],\"height\":1200,\"width\":1920},{\"fps\":[30,50,60],\"height\":1080,\"width\":1920},{\"fps\":[30,50,60],\"height\":1200,\"width\":1600},{\"fps\":[30,50,60],\"height\":1536,\"width\":1536},{\"fps\":[30,50,60],\"height\":900,\"width\":1440},{\"fps\":[30,50,60],\"height\":768,\"width\":1366},{\"fps\":[30,50,60],\"height\":720,\"width\":1280},{\"fps\":[30,50,60],\"height\":768,\"width\":1024}],\"sourceFPS\":[30.0,50.0,60.0],\"hdmiInfo\":{\"load\":2880000,\"bandWidth\":2880000,\"load50FPS\":2880000,\"pixelUpperLimit\":200,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-rk\",\"type\":\"HDMI1.3\"},\"supportCustomResolution\":true,\"isInternalSource\":false,\"edidInfo\":{\"width\":1024,\"height\":768,\"rate\":60.0}}],\"message\":\"\"}";
        /// <summary>
        /// Source list for TU4 and TV4 names. It has four sources numbered 1 to 4 in list order,
        /// and currentSource is 1. The internal source offers a single 3840x2160 entry whose fps
        /// list is [0]. Only sourceNum 2 has parentId 1 and supportCustomResolution false.
        /// </summary>
        private const string Tu4KVideoSourceJsonString = "{\"currentSource\":1,\"videoSourceList\":[{\"sourceNum\":1,\"name\":\"Android\",\"linkStatus\":true,\"height\":2160,\"width\":3840,\"rate\":60.0,\"parentId\":-1,\"sourceDepth\":0,\"HDRMode\":0,\"colorSpace\":0,\"supportResolutions\":[{\"fps\":[0],\"height\":2160,\"width\":3840}],\"sourceFPS\":[60.0],\"hdmiInfo\":{\"load\":13000000,\"bandWidth\":8847360,\"load50FPS\":0,\"pixelUpperLimit\":594,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-aml\",\"type\":\"HDMI2.0\"},\"supportCustomResolution\":true,\"isInternalSource\":true,\"edidInfo\":{\"width\":1920,\"height\":1080,\"rate\":60.0}},{\"sourceNum\":2,\"name\":\"HDMI 1\",\"linkStatus\":false,\"height\":0,\"width\":0,\"rate\":0.0,\"parentId\":1,\"sourceDepth\":255,\"HDRMode\":255,\"colorSpace\":255,\"supportResolutions\":[{\"fps\":[30,50,60],\"height\":2160,\"width\":3840},{\"fps\":[30,50,60],\"height\":1080,\"width\":3840},{\"fps\":[30,50,60],\"height\":1600,\"width\":2560},{\"fps\":[30,50,60],\"height\":1400,\"width\":2560},{\"fps\":[30,50,60],\"height\":1080,\"width\":2560},{\"fps\":[30,50,60],\"height\":1200,\"width\":1920},{\"fps\":[30,50,60],\"height\":1080,\"width\":1920},{\"fps\":[30,50,60],\"height\":1200,\"width\":1600},{\"fps\":[30,50,60],\"height\":1536,\"width\":1536},{\"fps\":[30,50,60],\"height\":900,\"width\":1440},{\"fps\":[30,50,60],\"height\":768,\"width\":1366},{\"fps\":[30,50,60],\"height\":1024,\"width\":1280},{\"fps\":[30,50,60],\"height\":720,\"width\":1280},{\"fps\":[30,50,60],\"height\":768,\"width\":1024}],\"sourceFPS\":[30.0,50.0,60.0],\"hdmiInfo\":{\"load\":8850000,\"bandWidth\":8847360,\"load50FPS\":8850000,\"pixelUpperLimit\":594,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-aml\",\"type\":\"HDMI2.0\"},\"supportCustomResolution\":false,\"isInternalSource\":false,\"edidInfo\":{\"width\":1920,\"height\":1080,\"rate\":60.0}},{\"sourceNum\":3,\"name\":\"HDMI 2\",\"linkStatus\":false,\"height\":0,\"width\":0,\"rate\":0.0,\"parentId\":-1,\"sourceDepth\":255,\"HDRMode\":255,\"colorSpace\":255,\"supportResolutions\":[{\"fps\":[30,50,60],\"height\":2160,\"width\":3840},{\"fps\":[30,50,60],\"height\":1080,\"width\":3840},{\"fps\":[30,50,60],\"height\":1600,\"width\":2560},{\"fps\":[30,50,60],\"height\":1400,\"width\":2560},{\"fps\":[30,50,60],\"height\":1080,\"width\":2560},{\"fps\":[30,50,60],\"height\":1200,\"width\":1920},{\"fps\":[30,50,60],\"height\":1080,\"width\":1920},{\"fps\":[30,50,60],\"height\":1200,\"width\":1600},{\"fps\":[30,50,60],\"height\":1536,\"width\":1536},{\"fps\":[30,50,60],\"height\":900,\"width\":1440},{\"fps\":[30,50,60],\"height\":768,\"width\":1366},{\"fps\":[30,50,60],\"height\":1024,\"width\":1280},{\"fps\":[30,50,60],\"height\":720,\"width\":1280},{\"fps\":[30,50,60],\"height\":768,\"width\":1024}],\"sourceFPS\":[30.0,50.0,60.0],\"hdmiInfo\":{\"load\":8850000,\"bandWidth\":8847360,\"load50FPS\":8850000,\"pixelUpperLimit\":594,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-aml\",\"type\":\"HDMI2.0\"},\"supportCustomResolution\":true,\"isInternalSource\":false,\"edidInfo\":{\"width\":1920,\"height\":1080,\"rate\":60.0}},{\"sourceNum\":4,\"name\":\"HDMI 3\",\"linkStatus\":false,\"height\":0,\"width\":0,\"rate\":0.0,\"parentId\":-1,\"sourceDepth\":255,\"HDRMode\":255,\"colorSpace\":255,\"supportResolutions\":[{\"fps\":[30,50,60],\"height\":1200,\"width\":1920},{\"fps\":[30,50,60],\"height\":1080,\"width\":1920},{\"fps\":[30,50,60],\"height\":1200,\"width\":1600},{\"fps\":[30,50,60],\"height\":1536,\"width\":1536},{\"fps\":[30,50,60],\"height\":900,\"width\":1440},{\"fps\":[30,50,60],\"height\":768,\"width\":1366},{\"fps\":[30,50,60],\"height\":720,\"width\":1280},{\"fps\":[30,50,60],\"height\":768,\"width\":1024}],\"sourceFPS\":[30.0,50.0,60.0],\"hdmiInfo\":{\"load\":8850000,\"bandWidth\":8847360,\"load50FPS\":8850000,\"pixelUpperLimit\":165,\"minWidth\":800,\"maxWidth\":4096,\"minHeight\":600,\"maxHeight\":4096,\"algorithmType\":\"cvtrb-aml\",\"type\":\"HDMI1.3\"},\"supportCustomResolution\":true,\"isInternalSource\":false,\"edidInfo\":{\"width\":1920,\"height\":1080,\"rate\":60.0}}],\"message\":\"\"}";
        #endregion
        /// <summary>
        /// Only forwards the device model to BaseRepository. No other setup is done, so every
        /// method can be called right after construction.
        /// </summary>
        public DemoVideoSourceRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// 获取支持的输出视频分辨率列表
        /// </summary>
        public void GetSupportedResolution(Action<ResultData<ResolutionResult>> onResult)
        {
            // The JSON is parsed again on each call rather than cached. The result is handed
            // straight to the caller.
            var videoCondition = Helper.iJsonConvert.DeserializeObject<ResolutionResult>(JTVideoSourceJsonString);
            // If the parse yields null, the caller still receives a success that carries a
            // one-entry list, never null data.
            ToUiThread(onResult, ResultData<ResolutionResult>.Success(videoCondition ?? new ResolutionResult()
            {
                Resolutions = new List<ResolutionRatio>()
                {
                    new ResolutionRatio()
                    {
                        // This fallback entry is the same string GetResolution reports as current,
                        // so the current value always appears in the supported list.
                        Resolution = "1920x1080p-60",
                    }
                },
            }));
        }

        /// <summary>
        /// 获取输出视频分辨率
        /// </summary>
        public void GetResolution(Action<ResultData<ResolutionRatio>> onResult)
        {
            // Always reports 1920x1080p-60, whatever SetResolution or SetCustomResolution was last
            // given, because neither setter stores anything.
            ToUiThread(onResult, ResultData<ResolutionRatio>.Success(new ResolutionRatio()
            {
                Resolution = "1920x1080p-60",
            }));
        }

        /// <summary>
        /// 获取EDID配置
        /// </summary>
        public void GetEDIDConfig(Action<ResultData<EDIDConfig>> onResult)
        {
            // Fixed at 1920x1080 and 60 for sourceIndex 1. SetEDIDConfig does not change what this
            // returns.
            ToUiThread(onResult, ResultData<EDIDConfig>.Success(new EDIDConfig()
            {
                EDIDHeight = 1080,
                EDIDWidth = 1920,
                FieldRate = 60,
                sourceIndex = 1,
            }));
        }

        /// <summary>
        /// 获取HDMI闲时策略
        /// </summary>
        public void GetHDMIConfig(Action<ResultData<VideoSourceConfigData>> onResult)
        {
            // Returns a VIDEO_CONTROL config with video source 0, zero offsets, scaling on and a
            // single condition. The config passed to SetHDMIConfig is not kept, so this result
            // never changes.
            ToUiThread(onResult, ResultData<VideoSourceConfigData>.Success(new VideoSourceConfigData()
            {
                Type = "VIDEO_CONTROL",
                Source = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal),
                AdjustMode = 0,
                VideoSource = 0,
                IsScale = true,
                OffsetX = 0,
                OffsetY = 0,
                Conditions = new List<Condition>()
                {
                    new Condition()
                    {
                        // Six-field cron expression in which every field matches any value. The
                        // trailing ? leaves the day-of-week field unspecified.
                        Cron = "* * * * * ?",
                    }
                }
            }));
        }

        /// <summary>
        /// 设置HDMI闲时策略
        /// </summary>
        public void SetHDMIConfig(VideoSourceConfigData config, Action<ResultData<VideoSourceConfigData>> onResult)
        {
            // Reports success with the same config object it received. Nothing is validated, and a
            // null config comes back as a success carrying null.
            ToUiThread(onResult, ResultData<VideoSourceConfigData>.Success(config));
        }

        /// <summary>
        /// 设置输出视频分辨率
        /// </summary>
        public void SetResolution(ResulutionData resolutionData, Action<ResultData<ResulutionData>> onResult)
        {
            // Echoes the request as applied without checking the resolution string. GetResolution
            // keeps returning its fixed value afterwards.
            ToUiThread(onResult, ResultData<ResulutionData>.Success(resolutionData));
        }

        /// <summary>
        /// 设置输出视频自定义分辨率
        /// </summary>
        public void SetCustomResolution(CustomResolution resolutionData, Action<ResultData<CustomResolution>> onResult)
        {
            // Custom sizes are not checked against the min and max limits in the source lists'
            // hdmiInfo. Any values come back unchanged as a success.
            ToUiThread(onResult, ResultData<CustomResolution>.Success(resolutionData));
        }

        /// <summary>
        /// 输出视频自定义设置
        /// </summary>
        public void SetRecCustomResolution(RecCustomResolution resolutionData, Action<ResultData<RecCustomResolution>> onResult)
        {
            // Same echo behaviour as SetCustomResolution, for the RecCustomResolution model.
            ToUiThread(onResult, ResultData<RecCustomResolution>.Success(resolutionData));
        }

        /// <summary>
        /// 设置EDID
        /// </summary>
        public void SetEDIDConfig(EDIDConfig model, Action<ResultData<EDIDConfig>> onResult)
        {
            // The model is returned as given. A later GetEDIDConfig still reports 1920x1080 at 60.
            ToUiThread(onResult, ResultData<EDIDConfig>.Success(model));
        }

        /// <summary>
        /// 获取当前全部视频源状态
        /// </summary>
        public void GetALLVideoSourceInfo(Action<ResultData<AllVideoSourceInfo>> onResult)
        {
            // Starts as an empty object, so a device that is neither Tu nor Tb gets an empty,
            // non-null result.
            AllVideoSourceInfo allVideoSource = new AllVideoSourceInfo();
            // Tu is tested before Tb, so a model for which both checks hold takes the Tu branch.
            if (DeviceModel.IsTuDevice())
            {
                // Spaces are stripped first, so "TU 4" becomes "TU4" and matches, while "TU 2"
                // becomes "TU2" and takes the else branch. The comparison is case-sensitive, so
                // "tu4" does not match. The same stripped name is built twice, once per prefix
                // test.
                if (DeviceModel.ProductName.Replace(" ", "").StartsWith("TU4") || DeviceModel.ProductName.Replace(" ", "").StartsWith("TV4"))
                {
                    // A null parse here is not checked until the final ?? guard below.
                    allVideoSource = Helper.iJsonConvert.DeserializeObject<AllVideoSourceInfo>(Tu4KVideoSourceJsonString);
                }
                else
                {
                    // Every other Tu name gets the list whose sourceNum values run 1, 3, 2.
                    allVideoSource = Helper.iJsonConvert.DeserializeObject<AllVideoSourceInfo>(TU2KVideoSourceJsonString);
                }
            }
            else if (DeviceModel.IsTbDevice())
            {
                // Tb devices get the two-source list with source 0 current.
                allVideoSource = Helper.iJsonConvert.DeserializeObject<AllVideoSourceInfo>(TbVideoSourceJsonString);
            }
            // The ?? guard covers a null parse from any branch, so the callback always receives a
            // non-null AllVideoSourceInfo.
            ToUiThread(onResult, ResultData<AllVideoSourceInfo>.Success(allVideoSource ?? new AllVideoSourceInfo()));
        }

        /// <summary>
        /// 切换源
        /// </summary>
        /// <param name="currentSource"></param>
        public void SwitchSource(CurrentSource currentSource, Action<ResultData<CurrentSource>> onResult)
        {
            // Reports the requested source as switched. The currentSource in the JSON used by
            // GetALLVideoSourceInfo stays as written, so a later status read does not reflect the
            // switch.
            ToUiThread(onResult, ResultData<CurrentSource>.Success(currentSource));
        }

        /// <summary>
        /// 获取视频源切换模式
        /// </summary>
        public void GetVideoMode(Action<ResultData<VideoMode>> onResult)
        {
            // Returns mode type 1 for VIDEO_SOURCE_SWITCH regardless of what SetVideoMode
            // received.
            ToUiThread(onResult, ResultData<VideoMode>.Success(new VideoMode()
            {
                Type = "VIDEO_SOURCE_SWITCH",
                VideoModeType = 1,
            }));
        }

        /// <summary>
        /// 设置视频源切换模式
        /// </summary>
        public void SetVideoMode(VideoMode videoMode, Action<ResultData<VideoMode>> onResult)
        {
            // The mode is echoed back unchanged and is not stored.
            ToUiThread(onResult, ResultData<VideoMode>.Success(videoMode));
        }

        /// <summary>
        /// 获取视频源切换策略
        /// </summary>
        public void GetVideoPolicy(Action<ResultData<VideoConditions>> onResult)
        {
            // The policy is disabled and the condition list is empty but non-null, so callers can
            // iterate it without a null check.
            ToUiThread(onResult, ResultData<VideoConditions>.Success(new VideoConditions()
            {
                Enable = false,
                conditions = new List<VideoCondition>()
                {
                },
            }));
        }

        /// <summary>
        /// 设置视频源切换策略
        /// </summary>
        public void SetVideoPolicy(VideoConditions conditions, Action<ResultData<VideoConditions>> onResult)
        {
            // Conditions are returned as passed in, including the Enable flag. None of them is
            // evaluated.
            ToUiThread(onResult, ResultData<VideoConditions>.Success(conditions));
        }

        /// <summary>
        /// Zoom status is fixed at 0.
        /// </summary>
        public void GetVideoZoom(Action<ResultData<int>> onResult)
        {
            ToUiThread(onResult, ResultData<int>.Success(0));
        }

        /// <summary>
        /// Any integer, negative values included, is reported back unchanged.
        /// </summary>
        public void SetVideoZoom(int status, Action<ResultData<int>> onResult)
        {
            ToUiThread(onResult, ResultData<int>.Success(status));
        }

        /// <summary>
        /// Fixed at 1, the same value GetVideoSouthModeAsync returns, so both forms agree.
        /// </summary>
        public void GetVideoSouthMode(Action<ResultData<int>> onResult)
        {
            ToUiThread(onResult, ResultData<int>.Success(1));
        }

        /// <summary>
        /// The switch type is echoed back without a range check.
        /// </summary>
        public void SetVideoSouthMode(int switchType, Action<ResultData<int>> onResult)
        {
            ToUiThread(onResult, ResultData<int>.Success(switchType));
        }

        /// <summary>
        /// Task.FromResult gives an already completed task, so awaiting it finishes at once. Unlike
        /// the callback methods, this one makes no ToUiThread call.
        /// </summary>
        public Task<ResultData<int>> GetVideoSouthModeAsync()
        {
            return Task.FromResult(ResultData<int>.Success(1));
        }
    }
}
