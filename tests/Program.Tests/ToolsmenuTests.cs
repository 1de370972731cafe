using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.CheckUpdate;
using Brireria.Bll.Software.CheckUpdate;
using Brireria.UI.Toolsmenu.View.SSHResource.Resource;
using CloudStandIn;
using Config;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SSH shell page without a server: the terminal it writes the shell's output into and
    /// sends the typed keys from; and the update check.
    /// </summary>
    public class ToolsmenuTests
    {
        [Fact]
        public void ShellOutputIsLaidOutAndTypedKeysGoToTheShell()
        {
            var terminal = new TerminalBase(20, 4);
            var sent = "";
            terminal.Input += text => sent += text;

            terminal.SendInput("ls\r");
            terminal.Write("$ ls\r\n\x1b[01;34mlogs\x1b[0m  a.txt\r\n\x1b]0;admin@led\a$ ");

            var lines = terminal.GetLines(out int row, out int column);
            Assert.Equal("ls\r", sent);
            Assert.Equal(new[] { "$ ls", "logs  a.txt", "$", "" }, lines);
            Assert.Equal((2, 2), (row, column));
        }

        [Fact]
        public void LineEditingSequencesRewriteTheCurrentLine()
        {
            var terminal = new TerminalBase(20, 2);
            // bash's answer to a backspace: cursor left one, then erase to the end of the line.
            terminal.Write("$ lss\b\x1b[K\x1b[2D\x1b[@x");

            Assert.Equal("$ xls", terminal.GetLines(out _, out int column)[0]);
            Assert.Equal(3, column);
        }

        [Fact]
        public void OutputBelowTheLastRowScrollsAndLongLinesWrap()
        {
            var terminal = new TerminalBase(4, 2);
            terminal.Write("1\r\n2\r\nabcdef");

            Assert.Equal(new[] { "abcd", "ef" }, terminal.GetLines(out _, out _));
        }

        [Fact]
        public void ShrinkingKeepsTheCursorLineOnScreen()
        {
            var terminal = new TerminalBase(10, 4);
            terminal.Write("a\r\nb\r\nc\r\n$ ");
            terminal.Resize(10, 2);

            Assert.Equal(new[] { "c", "$" }, terminal.GetLines(out int row, out _));
            Assert.Equal(1, row);
        }

        /// <summary>
        /// CheckUpdateService's request, sent in the blocking form: its callback form posts
        /// through the WPF dispatcher.
        /// </summary>
        [Fact]
        public async Task UpdateServerReplyIsReadAndItsVersionCodeCompared()
        {
            var port = EndToEndTests.FreePort();
            await using var cloud = await CloudHost.StartAsync(new CloudOptions { Port = port, DataFolder = Directory.CreateTempSubdirectory().FullName, VersionName = "V4.1.0", VersionCode = "4100000000" });

            var reply = await Task.Run(() => HttpsProtocol.Instance.Get<CheckUpdateResult>($"http://127.0.0.1:{port}/ViplexExpressV4.0/ProductUpgradeDescription.json?1"));

            Assert.Equal("V4.1.0", reply.Data.ProductVersion);
            Assert.True(reply.Data.IsUpdateAvailable(CommonAppConfig.VersionCode));
            Assert.False(reply.Data.IsUpdateAvailable(4100000000));
        }

        [Fact]
        public async Task UpdateCheckWithoutItsConfigReportsTheConfigError()
        {
            var result = await CheckUpdate();
            Assert.Equal((false, CheckUpdateResult.ErrorCodeConfigNull), (result.IsSuccess, result.Code));
        }

        private static async Task<ResultData<CheckUpdateResult>> CheckUpdate()
        {
            var reply = new TaskCompletionSource<ResultData<CheckUpdateResult>>();
            await NormalSingleton<CheckUpdateService>.Instance.CheckUpdate(r => reply.TrySetResult(r));
            return await reply.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

    }
}
