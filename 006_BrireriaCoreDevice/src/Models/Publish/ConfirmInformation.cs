/*
 * Pairs a confirmed solution item with a flag for immediate playback. The constructor sets both
 * values, but they stay public fields that callers can reassign.
 */
using brireria.Core.Device.Model.Publish;

namespace Brireria.Core.Device.Models.Publish;
/// <summary>
/// 节目下发确认响应实体类
/// </summary>
public class ConfirmInformation
{
    // 确认下发方案是否立即播放
    public bool PlayImmediately;

    // 确认要下发的方案信息
    public ConfirmedSolutionItem ConfirmedSolutionInformation;

    public ConfirmInformation(bool play, ConfirmedSolutionItem item)
    {
        PlayImmediately = play;
        ConfirmedSolutionInformation = item;
    }
}
