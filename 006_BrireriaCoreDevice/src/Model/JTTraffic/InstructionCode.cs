/*
 * Lists numeric instruction codes. Most requests pair with a reply or receive code one higher,
 * e.g. SetPublicSDKReq 0 and SetPublicSDKRep 1.
 */
namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// 指令码
    /// </summary>
    public enum InstructionCode
    {
        SetPublicSDKReq = 0,
        SetPublicSDKRep = 1,
        GetPublicSDKReq = 2,
        GetPublicSDKRep = 3,
        SetSwitchingProtocolReq = 4,
        SetSwitchingProtocolRep = 5,
        GetSwitchingProtocolReq = 6,
        GetSwitchingProtocolRep = 7,
        SetPlayProgramName = 17,
        RecvSetPlayProgramName = 18,
        SetPlayProgramSend = 19,
        RecvSetPlayProgramSend = 20,
        /// <summary>
        /// This is declared out of numeric order, between 20 and 27. The explicit value, not the
        /// position, fixes the code, so moving the member changes nothing.
        /// </summary>
        RemovePlaylist = 174,
        SetPlayListSend = 27,
        RecvSetPlayListSend = 28,
        PlayIngContent = 45,
        RecvPlayIngContent = 46,
        AllPlayIngContent = 58,
        RecvAllPlayIngContent = 59,
        SetEncryptionReq = 112,
        SetEncryptionRep = 113,
        RealTimeUpdate = 136,
        RecvRealTimeUpdate = 137,
        GetFileNameList = 185,
        GetVirtualConnection = 211,
        GetTextBox = 230,
        /// <summary>
        /// SetTextBox (229) is listed after GetTextBox (230). Each member keeps its explicit
        /// number.
        /// </summary>
        SetTextBox = 229,
        SetVirtualConnectionReq = 243,
        SetVirtualConnectionRep = 244,
        FileSendOverRep = 249,
    }
}
