using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using BaseComponent.Services.NetworkServices;
using Brireria.Base.Network;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Network.Tcp;
using Brireria.Base.Uitls;
using Brireria.Base.Network.WebSocket;
using Xunit;

namespace Program.Tests
{
    public class NetworkTests
    {
        public class Info
        {
            public string Name { get; set; }
            public int Value { get; set; }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves every request on 127.0.0.1 with the handler until disposed; returns the base url.
        /// </summary>
        private static string Serve(Func<HttpListenerContext, Task> handler, out HttpListener listener)
        {
            string url = $"http://127.0.0.1:{FreePort()}/";
            var http = listener = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            _ = Task.Run(async () =>
            {
                while (http.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await http.GetContextAsync(); } catch { return; }
                    _ = Task.Run(async () => { try { await handler(context); } catch { } });
                }
            });
            return url;
        }

        private static async Task Reply(HttpListenerContext context, string body, string type = "application/json")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }

        private static NetHttpClient Client() => new NetHttpClient(new HttpClient());

        [Fact]
        public async Task GetSendsQueryAndParsesReply()
        {
            string url = Serve(c => Reply(c, $"{{\"name\":\"{c.Request.QueryString["sn"]}\",\"value\":3}}"), out var listener);
            using (listener)
            {
                var result = await Client().Get<Info>(url + "info", null, new() { { "sn", "A1" } }, null);
                Assert.Equal(200, result.Code);
                Assert.Equal("A1", result.Data.Name);
                Assert.Equal(3, result.Data.Value);
            }
        }

        [Fact]
        public async Task PostSendsJsonBody()
        {
            string url = Serve(async c => await Reply(c, await new StreamReader(c.Request.InputStream).ReadToEndAsync()), out var listener);
            using (listener)
            {
                var result = await Client().Post<Info>(url, new() { { "Authorization", "t" } }, null, new Info { Name = "B2", Value = 7 });
                Assert.Equal(200, result.Code);
                Assert.Equal("B2", result.Data.Name);
                Assert.Equal(7, result.Data.Value);
            }
        }

