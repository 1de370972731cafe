/*
 * Holds process-wide demo state in static dictionaries keyed by device serial number. These cover
 * program lists, partial-update and JT program payloads by int id, the current JT program, and one
 * object per device for text box, virtual connection, switching protocol, encryption and public
 * SDK settings. Add methods create a device's inner container on first use, and Get methods return
 * null (or an empty list for programs) when nothing is stored. Program lists are plain Lists
 * handed out by reference, so a change made through one caller is seen by every other. Status
 * codes link the program methods: DeleteAllNotPlayingProgramInfo keeps only code 1, and adding or
 * updating a program resets the others to 0.
 */
using System.Collections.Concurrent;
using Brireria.Core.Device.Model.JTTraffic;
using Brireria.Core.Device.Program.Model;

namespace Brireria.Core.Device.Program;

public static class DemoProgramDicHelper
{
    /// <summary>
    /// Each device's list is changed in place by the methods below, never replaced.
    /// </summary>
    private static readonly ConcurrentDictionary<string, List<ProgramInfo>> _programDic = new();

    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<int, byte[]>> _partialUpdateDics = new();

    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<int, byte[]>> _jtProgramDics = new();

    /// <summary>
    /// The nullable value lets a device's entry hold no id/payload pair at all.
    /// </summary>
    private static readonly ConcurrentDictionary<string, KeyValuePair<int, byte[]>?> _currentJtProgramDic = new();

    private static readonly ConcurrentDictionary<string, TextBoxInfo> _textBoxInfoDics = new();


    private static readonly ConcurrentDictionary<string, VirtualConnection> _virtualConnectionDics = new();


    private static readonly ConcurrentDictionary<string, SwitchingProtocol> _switchingProtocolDics = new();


    private static readonly ConcurrentDictionary<string, Encryption> _encryptionDics = new();

    private static readonly ConcurrentDictionary<string, PublicSdk> _publicSdkDics = new();

    public static void AddProgramInfo(string sn, ProgramInfo programInfo)
    {
        // A program with the same name is replaced, the new one goes to the end, and every program
        // with a different identifier drops to statusCode 0; e.g. adding C to [A status 1, B
        // status 0] leaves [A 0, B 0, C], with C keeping its own status.
        if (_programDic.TryGetValue(sn, out var programs))
        {
            programs.RemoveAll(x => x.name == programInfo.name);
            programs.Add(programInfo);
            programs.ForEach(x =>
            {
                if (x.identifier != programInfo.identifier) x.statusCode = 0;
            });
        }
        else
        {
            programs = [];
            programs.Add(programInfo);
            _programDic.TryAdd(sn, programs);
        }
    }

    public static List<ProgramInfo> GetProgramList(string sn)
    {
        // The fallback empty list is not stored, so adding to it does not register the device.
        if (_programDic.TryGetValue(sn, out var programs)) return programs;
        return [];
    }

    public static ProgramInfoData GetProgramInfo(string programId)
    {
        return new ProgramInfoData();
    }

    public static void DeleteProgramInfo(string deviceModelSn, List<brireria.Core.Device.Model.Publish.SolutionData> deleteListSolutions)
    {
        // A program is removed when its identifier equals that of any SolutionData in the list; an
        // unknown device is ignored.
        if (_programDic.TryGetValue(deviceModelSn, out var programs))
            programs.RemoveAll(x => deleteListSolutions.Any(y => y.identifier == x.identifier));
    }

    public static void DeleteAllProgramInfo(string deviceModelSn)
    {
        if (_programDic.TryGetValue(deviceModelSn, out var programs)) programs.Clear();
    }

    public static void DeleteAllNotPlayingProgramInfo(string deviceModelSn)
    {
        // Only statusCode 1 marks a program that is kept as playing; every other code is removed.
        if (_programDic.TryGetValue(deviceModelSn, out var programs)) programs.RemoveAll(x => x.statusCode != 1);
    }

    /// <summary>
    /// 更新节目状态
    /// </summary>
    /// <param name="sn"></param>
    /// <param name="identifier"></param>
    /// <param name="status"></param>
    public static void UpdateProgramStatus(string sn, string identifier, int status)
    {
        // Programs with the matching identifier get status and all others get 0, so marking one
        // program as playing clears the rest.
        if (_programDic.TryGetValue(sn, out var programs))
            programs.ForEach(x => { x.statusCode = x.identifier != identifier ? 0 : status; });
    }


    public static void AddPartialUpdate(string sn, int id, byte[] content)
    {
        // TryAdd does not overwrite: content stored under an id that already exists leaves the
        // earlier bytes in place.
        if (_partialUpdateDics.TryGetValue(sn, out var partialUpdateDic))
        {
            partialUpdateDic.TryAdd(id, content);
        }
        else
        {
            partialUpdateDic = new ConcurrentDictionary<int, byte[]>();
            partialUpdateDic.TryAdd(id, content);
            _partialUpdateDics.TryAdd(sn, partialUpdateDic);
        }
    }

    public static byte[] GetPartialUpdate(string sn, int id)
    {
        if (_partialUpdateDics.TryGetValue(sn, out var partialUpdateDic))
        {
            // An unknown id leaves partialUpdate at its default, so null is returned both for an
            // unknown device and for an unknown id.
            partialUpdateDic.TryGetValue(id, out var partialUpdate);
            return partialUpdate;
        }

        return null;
    }

