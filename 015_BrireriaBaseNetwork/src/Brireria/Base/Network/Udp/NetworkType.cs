namespace Brireria.Base.Network.Udp
{
    /// <summary>
    /// Kind of adapter a broadcast address was taken from.
    /// </summary>
    public enum NetworkType
    {
        Wifi
    }
}
