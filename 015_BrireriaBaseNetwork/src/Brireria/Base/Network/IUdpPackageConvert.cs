namespace Brireria.Base.Network
{
    /// <summary>
    /// Builds the search packet that NetUdpClient sends and turns each reply back into text; an
    /// empty string marks a reply that does not parse.
    /// </summary>
    public interface IUdpPackageConvert
    {
        byte[] OnCreatePackage(byte[] buffer = null, int offset = 0, int count = 0);

        string OnParsePackage(byte[] buffer);
    }
}
