/*
 * Task states for importing a program from a device, plus failure codes;
 * ProgramImportFromDeviceTask copies both into PlayListData as integers.
 */
namespace Brireria.Core.ProgramImport.Model;

public enum ProgramImportFromDeviceTaskStatus
{
    ImportSuccess = 0, //终态：导入成功
    Wait = 1, //开始/复位
    Importing = 2,
    ImportFailed = 3, //终态：导入失败
    ImportCancel = 4, //终态：取消，可以重新导入
}

public enum ProgramImportFromDeviceFailCode
{
    None = 0,
    GetProgramFail = 1,
    DownloadJsonFail = 2,
    DownloadMediaFail = 3,
    SaveMediaFail = 4,
    ProtocolError = 5,
    TaskInterrupt = 6,
    OtherFail = 7,
}
