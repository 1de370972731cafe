namespace Brireria.Base.Network.Http.Enum
{
    /// <summary>
    /// Failure codes of the publish requests themselves; they follow PublishStatus's range.
    /// </summary>
    public enum PublishErrorCode
    {
        RequestError = 101
    }
}
