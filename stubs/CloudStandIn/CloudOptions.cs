// Stand-in for the cloud services, not the real hosts: the settings the stand-in starts with.

namespace CloudStandIn;

/// <summary>
/// Start settings of the stand-in cloud, read from "--name value" pairs on the command line.
/// </summary>
public class CloudOptions
{
    public string BindAddress { get; set; } = "127.0.0.1";
    public int Port { get; set; } = 16680;
    /// <summary>
    /// Port of the same routes over HTTPS (self-signed certificate kept in the data folder); 0 serves none.
    /// host.json names it when set.
    /// </summary>
    public int HttpsPort { get; set; }
    public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "CloudStandIn");

    /// <summary>
    /// Newest program release the update check reports; version code "0" means none newer.
    /// </summary>
    public string VersionName { get; set; } = "V0.0.0";
    public string VersionCode { get; set; } = "0";

    /// <summary>
    /// Installer zip offered as the download of that release; copied into packages/ at start.
    /// </summary>
    public string Package { get; set; }

    /// <summary>
    /// Terminal firmware package the online firmware list offers, and its version.
    /// </summary>
    public string Firmware { get; set; }
    public string FirmwareVersion { get; set; } = "V1.7.0";

    /// <summary>
    /// The player-management account the /Rest routes give a token for.
    /// </summary>
    public string Account { get; set; } = "standin";
    public string AccountPassword { get; set; } = "123456";

    public static CloudOptions Parse(string[] args)
    {
        if (args.Length % 2 != 0)
        {
            throw new ArgumentException("option without value: " + args[^1]);
        }
        CloudOptions options = new();
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--bind": options.BindAddress = value; break;
                case "--port": options.Port = int.Parse(value); break;
                case "--https-port": options.HttpsPort = int.Parse(value); break;
                case "--data": options.DataFolder = Path.GetFullPath(value); break;
                case "--version-name": options.VersionName = value; break;
                case "--version-code": options.VersionCode = value; break;
                case "--package": options.Package = Path.GetFullPath(value); break;
                case "--firmware": options.Firmware = Path.GetFullPath(value); break;
                case "--firmware-version": options.FirmwareVersion = value; break;
                case "--account": options.Account = value; break;
                case "--account-password": options.AccountPassword = value; break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return options;
    }
}
