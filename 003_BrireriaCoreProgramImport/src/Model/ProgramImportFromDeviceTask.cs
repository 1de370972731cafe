/*
 * Observable state of one program import from a device: device serial, task and program ids, the
 * playlist being imported, and its progress, status and fail code. Setting Status or FailCode also
 * copies the value as an int onto ProgramListData when present, keeping the playlist in step with
 * the task.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
namespace Brireria.Core.ProgramImport.Model
{
    public class ProgramImportFromDeviceTask : ViewModelBase
    {
        public string TaskId { get; init; }
        public string DeviceSn { get; init; }

        public PlayListData ProgramListData { get; init; }

        public string ProgramId { get; init; }

        private int _progress = 0;

        public int Progress
        {
            get => this._progress;
            set => SetProperty(ref _progress, value);
        }

        private ProgramImportFromDeviceTaskStatus _status = ProgramImportFromDeviceTaskStatus.Wait;
        public ProgramImportFromDeviceTaskStatus Status
        {
            get => this._status;
            set
            {
                SetProperty(ref _status, value);
                if (ProgramListData != null)
                {
                    ProgramListData.ImportTaskStatus = (int)value;
                }
            }
        }

        private ProgramImportFromDeviceFailCode _failCode;

        public ProgramImportFromDeviceFailCode FailCode
        {
            get => this._failCode;
            set
            {
                SetProperty(ref _failCode, value);
                if (ProgramListData != null)
                {
                    ProgramListData.ImportTaskFailCode = (int)value;
                }
            }
        }

        /// <summary>
        /// The constructor writes the backing fields directly, so the initial status and fail code
        /// neither go through SetProperty nor get copied onto ProgramListData.
        /// </summary>
        public ProgramImportFromDeviceTask(string deviceSn, string taskId, PlayListData programListData, string programId,
            ProgramImportFromDeviceTaskStatus status = ProgramImportFromDeviceTaskStatus.Wait, ProgramImportFromDeviceFailCode failCode = ProgramImportFromDeviceFailCode.None)
        {
            DeviceSn = deviceSn;
            TaskId = taskId;
            ProgramListData = programListData;
            ProgramId = programId;
            _status = status;
            _failCode = failCode;
        }

        /// <summary>
        /// Reset goes through the setters, so the playlist's import status and fail code are also
        /// set back to Wait and None.
        /// </summary>
        public void Reset()
        {
            Status = ProgramImportFromDeviceTaskStatus.Wait;
            FailCode = ProgramImportFromDeviceFailCode.None;
            Progress = 0;
        }
    }
}
