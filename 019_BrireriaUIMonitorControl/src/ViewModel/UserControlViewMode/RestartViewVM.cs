/*
 * View model for a restart view that turns two button commands into calls on delegates the host
 * assigns. The restart command invokes RestartAction, and the enter command asks NavigateAction to
 * go to the power page. Both commands are built on first read and can always execute. When no
 * delegate has been assigned, the command does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.Models;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class RestartViewVM : UiDeviceSelectedViewModel
    {
        #region 命令

        /// <summary>
        /// 立即重启的命令
        /// </summary>
        private ICommand _reStartCommand;

        public ICommand ReStartCommand
        {
            get
            {
                // Created once and cached, so every binding gets the same command instance; the
                // predicate returns true, so the command is never disabled.
                if (_reStartCommand == null)
                    _reStartCommand = new DelegateCommand<object>(StartCommand, s => { return true; });
                return _reStartCommand;
            }
        }

        /// <summary>
        /// 进入页面的命令
        /// </summary>
        private ICommand _enterCommand;

        public ICommand EnterCommand
        {
            get
            {
                if (_enterCommand == null)
                    _enterCommand = new DelegateCommand<object>(JumpPage, s => { return true; });
                return _enterCommand;
            }
        }
        #endregion

        #region 对外属性

        /// <summary>
        /// 跳转页面
        /// </summary>
        public Action<EnterEnum> NavigateAction { get; set; }

        /// <summary>
        /// 立即重启
        /// </summary>
        public Action RestartAction { get; set; }
        #endregion

        public RestartViewVM() : base(true)
        {
        }
        /// <summary>
        /// Left empty, so a change of tree selection has no effect on this view.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
        }

        private void StartCommand(object obj)
        {
            RestartAction?.Invoke();
        }
        private void JumpPage(object obj)
        {
            if (NavigateAction != null)
            {
                NavigateAction(EnterEnum.Power);
            }
        }
    }
}
