/*
 * Serves a device's program list, counts, deletions and playback queries from the in-memory stores
 * in DemoProgramDicHelper instead of from real hardware, with the device's serial number as the
 * key. Callback-style methods build a ResultData and pass it to ToUiThread along with the caller's
 * callback. The other methods return a successful ResultData, either directly or inside an already
 * completed Task. Whatever other code has stored in the helper under the same serial number is
 * exactly what these methods list, count and delete.
 */
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Program.Model;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Publish;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Program;

internal class DemoDeviceProgramRepository : BaseRepository, IDeviceProgramRepository
{
    /// <summary>
    /// The device model given to the base class supplies the Sn used as the key into every helper
    /// store below.
    /// </summary>
    public DemoDeviceProgramRepository(DeviceModel deviceModel) : base(deviceModel)
    {
    }

    /// <summary>
    /// 查询节目单信息
    /// </summary>
    /// <returns></returns>
    public void GetDeviceProgramList(Action<ResultData<DevicePlayListData>> onResult,
        Dictionary<string, string> paramInfo)
    {
        // If paramInfo has no programType entry, or its value matches none of the four branches,
        // the list stays empty and the result reports total 0.
        var playListData = new DevicePlayListData();
        var list = new List<ProgramInfo>();
        if (paramInfo.TryGetValue("programType", out var value))
        {
            if (value == DeviceProgramType.all.ToString())
            {
                // For "all", stored programs come first, then one made-up entry per partial-update
                // id whose name is the id as text; e.g. two programs and ids 3 and 7 give four
                // entries, the last two named "3" and "7".
                var programs = DemoProgramDicHelper.GetProgramList(DeviceModel.Sn);
                var partialUpdateIds = DemoProgramDicHelper.GetPartialUpdateIds(DeviceModel.Sn);

                list.AddRange(programs);

                // GetPartialUpdateIds returns null for a device that never stored a partial
                // update, hence the null-conditional call.
                partialUpdateIds?.ForEach(x => list.Add(new ProgramInfo
                {
                    name = x.ToString(),
                    programType = DeviceProgramType.partialUpdate
                }));
            }
            else if (value == DeviceProgramType.program.ToString())
            {
                // These branches filter on programType, while GetDeviceProgramCounts splits
                // programs by programBaseInfo.isSchedule, so the lengths here and the counts there
                // come from different fields.
                var programs = DemoProgramDicHelper.GetProgramList(DeviceModel.Sn).Where(x =>
                    x.programType == DeviceProgramType.program).ToList();

                list.AddRange(programs);
            }
            else if (value == DeviceProgramType.schedule.ToString())
            {
                var programs = DemoProgramDicHelper.GetProgramList(DeviceModel.Sn).Where(x =>
                    x.programType == DeviceProgramType.schedule).ToList();

                list.AddRange(programs);
            }
            else if (value == DeviceProgramType.partialUpdate.ToString())
            {
                var partialUpdateIds = DemoProgramDicHelper.GetPartialUpdateIds(DeviceModel.Sn);

                partialUpdateIds?.ForEach(x => list.Add(new ProgramInfo
                {
                    name = x.ToString(),
                    programType = DeviceProgramType.partialUpdate
                }));
            }
        }

        playListData.total = list.Count;
        playListData.programInfos = list;

        ToUiThread(onResult, ResultData<DevicePlayListData>.Success(playListData));
    }

    /// <summary>
    /// 获取节目详细详情
    /// </summary>
    /// <param name="programId"></param>
    /// <returns></returns>
    public ResultData<ProgramInfoData> GetProgramDetailed(string programId)
    {
        // The helper does not look at programId and builds a new, empty ProgramInfoData, so every
        // id yields the same blank detail.
        var programInfo = DemoProgramDicHelper.GetProgramInfo(programId);

        return ResultData<ProgramInfoData>.Success(programInfo);
    }

