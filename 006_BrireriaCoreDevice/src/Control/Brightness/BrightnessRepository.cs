/*
 * Reads and writes a device's brightness mode and its brightness policies through the gateway
 * protocol, using two resources: the mode and the policy. The mode resource only distinguishes
 * auto from manual settings, so the auto and timed cases are told apart by the condition types
 * inside the policy. GetModel, GetAutoAdjustSolution and GetTimesAdjustSolution all fetch the
 * policy and reshape it. The setters build a fresh policy from the caller's model and post it.
 * Every method reports through its callback rather than a return value.
 */
using Brireria.Base.Log;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using AdjustModel = brireria.Core.Device.Control.CommonModel.CommonEnum.AdjustModel;

namespace brireria.Core.Device.Control.Brightness;

/// <summary>
/// Implements the brightness repository against the policy resource, where both the timed and the
/// light-sensor rules are stored as conditions.
/// </summary>
public class BrightnessRepository : BrightnessCommonRepository
{
    /// <summary>
    /// The base class keeps the device model, and every gateway call below is addressed with it.
    /// </summary>
    public BrightnessRepository(DeviceModel deviceModel) : base(deviceModel)
    {
    }

    /// <summary>
    /// Fetches the mode. When the mode is AUTO, it also fetches the policy and refines the mode
    /// before answering, so a caller sees TIMES when only timing rules exist.
    /// </summary>
    public override void GetModel(Action<ResultData<BrightnessMode>> onResult)
    {
        GatewayProtocol.Instance.GetAsync<BrightnessMode>(result =>
        {
            //设计 14417
            if (result.IsSuccess)
            {
                // Any other mode, or a failed request, skips the policy lookup and is returned as
                // received at the end.
                if (result.Data?.AdjustModel == AdjustModel.AUTO)
                {
                    GetOldAdjustSolution(adjustResult =>
                    {
                        if (adjustResult.IsSuccess)
                        {
                            if (adjustResult.Data != null)
                            {
                                // The mode is decided from both counts. Timing conditions together
                                // with auto conditions give AUTO, timing conditions alone give
                                // TIMES, and no timing conditions give AUTO. For example, 2 timing
                                // conditions and 0 auto conditions give TIMES.
                                var segmentCount = adjustResult.Data?.Conditions?.Count(x =>
                                    x.ConditionType == ConditionType.TYPE_TIMING) ?? 0; //自动模式下，有时间段规则
                                var conditionCount = adjustResult.Data?.Conditions?.Count(x =>
                                    x.ConditionType == ConditionType.TYPE_AUTO) ?? 0;
                                if (segmentCount > 0 && conditionCount > 0)
                                {
                                    result.Data.AdjustModel = AdjustModel.AUTO;
                                }
                                else if (segmentCount > 0)
                                {
                                    result.Data.AdjustModel = AdjustModel.TIMES;
                                }
                                else
                                {
                                    result.Data.AdjustModel = AdjustModel.AUTO;
                                }
                            }
                        }

                        // If the policy request fails or returns no data, the mode stays AUTO and
                        // the original result is still delivered.
                        onResult?.Invoke(result);
                    });
                    // Returning here stops the callback from firing a second time through the
                    // outer call.
                    return;
                }
            }


            onResult?.Invoke(result);
        },DeviceModel, resourcePath: "/terminal/core/v1/brightness/mode");
    }

    public override void SetModel(BrightnessMode model, Action<ResultData<BrightnessMode>> onResult = null)
    {
        // TIMES is folded back to AUTO before posting, which changes the caller's model object.
        // The timed behaviour is kept by the timing conditions in the policy, which GetModel reads
        // back.
        if (model.AdjustModel == AdjustModel.TIMES)
        {
            model.AdjustModel = AdjustModel.AUTO;
        }

        GatewayProtocol.Instance.PostAsync<BrightnessMode>((result) => { onResult?.Invoke(result); },DeviceModel, resourcePath: "/terminal/core/v1/brightness/mode",content: model);
    }

