using System.Net;
using System.Net.Sockets;
using System.Text;
using PingBoss;
using PingBoss.Mode;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// PingBossServer passes the whole cloud address as the template, so a 127.0.0.1 listener
    /// stands in for the cloud configuration service.
    /// </summary>
    public class PingBossTests
    {
        private static string Serve(int status, string body)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });
            return url;
        }

        [Fact]
        public void CloudTreeIsReadFromDataAndFilesDownload()
        {
            string url = Serve(200, "{\"code\":0,\"data\":{\"tree_node\":[{\"id\":3,\"name\":\"A\",\"update_time\":5},{\"id\":4,\"update_time\":0}]," +
                                    "\"tree_file\":{\"9\":{\"id\":9,\"tree_id\":3,\"file_size\":\"12\",\"local_path\":\"x\"}},\"tree_node_size\":{\"3\":\"12\"}}}");
            var helper = new CouldHttpHelper();

            var tree = helper.GetObjectResponse<RcfgxResponseV2>(url + "tree?lang={0}", "en");
            Assert.Equal(new[] { true, false }, tree.tree_node.Select(n => n.IsNeedModify));
            Assert.Equal((3, "12", null), (tree.tree_file[9].tree_id, tree.tree_file[9].file_size, tree.tree_file[9].local_path));
            Assert.Equal("12", tree.tree_node_size[3]);

            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "sub", "a.rcfgx");
            Assert.True(helper.DownLoadResponse(path, url + "file"));
            Assert.Contains("tree_node", File.ReadAllText(path));
        }

        [Fact]
        public void FailedReplyGivesNull()
        {
            string url = Serve(500, "{\"data\":{}}");
            var helper = new CouldHttpHelper();
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.rcfgx");

            Assert.Null(helper.GetObjectResponse<RcfgxResponseV2>(url + "{0}", ""));
            Assert.False(helper.DownLoadResponse(path, url));
        }
    }
}
