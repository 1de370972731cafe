/*
 * Collects an SSH user name and password in a dialog and hands control to a registered callback
 * once both are filled. A small event-args type carries an error message. ShellStreamNotifier
 * connects an SSH.NET ShellStream to a TerminalControl. Each DataReceived event releases a
 * semaphore that wakes a background loop. The loop drains the stream, raising DataAvailable inside
 * BeginChange/EndChange on the terminal. Stop sets a flag, closes the stream and releases the
 * semaphore so the loop can exit.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

using System.Threading.Tasks;
using Brireria.Base.Log;
using Brireria.UI.Toolsmenu.View.SSHResource;
using Brireria.UI.Toolsmenu.View.SSHResource.Resource;
using System.Threading;
using System.Windows.Controls;

namespace Brireria.UI.Toolsmenu.ViewModel
{
    /// <summary>
    /// SSH连接
    /// </summary>
    public class SSHConnectViewModel : ViewModelBase
    {
        /// <summary>
        /// Set through BindSuccessEvent; OnConfirm calls it without a null check, so it must be
        /// bound before confirming.
        /// </summary>
        public Action VerifySuccess { get; set; }

        private bool _isClose= true;
        /// <summary>
        /// 关闭
        /// </summary>
        public bool IsClose
        {
            get { return _isClose; }
            set
            {
                SetProperty(ref this._isClose, value);
            }
        }

        private string _user;
        public string User
        {
            get { return _user; }
            set
            {
                SetProperty(ref this._user, value);
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                // Accepts only printable ASCII from 0x21 to 0x7E, so spaces and non-ASCII
                // characters fail. For example, "ab c" is rejected because of the space.
                var allowedCharacters = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9\x21-\x7e]*$", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));
                var chineseCharacters = new System.Text.RegularExpressions.Regex(@"[\u4e00-\u9fa5]", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));

                // A rejected value is dropped silently: the previous password stays and no change
                // is raised.
                if (!allowedCharacters.IsMatch(value) || chineseCharacters.IsMatch(value))
                {
                    // 如果输入不合法，不进行更新
                    return;
                }
                SetProperty(ref this._password, value);
            }
        }

        public SSHConnectViewModel()
        {
            this.ConfirmCmd = new DelegateCommand<object>(p => OnConfirm(p), p => true);
            this.CancelCmd = new DelegateCommand<object>(p => OnCancel(p), p => true);
        }

        public void BindSuccessEvent(Action verifySuccess)
        {
            VerifySuccess = verifySuccess;
        }

        #region Commands

        public ICommand ConfirmCmd { get; set; }
        public ICommand CancelCmd { get; set; }

        #endregion Commands

        public void OnConfirm(object obj)
        {
            // Blank input only logs; the dialog stays open and the callback does not run.
            if (string.IsNullOrWhiteSpace(User))
            {
                NLogHelper.LogDebug("用户名不能为空");
                return;
            }
            if (string.IsNullOrWhiteSpace(Password))
            {
                NLogHelper.LogDebug("密码不能为空");
                return;
            }
            // The callback runs before the window closes, so it can still read User and Password
            // from this view model.
            VerifySuccess.Invoke();
            if (obj != null)
            {
                Window win = obj as Window;
                win.Close();
            }
        }

        public void OnCancel(object obj)
        {
            if (obj != null)
            {
                Window win = obj as Window;
                win.Close();
            }
        }


    }

    public class ErrorEventArgs : EventArgs
    {
        public string Message { get; }

        public ErrorEventArgs(string message)
        {
            this.Message = message;
        }
    }

    internal class ShellStreamNotifier : IWindowStreamNotifier, IStreamNotifier
    {
        private readonly TerminalControl terminal;
        private readonly Renci.SshNet.ShellStream stream;
        /// <summary>
        /// Starts at zero so the loop blocks until data arrives, Start primes it or Stop wakes it.
        /// </summary>
        private readonly SemaphoreSlim received = new SemaphoreSlim(0);
        private bool stopped;
        public Stream Stream => this.stream;
        public event EventHandler<DataAvailableEventArgs> DataAvailable;

        public ShellStreamNotifier(TerminalControl terminal, Renci.SshNet.ShellStream stream)
        {
            this.terminal = terminal;
            this.stream = stream;
        }

        public void Start()
        {
            // Cleared so a notifier stopped earlier can be started again.
            this.stopped = false;
            this.stream.DataReceived += this.Stream_DataReceived;

            Task.Run(() =>
            {
                while (true)
                {
                    // Several DataReceived events may add releases during one drain. The extra
                    // wake-ups find no data and return to waiting.
                    this.received.Wait();

                    if (this.stopped)
                    {
                        break;
                    }
                    while (this.stream.DataAvailable)
                    {
                        this.terminal.BeginChange();
                        if (DataAvailable != null)
                        {
    
                            // While the handler runs, a helper task calls CycleChange on the
                            // terminal every 50 ms. It ends at its next check after done is set.
                            bool done = false;
                            Task.Run(() =>
                            {
                                while (!done)
                                {
                                    Thread.Sleep(50);
                                    if (done)
                                    {
                                        break;
                                    }
                                    this.terminal.CycleChange();
                                }
                            });
                            try
                            {
                                // Exceptions from handlers are logged and swallowed, so done is
                                // still set and EndChange still runs.
                                DataAvailable(this, new DataAvailableEventArgs(0));
                            }
                            catch (Exception ex)
                            {
                                NLogHelper.LogDebug(ex.ToString());
                            }
                            done = true;
                        }
                        this.terminal.EndChange();
                    }
                }
            });

            // Gives the loop one pass right away, so data buffered before the handler was attached
            // is also read.
            this.received.Release();
        }

        public void Stop()
        {
            this.stopped = true;
            this.stream.Close();
            // Wakes the waiting loop so it sees stopped and leaves.
            this.received.Release();
        }

        private void Stream_DataReceived(object sender, Renci.SshNet.Common.ShellDataEventArgs e)
        {
            this.received.Release();
        }
    }
}
