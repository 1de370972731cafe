// Stand-in for the LED display terminal, not the real host: the settings the stand-in starts with.

namespace TerminalStandIn;

/// <summary>
/// Start settings of the stand-in terminal, read from "--name value" pairs on the command line.
/// The HTTPS port stays 16674: 006 picks its gateway repositories and accepts the self-signed
/// certificate only for that port.
/// </summary>
public class TerminalOptions
{
    public string BindAddress { get; set; } = "127.0.0.1";
    public int UdpPort { get; set; } = 16601;
    public int HttpsPort { get; set; } = 16674;
    public int WebSocketPort { get; set; } = 16675;
    public string Sn { get; set; } = "STANDIN00000001";
    public string UserName { get; set; } = "admin";
    /// <summary>
    /// When not given, the password kept in the data folder is used, else "123456".
    /// </summary>
    public string Password { get; set; }
    public string AliasName { get; set; } = "StandIn-Terminal";
    public string ProductName { get; set; } = "StandIn-LED";
    public string Platform { get; set; } = "standin";
    public string Version { get; set; } = "V1.6.0";
    /// <summary>
    /// Version the OTA check offers; when not given, what the data folder keeps (none at first).
    /// </summary>
    public string OtaVersion { get; set; }
    public int Width { get; set; } = 1920;
    public int Height { get; set; } = 1080;
    public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "TerminalStandIn");
    /// <summary>
    /// FTP port the search reply names (the file manager connects to it on this address, user "admin",
    /// password: the last 8 characters of the SN, "@", then Key); 0 when no FTP server is run for it.
    /// </summary>
    public int FtpPort { get; set; }
    public string Key { get; set; } = "";
    /// <summary>
    /// How long a reboot (or the restart that ends an upgrade) keeps the terminal away: no search
    /// answer, no gateway. The program takes a device as gone after 15 s without a search answer.
    /// </summary>
    public int RebootSeconds { get; set; } = 20;

    /// <summary>
    /// Unknown names are refused so a typo does not start a terminal with other settings than meant.
    /// </summary>
    public static TerminalOptions Parse(string[] args)
    {
        if (args.Length % 2 != 0)
        {
            throw new ArgumentException("option without value: " + args[^1]);
        }
        TerminalOptions options = new();
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--bind": options.BindAddress = value; break;
                case "--udp-port": options.UdpPort = int.Parse(value); break;
                case "--https-port": options.HttpsPort = int.Parse(value); break;
                case "--ws-port": options.WebSocketPort = int.Parse(value); break;
                case "--sn": options.Sn = value; break;
                case "--user": options.UserName = value; break;
                case "--password": options.Password = value; break;
                case "--alias": options.AliasName = value; break;
                case "--product": options.ProductName = value; break;
                case "--version": options.Version = value; break;
                case "--ota-version": options.OtaVersion = value; break;
                case "--width": options.Width = int.Parse(value); break;
                case "--height": options.Height = int.Parse(value); break;
                case "--data": options.DataFolder = Path.GetFullPath(value); break;
                case "--ftp-port": options.FtpPort = int.Parse(value); break;
                case "--key": options.Key = value; break;
                case "--reboot-seconds": options.RebootSeconds = int.Parse(value); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return options;
    }
}
