using System;
using System.Text;
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Toolsmenu.View.SSHResource.Data;
using Brireria.UI.Toolsmenu.View.SSHResource.Resource;
using brireria.Core.Device.Model.Device;
using Renci.SshNet;

namespace Brireria.UI.Toolsmenu.ViewModel
{
    /// <summary>
    /// SSH终端：跟随设备树选中的设备，把shell输出写入终端，把终端输入写回shell
    /// </summary>
    public class SSHShellViewModel : UiDeviceSelectedViewModel
    {
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();
        private ShellStream _stream;
        private int _columns = 160;
        private int _rows = 40;

        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// 选中设备变更
        /// </summary>
        public event EventHandler DeviceChanged;

        public DeviceModel CurrentDeviceModel { get; private set; }

        public TerminalBase Terminal { get; private set; }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel deviceItem && deviceItem.DeviceModel != null)
            {
                CurrentDeviceModel = deviceItem.DeviceModel;
                DeviceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A new terminal is made for each session; its keys go to the shell and everything the
        /// shell prints is written to it.
        /// </summary>
        internal void Connect(IWindowStreamNotifier notifier, ShellStream stream, ConnectionSettings settings)
        {
            _stream = stream;
            var terminal = new TerminalBase(_columns, _rows);
            terminal.Input += text =>
            {
                try
                {
                    stream.Write(text);
                    stream.Flush();
                }
                catch (Exception ex)
                {
                    Error?.Invoke(this, new ErrorEventArgs(ex.Message));
                }
            };
            notifier.DataAvailable += (sender, e) => ReadOutput(notifier.Stream, terminal);
            Terminal = terminal;
            NLogHelper.LogDebug($"SSH已连接: {settings.ServerAddress}:{settings.ServerPort}");
        }

        /// <summary>
        /// Reads what the shell has sent; a character split between two reads is kept by the
        /// decoder until its last byte arrives.
        /// </summary>
        private void ReadOutput(System.IO.Stream stream, TerminalBase terminal)
        {
            try
            {
                var buffer = new byte[4096];
                int count = stream.Read(buffer, 0, buffer.Length);
                var chars = new char[_decoder.GetCharCount(buffer, 0, count)];
                _decoder.GetChars(buffer, 0, count, chars, 0);
                terminal.Write(new string(chars));
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex.Message));
            }
        }

        /// <summary>
        /// 终端行列数变化
        /// </summary>
        public void ChangeSize(int columns, int rows)
        {
            if (columns <= 0 || rows <= 0)
            {
                return;
            }
            _columns = columns;
            _rows = rows;
            Terminal?.Resize(columns, rows);
            try
            {
                _stream?.ChangeWindowSize((uint)columns, (uint)rows, 0, 0);
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex.Message));
            }
        }
    }
}