    public override void GetAutoAdjustSolution(Action<ResultData<AutoBrightSolution>> onResult = null)
    {
        GetOldAdjustSolution(result =>
        {
            if (result.IsSuccess && result.Data != null)
            {
                // When the policy has segments and also timing conditions, a success with null
                // data is returned instead of the segment list.
                var conditionCount = result.Data?.Conditions?.Count(x => x.ConditionType == ConditionType.TYPE_TIMING) ?? 0;
                if (result.Data.SegmentConfig?.Segments?.Count > 0 && conditionCount > 0)
                {
                    onResult?.Invoke(ResultData<AutoBrightSolution>.Success(null,result.OriginalMessage,result.OriginalData,result.Sn));
                    return;
                }
                
                // Missing segments or light-failure information become empty defaults, so a
                // successful result always carries non-null members.
                var d = new AutoBrightSolution()
                {
                    SegmentList = result.Data.SegmentConfig?.Segments?.ToList() ?? new List<Segment>(),
                    OpticalFailureInfo = result.Data.SegmentConfig?.OpticalFailureInfo ?? new OpticalFailureInfo()
                };
                onResult?.Invoke(ResultData<AutoBrightSolution>.Success(d,result.OriginalMessage,result.OriginalData,result.Sn));
            }
            else
            {
                onResult?.Invoke(ResultData<AutoBrightSolution>.Error(result.Code, result.OriginalMessage,result.OriginalData,result.Sn));
            }
        });
    }

    /// <summary>
    /// Raw GET of the policy resource. The result is passed on unchanged for the callers here to
    /// interpret.
    /// </summary>
    private void GetOldAdjustSolution(Action<ResultData<BrightSolution>> onResult = null)
    {
        GatewayProtocol.Instance.GetAsync<BrightSolution>((result) => { onResult?.Invoke(result); },DeviceModel, resourcePath: "/terminal/core/v1/brightness/policy");
    }

    public override void SetAutoAdjustSolution(AutoBrightSolution policy, Action<ResultData<AutoBrightSolution>> onResult = null)
    {
        // The args summarise the segments in a fixed order: max ambient, min ambient, max screen,
        // min screen, count. For example, ambient 10 and 200 with screen 30 and 80 give [200, 10,
        // 80, 30, 2]. An empty segment list leaves args empty.
        var args = new List<float>();
        if (policy.SegmentList.Count > 0)
        {
            args.Add(policy.SegmentList.Max(x => x.EnvironmentBrightness));
            args.Add(policy.SegmentList.Min(x => x.EnvironmentBrightness));
            args.Add(policy.SegmentList.Max(x => x.ScreenBrightness));
            args.Add(policy.SegmentList.Min(x => x.ScreenBrightness));
            args.Add(policy.SegmentList.Count);
        }
        var brightSolution = new BrightSolution();
        // Only auto conditions are kept. If none remain, a single enabled auto condition is added,
        // carrying the segments, time window and args, with a daily-at-midnight Quartz-style cron.
        brightSolution.Conditions = brightSolution.Conditions.Where(x => x.ConditionType == ConditionType.TYPE_AUTO)
            .ToList();
        if (brightSolution.Conditions.Count == 0)
        {
            brightSolution.Conditions.Add(new Condition()
            {
                ConditionType = ConditionType.TYPE_AUTO,
                Cron = new List<string>()
                {
                    "0 0 0 * * ? *"
                },
                Args = args,
                OpticalFailureInfo = policy.OpticalFailureInfo,
                StartTime = policy.StartTime,
                EndTime = policy.EndTime,
                Segments = policy.SegmentList,
                IsConditionEnable = true,
            });
        }

        // The segment configuration repeats the same segments and args alongside the condition.
        brightSolution.SegmentConfig = new SegmentConfig()
        {
            OpticalFailureInfo = policy.OpticalFailureInfo,
            Segments = policy.SegmentList,
            Args = args
        };
        // The reply is mapped to a result with the gateway's code and null data, so callers learn
        // only success or failure.
        GatewayProtocol.Instance.PostAsync<BrightSolution>((setResult) => { onResult?.Invoke(ResultData<AutoBrightSolution>.Create(setResult.Code,null,setResult.OriginalMessage,setResult.OriginalData,setResult.Sn)); }, DeviceModel,resourcePath: "/terminal/core/v1/brightness/policy", content: brightSolution);
    }

    