    /// <summary>
    /// 获取Json文件
    /// </summary> 
    /// <returns></returns>
    public ResultData<T> GetJsonFile<T>(string remotePath, string folder) where T : class
    {
        // Succeeds with null data, so callers get no parsed content for any path.
        return ResultData<T>.Success(null);
    }

    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="remotePath">远程路径</param>
    /// <param name="localPath"></param>
    /// <param name="httpProgressCallback"></param>
    /// <returns></returns>
    public ResultData<GatewayFilePath> DownloadFile(string remotePath, string localPath,
        HttpProgressCallback httpProgressCallback = null)
    {
        // Nothing is transferred and the progress callback is never invoked; the result only
        // echoes localPath back as the gateway path.
        var demoPath = new GatewayFilePath { Path = localPath };

        return ResultData<GatewayFilePath>.Success(demoPath);
    }
    
    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="deleteList"></param>
    /// <returns></returns>
    public void Delete(SolutionListData deleteList,Action<ResultData<object>> onResult)
    {
        // Programs are matched by identifier and partial updates by their int id; PartialUpdates
        // is enumerated directly, so it must not be null.
        DemoProgramDicHelper.DeleteProgramInfo(DeviceModel.Sn, deleteList.Solutions);
        deleteList.PartialUpdates.ForEach(x =>
        {
            DemoProgramDicHelper.DeletePartialUpdate(DeviceModel.Sn, x);
        });

        ToUiThread(onResult, ResultData<object>.Success());
    }

    /// <summary>
    /// 查询节目单数量信息
    /// </summary>
    /// <returns></returns>
    public void GetDeviceProgramCounts(Action<ResultData<ProgramCountInfo>> onResult,
        DeviceProgramCountRequest request)
    {
        var allPrograms = DemoProgramDicHelper.GetProgramList(DeviceModel.Sn);
        // For a program whose programBaseInfo is null, both filters evaluate to false, so it is
        // counted in neither ProgramCount nor ScheduleCount but still counts toward AllCount.
        var programs = DemoProgramDicHelper.GetProgramList(DeviceModel.Sn).Where(x =>
            x.programBaseInfo?.isSchedule == false).ToList();
        var schedules = DemoProgramDicHelper.GetProgramList(DeviceModel.Sn).Where(x =>
            x.programBaseInfo?.isSchedule ?? false).ToList();

        var partialUpdateIds = DemoProgramDicHelper.GetPartialUpdateIds(DeviceModel.Sn);

        // AllCount adds the partial updates to all stored programs; e.g. five programs and two
        // partial-update ids give 7.
        ToUiThread(onResult, ResultData<ProgramCountInfo>.Success(new ProgramCountInfo
        {
            AllCount = (allPrograms?.Count ?? 0) + (partialUpdateIds?.Count ?? 0),
            ProgramCount = programs?.Count ?? 0,
            ScheduleCount = schedules?.Count ?? 0,
            PartialUpdateCount = partialUpdateIds?.Count ?? 0
        }));
    }

    /// <summary>
    /// 删除全部
    /// </summary>
    /// <returns></returns>
    public void DeleteAllMedia(Action<ResultData<object>> onResult)
    {
        // Both of this device's stores are emptied but stay registered, so later adds reuse the
        // same containers.
        DemoProgramDicHelper.DeleteAllProgramInfo(DeviceModel.Sn);
        DemoProgramDicHelper.DeleteAllPartialUpdate(DeviceModel.Sn);

        ToUiThread(onResult, ResultData<object>.Success());
    }

    /// <summary>
    /// 删除全部处于非播放状态的节目
    /// </summary>
    /// <returns></returns>
    public void DeleteAllMediaNotContainPlay(Action<ResultData<object>> onResult)
    {
        // Only programs with statusCode 1 survive; partial updates are left untouched.
        DemoProgramDicHelper.DeleteAllNotPlayingProgramInfo(DeviceModel.Sn);

        ToUiThread(onResult, ResultData<object>.Success());
    }

    /// <summary>
    /// 播放任务
    /// </summary>
    /// <returns></returns>
    public Task<ResultData<ProgramInfo>> PutPlaySolution()
    {
        // Playback is not simulated: this method and GetPlayState both return an already completed
        // task holding an empty ProgramInfo.
        var backData = new ProgramInfo();

        return Task.FromResult(ResultData<ProgramInfo>.Success(backData));
    }

    /// <summary>
    /// 获取播放状态
    /// </summary>
    /// <returns></returns>
    public Task<ResultData<ProgramInfo>> GetPlayState()
    {
        var backData = new ProgramInfo();

        return Task.FromResult(ResultData<ProgramInfo>.Success(backData));
    }
}
