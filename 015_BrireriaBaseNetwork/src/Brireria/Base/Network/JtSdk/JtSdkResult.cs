namespace Brireria.Base.Network.JtSdk
{
    public enum JtSdkResult
    {
        Success,
        Error
    }
}
