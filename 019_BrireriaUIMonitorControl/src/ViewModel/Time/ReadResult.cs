namespace Brireria.UI.MonitorControl.ViewModel.Time;

/// <summary>
/// Read-back status for one device, keyed by Sn. IsReadSuccess starts true, so a failure must be
/// set explicitly.
/// </summary>
public class ReadResult
{
    /// <summary>
    /// Sn
    /// </summary>
    public string Sn { get; set; }
    /// <summary>
    /// IsReadTimeComplete
    /// </summary>
    public bool IsReadTimeComplete { get; set; }
    /// <summary>
    /// IsReadConfigComplete
    /// </summary>
    public bool IsReadConfigComplete { get; set; }
    /// <summary>
    /// IsReadRFComplete
    /// </summary>
    public bool IsReadRFComplete { get; set; }
    /// <summary>
    /// IsReadSuccess
    /// </summary>
    public bool IsReadSuccess { get; set; } = true;
    /// <summary>
    /// 错误提示
    /// </summary>
    public string ErrorInfo { get; set; }
}
