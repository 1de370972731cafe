/*
 * Bundles the callbacks a publish task reports through: transferred progress with a long value,
 * the check result, start, abort, failure, completion and all-completed. Callers either fill every
 * slot through the full constructor or start empty and assign the fields one by one.
 */
using brireria.Core.Device.Model.Publish;

namespace Brireria.Core.Device.Models.Publish;
/// <summary>
/// PublishTask的通用回调集合
/// </summary>
public class PublishListener
{
    public Action<PublishResultData, long>? OnTransfered;

    public Action<CheckTransferResult> OnCheck;

    public Action<PublishResultData>? OnStarted;

    public Action<PublishResultData>? OnAbort;

    public Action<ErrorInfo> OnFailed;

    public Action<PublishResultData>? OnCompleted;


    public Action<PublishResultData>? OnAllCompleted { get; set; }

    public PublishListener(Action<PublishResultData, long>? OnTransfered, Action<CheckTransferResult> OnCheck,
        Action<PublishResultData>? OnStarted, Action<PublishResultData>? OnAbort, Action<ErrorInfo> OnFailed,
        Action<PublishResultData>? OnCompleted,Action<PublishResultData>? OnAllCompleted)
    {
        this.OnTransfered = OnTransfered;
        this.OnCheck = OnCheck;
        this.OnStarted = OnStarted;
        this.OnAbort = OnAbort;
        this.OnFailed = OnFailed;
        this.OnCompleted = OnCompleted;
        this.OnAllCompleted = OnAllCompleted;
    }

    /// <summary>
    /// Leaves every callback null, including OnCheck and OnFailed, which are declared non-nullable,
    /// so invoking any unset slot directly throws.
    /// </summary>
    public PublishListener()
    {
    }
}