        [Fact]
        public async Task UploadStreamsFileWithProgress()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[300_000]);
            long received = 0;
            string query = null;
            string url = Serve(async c =>
            {
                query = c.Request.Url.Query;
                var body = new MemoryStream();
                await c.Request.InputStream.CopyToAsync(body);
                received = body.Length;
                await Reply(c, "{\"name\":\"ok\"}");
            }, out var listener);
            using (listener)
            {
                var progress = new List<(long, long)>();
                var result = await Client().Upload<Info>(url + "upload", null, file, "media/a b.mp4", (done, total) => progress.Add((done, total)));
                Assert.Equal(200, result.Code);
                Assert.Equal("ok", result.Data.Name);
                Assert.Equal(300_000, received);
                Assert.Equal((300_000L, 300_000L), progress[^1]);
                Assert.Equal("?targetDir=media&fileName=a+b.mp4", query);
            }
        }

        [Fact]
        public async Task DownloadWritesFileWithProgress()
        {
            byte[] content = Enumerable.Range(0, 50_000).Select(i => (byte)i).ToArray();
            string url = Serve(async c =>
            {
                c.Response.ContentLength64 = content.Length;
                await c.Response.OutputStream.WriteAsync(content);
                c.Response.Close();
            }, out var listener);
            using (listener)
            {
                string local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "log.zip");
                long last = 0;
                var result = await Client().Download<object>(url, null, local, "?filePath=/log.zip", (done, total) => last = done, TimeSpan.FromSeconds(10));
                Assert.Equal(200, result.Code);
                Assert.Equal(content, File.ReadAllBytes(local));
                Assert.Equal(content.Length, last);
                Assert.False(File.Exists(local + ".tmp"));
            }
        }

        [Fact]
        public async Task DownloadOfJsonReplyIs516AndWritesNothing()
        {
            string url = Serve(c => Reply(c, "{\"error\":\"no file\"}"), out var listener);
            using (listener)
            {
                string local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "log.zip");
                var result = await Client().Download<object>(url, null, local, "", (_, _) => { }, TimeSpan.FromSeconds(10));
                Assert.Equal(516, result.Code);
                Assert.False(File.Exists(local));
            }
        }

        [Fact]
        public async Task ChunkedDownloadWithoutLengthIsNotSuccess()
        {
            string url = Serve(async c =>
            {
                c.Response.SendChunked = true;
                await c.Response.OutputStream.WriteAsync(new byte[1000]);
                c.Response.Close();
            }, out var listener);
            using (listener)
            {
                string local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "log.zip");
                var result = await Client().Download<object>(url, null, local, "", (_, _) => { }, TimeSpan.FromSeconds(10));
                Assert.Equal(512, result.Code);
                Assert.False(File.Exists(local));
            }
        }

        [Fact]
        public async Task SlowReplyTimesOutAs513()
        {
            string url = Serve(async c => { await Task.Delay(3000); await Reply(c, "{}"); }, out var listener);
            using (listener)
            {
                var result = await Client().Get<Info>(url, null, null, null, TimeSpan.FromMilliseconds(300));
                Assert.Equal(513, result.Code);
                Assert.Null(result.Data);
            }
        }

        [Fact]
        public async Task CancelledDownloadStopsWhileBodyStalls()
        {
            string url = Serve(async c =>
            {
                c.Response.ContentLength64 = 1_000_000;
                await c.Response.OutputStream.WriteAsync(new byte[10_240]);
                await c.Response.OutputStream.FlushAsync();
                await Task.Delay(15_000);
            }, out var listener);
            using (listener)
            {
                string local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "big.zip");
                using var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(500));
                var result = await Client().Download<object>(url, null, local, "", (_, _) => { }, TimeSpan.FromSeconds(60), cancel.Token)
                    .WaitAsync(TimeSpan.FromSeconds(10));
                Assert.NotEqual(200, result.Code);
                Assert.False(File.Exists(local));
            }
        }

        private static string ServeWebSocket(Func<System.Net.WebSockets.WebSocket, Task> session, out HttpListener listener)
        {
            string url = Serve(async c => await session((await c.AcceptWebSocketAsync(null)).WebSocket), out listener);
            return url.Replace("http://", "ws://");
        }

        private static async Task<string> ReceiveText(System.Net.WebSockets.WebSocket socket)
        {
            var buffer = new byte[4096];
            var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            return Encoding.UTF8.GetString(buffer, 0, result.Count);
        }

        [Fact]
        public async Task WebSocketSendsAndReceivesTopicMessages()
        {
            var fromClient = new TaskCompletionSource<string>();
            string url = ServeWebSocket(async socket =>
            {
                fromClient.SetResult(await ReceiveText(socket));
                await socket.SendAsync(Encoding.UTF8.GetBytes("{\"topic\":\"play_event\",\"data\":{\"value\":1}}"), WebSocketMessageType.Text, true, CancellationToken.None);
                await ReceiveText(socket);
            }, out var listener);
            using (listener)
            {
                var received = new TaskCompletionSource<(string, string, string)>();
                var client = new BrireriaWebSocketClient("SN1", url, 1)
                {
                    OnMessageReceived = (sn, topic, data) => received.TrySetResult((sn, topic, Encoding.UTF8.GetString(data.Span)))
                };
                Assert.True(await client.AutoConnectAsync(1));
                Assert.True(client.IsConnected);
                var message = new WSMessage<SubcriptionData> { topic = "subscriptions_topic", data = new SubcriptionData(["play_event"], true) };
                Assert.True(await client.SendMessageAsync(message.topic, message));

                Assert.Equal("{\"topic\":\"subscriptions_topic\",\"data\":{\"topics\":[\"play_event\"],\"isSticky\":true}}", await fromClient.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                var (sn, topic, json) = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
                Assert.Equal(("SN1", "play_event"), (sn, topic));
                Assert.Contains("\"value\":1", json);
                await client.DisposeAsync();
            }
        }

        [Fact]
        public async Task WebSocketReconnectsAfterServerCloses()
        {
            int sessions = 0;
            string url = ServeWebSocket(async socket =>
            {
                if (Interlocked.Increment(ref sessions) == 1)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "restart", CancellationToken.None);
                    return;
                }
                await ReceiveText(socket);
            }, out var listener);
            using (listener)
            {
                var reconnected = new TaskCompletionSource<bool>();
                var client = new BrireriaWebSocketClient("SN1", url, 1);
                Assert.True(await client.AutoConnectAsync(1));
                client.ConnectionStatusChanged = (c, status) =>
                {
                    if (status == WebSocketConnectionState.Connected.ToString() && c.IsTryReConnect)
                    {
                        reconnected.TrySetResult(true);
                    }
                };
                Assert.True(await reconnected.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                await client.DisposeAsync();
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public async Task WebSocketConnectWithoutServerFails()
        {
            var client = new BrireriaWebSocketClient("SN1", $"ws://127.0.0.1:{FreePort()}", 0);
            Assert.False(await client.AutoConnectAsync(2));
            Assert.False(client.IsConnected);
            Assert.False(await client.SendMessageAsync("x", "{}"));
        }

        /// <summary>
        /// Search packet "SEARCH" padded to 24 bytes; a reply parses when it starts with "INFO".
        /// </summary>
        private class TestConvert : IUdpPackageConvert
        {
            public byte[] OnCreatePackage(byte[] buffer = null, int offset = 0, int count = 0) => Encoding.ASCII.GetBytes("SEARCH".PadRight(24));

            public string OnParsePackage(byte[] buffer)
            {
                string text = Encoding.ASCII.GetString(buffer);
                return text.StartsWith("INFO") ? text.Trim() : "";
            }
        }

        private static async Task<(string, string)> Search(string reply)
        {
            using var terminal = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var found = new TaskCompletionSource<(string, string)>();
            var client = new NetUdpClient(new TestConvert(), 0, (result, host) => found.TrySetResult((result, host)));
            client.Start(0);
            try
            {
                client.SearchSingleIPs(["127.0.0.1"], ((IPEndPoint)terminal.Client.LocalEndPoint).Port);
                var request = await terminal.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
                Assert.Equal("SEARCH", Encoding.ASCII.GetString(request.Buffer).Trim());
                await terminal.SendAsync(Encoding.ASCII.GetBytes(reply.PadRight(24)), request.RemoteEndPoint);
                return await found.Task.WaitAsync(TimeSpan.FromSeconds(2));
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public async Task UdpSearchReplyReachesListener()
        {
            Assert.Equal(("INFO {\"sn\":\"A1\"}", "127.0.0.1"), await Search("INFO {\"sn\":\"A1\"}"));
        }

        [Fact]
        public async Task UdpReplyThatDoesNotParseIsDropped()
        {
            await Assert.ThrowsAsync<TimeoutException>(() => Search("GARBAGE"));
        }

        private class Receiver : TcpSession
        {
            public readonly TaskCompletionSource<short> Packet = new();
            public readonly TaskCompletionSource Disconnected = new();
            public Receiver() : base(false) { }
            protected override void OnPacketReceived(int sequence, short type, short what, int arg, byte[] buffer, int offset, int count) => Packet.TrySetResult(what);
            protected override void OnDisconnected() => Disconnected.TrySetResult();
        }

        private static byte[] Header(short what, int dataLength, bool goodSum)
        {
            var header = new byte[24];
            BitConverter.GetBytes(1313822273).CopyTo(header, 0);
            BitConverter.GetBytes((short)21072).CopyTo(header, 8);
            BitConverter.GetBytes(what).CopyTo(header, 10);
            BitConverter.GetBytes(dataLength).CopyTo(header, 16);
            BitConverter.GetBytes((short)(MiscHelper.CheckSum(header, 0, 22) + (goodSum ? 0 : 1))).CopyTo(header, 22);
            return header;
        }

        /// <summary>
        /// Connects a receiving session to a local peer that sends the bytes.
        /// </summary>
        private static async Task<Receiver> Receive(byte[] bytes)
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                var receiver = new Receiver();
                receiver.ConnectTo("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
                receiver.StartReceiving();
                var peer = await server.AcceptTcpClientAsync();
                await peer.GetStream().WriteAsync(bytes);
                return receiver;
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task BadHeaderOrOversizeLengthDoesNotHangReceiving()
        {
            var afterBadSum = await Receive([.. Header(1, 0, false), .. Header(7, 0, true)]);
            Assert.Equal(7, await afterBadSum.Packet.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            afterBadSum.Close();
            var oversize = await Receive([.. Header(2, 20_000_000, true), .. Header(7, 0, true)]);
            await oversize.Disconnected.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.False(oversize.Packet.Task.IsCompleted);
        }

        private class NoNetwork : INetwork
        {
            public void performRequest(IRequest jRequest) { }
        }

        [Fact]
        public async Task TimedOutRequestLeavesTheQueue()
        {
            var queue = new RequestQueue(new NoNetwork());
            var request = new Request((short)1, 0, 0, (short)0, null, 0, null, null) { Timeout = 100 };
            Assert.Same(request, queue.Add(request));
            Assert.Same(request, queue.GetRequestBy(request.Sequence));
            await Task.Delay(1000);
            Assert.Null(queue.GetRequestBy(request.Sequence));
        }

        [Fact]
        public void FtpDownloadCopiesThroughLibcurl()
        {
            string source = Path.GetTempFileName();
            File.WriteAllBytes(source, Enumerable.Range(0, 70_000).Select(i => (byte)(i * 7)).ToArray());
            string target = source + ".copy";
            long last = 0;
            bool ok = new FtpManager("127.0.0.1", 21, "", "").DownloadFtpFile(target, new Uri(source).AbsoluteUri, (now, total) => last = now);
            Assert.True(ok);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
            Assert.Equal(70_000, last);
        }

        [Fact]
        public void FtpDeleteWithoutServerReportsCurlError()
        {
            var ftp = new FtpManager("127.0.0.1", FreePort(), "admin", "pw");
            Assert.True(ftp.InitCurl());
            ftp.ConnectCurl(2, 5);
            Assert.Equal(7, (int)ftp.DeleteFile("/media", "a.mp4")); // CURLE_COULDNT_CONNECT
            ftp.CloseCurl();
        }
    }
}
