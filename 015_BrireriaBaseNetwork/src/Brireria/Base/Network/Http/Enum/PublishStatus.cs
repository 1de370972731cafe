namespace Brireria.Base.Network.Http.Enum
{
    /// <summary>
    /// Result code of a publish; 0 is success, as ResultData.IsSuccess expects.
    /// </summary>
    public enum PublishStatus
    {
        Success = 0,
        StartResultException = 1,
        DeviceNotEnoughSpace = 2,
        DataTransferError = 3,
        ProgramCheckError = 4,
        EndResultException = 5,
        PlayError = 6,
        Cancel = 7
    }
}
