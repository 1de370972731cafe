using BaseComponent.Services.NetworkServices;
using Brireria.Base.Network.Ftp;
using Xunit;
namespace Program.Tests {
public class TmpFtpCheck {
  [Fact] public void Upload() {
    string src = Path.GetTempFileName(); File.WriteAllBytes(src, Enumerable.Range(0, 90_000).Select(i => (byte)i).ToArray());
    string dst = src + ".up"; long last = 0;
    Assert.True(new FtpManager("127.0.0.1", 21, "", "").UploadFileToFtp(src, new Uri(dst).AbsoluteUri, (n, t) => last = n));
    Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(dst)); Assert.Equal(90_000, last);
    var f = new FtpManager("127.0.0.1", 1, "u", "p"); Assert.True(f.InitCurl()); f.ConnectCurl(2, 5);
    var code = f.DownloadFileForCurl(dst + ".x", "/nothing", null);
    Assert.NotEqual(CurlCode.Ok, code); f.CloseCurl();
  }
}}
