using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using BaseComponent.Services.NetworkServices;
using Brireria.Base.Network.Ftp;
using Brireria.UI.Toolsmenu.Models.DebugToolsSubItem;
using Brireria.UI.Toolsmenu.ViewModel.DebugToolsSubItem;
using Config;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The debug tools' file manager: FtpManager over libcurl against a small FTP server on
    /// 127.0.0.1 that serves a temporary folder as its root.
    /// </summary>
    public class FileManagerFtpTests
    {
        [Fact]
        public void DownloadThenDeleteKeepsTheFileAndTheOtherEntries()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello");
            File.WriteAllText(Path.Combine(root, "b.txt"), "other");
            using var server = new FtpServer(root);
            var ftp = new FtpManager("127.0.0.1", server.Port, "admin", "pw");
            Assert.True(ftp.InitCurl());
            ftp.ConnectCurl(2, 10);
            var local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.txt");

            Assert.Equal(CurlCode.Ok, ftp.DownloadFileForCurl(local, "/a.txt", (_, _) => { }));
            // DeleteFile's folder is the root, so a listing after DELE would go to the download's callback.
            Assert.Equal(CurlCode.Ok, ftp.DeleteFile("/", "a.txt"));
            ftp.CloseCurl();

            Assert.Equal("hello", File.ReadAllText(local));
            Assert.Equal(new[] { "b.txt" }, Directory.GetFiles(root).Select(Path.GetFileName));
        }

        [Fact]
        public void DownloadAfterUploadFetchesTheFile()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello");
            using var server = new FtpServer(root);
            var ftp = new FtpManager("127.0.0.1", server.Port, "admin", "pw");
            Assert.True(ftp.InitCurl());
            ftp.ConnectCurl(2, 10);
            var local = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(local, "c.txt"), "new");

            Assert.Equal(CurlCode.Ok, ftp.UploadFileForCurl(Path.Combine(local, "c.txt"), "/c.txt", (_, _) => { }));
            Assert.Equal(CurlCode.Ok, ftp.DownloadFileForCurl(Path.Combine(local, "a.txt"), "/a.txt", (_, _) => { }));
            ftp.CloseCurl();

            Assert.Equal("new", File.ReadAllText(Path.Combine(root, "c.txt")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(local, "a.txt")));
        }

        [Fact]
        public void AsyncUploadOfAFileThatCannotBeOpenedTellsItsCaller()
        {
            var ftp = new FtpManager("127.0.0.1", 21, "admin", "pw");
            var told = new TaskCompletionSource<int>();
            var missing = Path.Combine(Directory.CreateTempSubdirectory().FullName, "missing.txt");

            ftp.UploadFileForCurlAsync(missing, "/missing.txt", (_, _) => { }, (code, _) => told.TrySetResult(code));

            Assert.True(told.Task.Wait(5000));
            Assert.Equal(1, told.Task.Result);
        }

        /// <summary>
        /// The file manager's view model (its constructor waits on the WPF dispatcher, so it is
        /// skipped) lets go of the static language event when its view unloads, so a view that is
        /// gone is no longer held and its finalizer closes the FTP session.
        /// </summary>
        [Fact]
        public void FileManagerUnloadReleasesTheLanguageEvent()
        {
            var vm = (FileManagementViewModel)RuntimeHelpers.GetUninitializedObject(typeof(FileManagementViewModel));
            GC.SuppressFinalize(vm);
            var handler = (EventHandler<LanguageType>)Delegate.CreateDelegate(typeof(EventHandler<LanguageType>), vm, "LanguageChanged");
            CommonAppConfig.AppLanguageChanged += handler;
            try
            {
                vm.OnUnLoad();

                Assert.DoesNotContain(CommonAppConfig.AppLanguageChanged?.GetInvocationList() ?? [], d => d.Target == vm);
            }
            finally
            {
                CommonAppConfig.AppLanguageChanged -= handler;
            }
        }

        /// <summary>
        /// Preparing a download of a selected folder whose listing fails (here it is not on the
        /// server) reports the failure rather than leaving the folder's files out.
        /// </summary>
        [Fact]
        public async Task DownloadPreparationReportsAFolderListingThatFails()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            using var server = new FtpServer(root);
            var ftp = new FtpManager("127.0.0.1", server.Port, "admin", "pw");
            Assert.True(ftp.InitCurl());
            ftp.ConnectCurl(2, 10);
            var vm = (FileManagementViewModel)RuntimeHelpers.GetUninitializedObject(typeof(FileManagementViewModel));
            GC.SuppressFinalize(vm);
            typeof(FileManagementViewModel).GetField("_ftpManager", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(vm, ftp);
            var collect = typeof(FileManagementViewModel).GetMethod("GetDownloadFilePaths", BindingFlags.NonPublic | BindingFlags.Instance)!;

            var listing = collect.Invoke(vm, [new List<FileInfoItem>(), new List<FileInfoItem> { new("gone", "/gone/", "") }, null]);
            var listed = await (Task<bool>)listing!;
            ftp.CloseCurl();

            Assert.False(listed);
        }

        /// <summary>
        /// Passive-mode FTP with the commands libcurl sends for a download, an upload, a listing and a quoted DELE.
        /// </summary>
        private sealed class FtpServer : IDisposable
        {
            private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
            private readonly string _root;

            public FtpServer(string root)
            {
                _root = root;
                _listener.Start();
                _ = Task.Run(async () =>
                {
                    while (true)
                    {
                        var client = await _listener.AcceptTcpClientAsync();
                        _ = Task.Run(() => Serve(client));
                    }
                });
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public void Dispose() => _listener.Stop();

            private async Task Serve(TcpClient client)
            {
                using var _ = client;
                using var reader = new StreamReader(client.GetStream());
                using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                TcpListener? data = null;
                await writer.WriteLineAsync("220 ready");
                while (await reader.ReadLineAsync() is { } line)
                {
                    var command = line.Split(' ', 2)[0].ToUpperInvariant();
                    var path = Path.Combine(_root, (line.Length > command.Length ? line[(command.Length + 1)..] : "").TrimStart('/'));
                    switch (command)
                    {
                        case "USER": await writer.WriteLineAsync("331 password"); break;
                        case "PASS": await writer.WriteLineAsync("230 logged in"); break;
                        case "PWD": await writer.WriteLineAsync("257 \"/\""); break;
                        case "CWD": await writer.WriteLineAsync(Directory.Exists(path) ? "250 ok" : "550 no such folder"); break;
                        case "TYPE": await writer.WriteLineAsync("200 ok"); break;
                        case "EPSV":
                            data = new TcpListener(IPAddress.Loopback, 0);
                            data.Start();
                            await writer.WriteLineAsync($"229 passive (|||{((IPEndPoint)data.LocalEndpoint).Port}|)");
                            break;
                        case "SIZE": await writer.WriteLineAsync(File.Exists(path) ? $"213 {new FileInfo(path).Length}" : "550 no such file"); break;
                        case "DELE":
                            var found = File.Exists(path);
                            File.Delete(path);
                            await writer.WriteLineAsync(found ? "250 deleted" : "550 no such file");
                            break;
                        case "RETR":
                        case "LIST":
                            await writer.WriteLineAsync("150 sending");
                            using (var connection = await data!.AcceptTcpClientAsync())
                            {
                                var bytes = command == "RETR" ? File.ReadAllBytes(path)
                                    : System.Text.Encoding.UTF8.GetBytes(string.Concat(Directory.GetFiles(_root).Select(f => $"-rw-r--r--    1 0        0        {new FileInfo(f).Length,8} Dec 13 16:00 {Path.GetFileName(f)}\r\n")));
                                await connection.GetStream().WriteAsync(bytes);
                            }
                            data.Stop();
                            await writer.WriteLineAsync("226 done");
                            break;
                        case "STOR":
                            await writer.WriteLineAsync("150 receiving");
                            using (var connection = await data!.AcceptTcpClientAsync())
                            using (var file = File.Create(path))
                            {
                                await connection.GetStream().CopyToAsync(file);
                            }
                            data.Stop();
                            await writer.WriteLineAsync("226 done");
                            break;
                        case "QUIT": await writer.WriteLineAsync("221 bye"); return;
                        default: await writer.WriteLineAsync("502 not implemented"); break;
                    }
                }
            }
        }
    }
}