    public static void DeletePartialUpdate(string sn, int id)
    {
        if (_partialUpdateDics.TryGetValue(sn, out var partialUpdateDic)) partialUpdateDic.TryRemove(id, out _);
    }

    public static void DeleteAllPartialUpdate(string sn)
    {
        if (_partialUpdateDics.TryGetValue(sn, out var partialUpdateDic)) partialUpdateDic.Clear();
    }

    public static List<int> GetPartialUpdateIds(string sn)
    {
        // Returns a snapshot copy of the keys, but null rather than an empty list for a device
        // with no partial-update store, so callers must check for null.
        if (_partialUpdateDics.TryGetValue(sn, out var partialUpdateDic)) return partialUpdateDic.Keys.ToList();
        return null;
    }

    /// <summary>
    /// JT programs use the same per-device, first-write-wins layout as partial updates.
    /// </summary>
    public static void AddJtProgram(string sn, int id, byte[] content)
    {
        if (_jtProgramDics.TryGetValue(sn, out var jtProgramDic))
        {
            jtProgramDic.TryAdd(id, content);
        }
        else
        {
            jtProgramDic = new ConcurrentDictionary<int, byte[]>();
            jtProgramDic.TryAdd(id, content);
            _jtProgramDics.TryAdd(sn, jtProgramDic);
        }
    }

    public static byte[] GetJtProgram(string sn, int id)
    {
        if (_jtProgramDics.TryGetValue(sn, out var jtProgramDic))
        {
            jtProgramDic.TryGetValue(id, out var jtProgram);
            return jtProgram;
        }

        return null;
    }

    public static void DeleteJtProgram(string sn, int id)
    {
        if (_jtProgramDics.TryGetValue(sn, out var jtProgramDic)) jtProgramDic.TryRemove(id, out _);
    }

    public static void AddCurrentJtProgram(string sn, int id, byte[] content)
    {
        // A current program is recorded only while the device has none; an existing entry stays
        // until RemoveCurrentJtProgram takes it out.
        if (!_currentJtProgramDic.TryGetValue(sn, out var currentJtProgram))
        {
            var currentJtProgramTemp = new KeyValuePair<int, byte[]>(id, content);
            _currentJtProgramDic.TryAdd(sn, currentJtProgramTemp);
        }
        else
        {
            _currentJtProgramDic.TryAdd(sn, null);
        }
    }

    public static KeyValuePair<int, byte[]>? GetCurrentJtProgram(string sn)
    {
        if (_currentJtProgramDic.TryGetValue(sn, out var currentJtProgram)) return currentJtProgram;
        return null;
    }

    public static void RemoveCurrentJtProgram(string sn, int id)
    {
        // Removal happens only when the stored key equals id, and a null stored value counts as
        // key -1; e.g. stored id 5 with id 3 does nothing, and a null entry is removed only by id
        // -1.
        if (!_currentJtProgramDic.TryGetValue(sn, out var currentJtProgram) || (currentJtProgram?.Key ?? -1) != id) return;

        _currentJtProgramDic.TryRemove(sn, out _);
    }

    #region 须知

    public static void AddTextBoxInfo(string sn, TextBoxInfo textBoxInfo)
    {
        // Like the other per-device settings below, TryAdd keeps the first object stored for a
        // serial number and ignores later ones; the matching Get returns null when none was added.
        _textBoxInfoDics.TryAdd(sn, textBoxInfo);
    }

    public static TextBoxInfo GetTextBoxInfo(string sn)
    {
        if (_textBoxInfoDics.TryGetValue(sn, out var textBoxInfo)) return textBoxInfo;

        return null;
    }

    #endregion

    #region 虚拟网关协议

    public static void AddVirtualConnection(string sn, VirtualConnection virtualConnection)
    {
        _virtualConnectionDics.TryAdd(sn, virtualConnection);
    }

    public static VirtualConnection GetVirtualConnection(string sn)
    {
        if (_virtualConnectionDics.TryGetValue(sn, out var virtualConnection)) return virtualConnection;
        return null;
    }

    #endregion

    #region 切换协议

    public static void AddSwitchingProtocol(string sn, SwitchingProtocol switchingProtocol)
    {
        _switchingProtocolDics.TryAdd(sn, switchingProtocol);
    }

    public static SwitchingProtocol GetSwitchingProtocol(string sn)
    {
        if (_switchingProtocolDics.TryGetValue(sn, out var switchingProtocol)) return switchingProtocol;
        return null;
    }

    #endregion

    #region 加密平台

    public static void AddEncryption(string sn, Encryption encryption)
    {
        _encryptionDics.TryAdd(sn, encryption);
    }

    public static Encryption GetEncryption(string sn)
    {
        if (_encryptionDics.TryGetValue(sn, out var encryption)) return encryption;
        return null;
    }

    #endregion

    #region 公共SDK

    public static void AddPublicSdk(string sn, PublicSdk publicSdk)
    {
        _publicSdkDics.TryAdd(sn, publicSdk);
    }

    public static PublicSdk GetPublicSdk(string sn)
    {
        if (_publicSdkDics.TryGetValue(sn, out var publicSdk)) return publicSdk;
        return null;
    }

    #endregion
}