    public override void GetTimesAdjustSolution(Action<ResultData<TimesBrightSolution>> onResult = null)
    {
        GatewayProtocol.Instance.GetAsync<BrightSolution>((getResult) =>
        {
            //防止在自动模式下的数据录入，此时原亮度和遮光片可能存在异常
            //11916 本地自动 修改时间段亮度 提示更新失败
            if (getResult.IsSuccess && getResult.Data != null)
            {
                // The early return below tests auto conditions here. This differs from
                // GetAutoAdjustSolution, which tests timing conditions.
                var conditionCount = getResult.Data?.Conditions?.Count(x => x.ConditionType == ConditionType.TYPE_AUTO) ?? 0;
                if (getResult.Data?.SegmentConfig?.Segments?.Count > 0 && conditionCount > 0)
                {
                    // 自动模式下 光强会屏蔽时间段定时
                    onResult?.Invoke(ResultData<TimesBrightSolution>.Success(null, getResult.OriginalMessage,getResult.OriginalData,getResult.Sn));
                    return;
                }

                // A missing condition list yields an empty list rather than null. Each timing
                // condition's screen brightness is read from the first arg, which gives 0 when the
                // args are empty.
                var conditions = getResult.Data?.Conditions?.Where(x => x.ConditionType == ConditionType.TYPE_TIMING) ??
                                 Array.Empty<Condition>();
                var data = new TimesBrightSolution()
                {
                    Conditions = conditions.Select(x => new TimeCondition()
                    {
                        Cron = x.Cron,
                        StartTime = x.StartTime,
                        EndTime = x.EndTime,
                        ScreenBrightness = x.Args.FirstOrDefault(),
                        Enable = x.IsConditionEnable,
                    }).ToList()
                };
                onResult?.Invoke(ResultData<TimesBrightSolution>.Success(data,getResult.OriginalMessage,getResult.OriginalData,getResult.Sn));
            }
            else
            {
            
                // Failures are logged with the device serial before the error result is returned.
                NLogHelper.LogInfo($"Old GetTimesAdjustSolution failed sn:{DeviceModel.Sn} code:{getResult.Code} msg:{getResult.OriginalMessage}");
            
                onResult?.Invoke(ResultData<TimesBrightSolution>.Error(getResult.Code, getResult.OriginalMessage,getResult.OriginalData,getResult.Sn));
            }
        }, DeviceModel, resourcePath: "/terminal/core/v1/brightness/policy");
    }
    
    /// <summary>
    /// Each timed entry becomes one enabled-or-disabled timing condition whose only arg is its
    /// screen brightness. No segment configuration or auto condition is sent.
    /// </summary>
    public override void SetTimesAdjustSolution(TimesBrightSolution policy, Action<ResultData<TimesBrightSolution>> onResult = null)
    {
        var brightSolution = new BrightSolution()
        {
            Conditions = policy.Conditions.Select(x => new Condition()
            {
                ConditionType = ConditionType.TYPE_TIMING,
                Cron = x.Cron,
                StartTime = x.StartTime,
                EndTime = x.EndTime,
                IsConditionEnable = x.Enable,
                Args = new List<float>()
                {
                    x.ScreenBrightness
                }
            }).ToList()
        };
        // The callback runs first. The log line after it is written for every reply, whatever its
        // code.
        GatewayProtocol.Instance.PostAsync<BrightSolution>((setResult) => { onResult?.Invoke(ResultData<TimesBrightSolution>.Create(setResult.Code,null,setResult.OriginalMessage,setResult.OriginalData,setResult.Sn));
            NLogHelper.LogInfo($"Old SetTimesAdjustSolution success sn:{DeviceModel.Sn} code:{setResult.Code} msg:{setResult.OriginalMessage}");
        },DeviceModel, resourcePath: "/terminal/core/v1/brightness/policy", content: brightSolution);
    }
}
