/*
 * Backs the rename dialog for a media library entry. The constructor seeds Alias with the file
 * name minus its extension and wires the commands, and the Loaded command later sets Alias to the
 * full FileName. Confirm hands Alias to ConfirmCallback without closing anything, while Cancel
 * closes the window passed as its parameter. Validation through IDataErrorInfo never reports an
 * error, and it sets IsConfirm to true each time a property is checked.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;

using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Models;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    /// <summary>
    /// 重命名视图模型
    /// </summary>
    public class RenameTableViewModel : ViewModelBase, IDataErrorInfo
    {
        private WidgetMediaStore _widgetMedia;
        private Window _window;
        private string _alias;
        
        #region 属性

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value, true);
        }

        private bool _isConfirm;


        public bool IsConfirm
        {
            get => _isConfirm;
            set => SetProperty(ref _isConfirm, value, true);

        }

        // 确认按钮命令
        public ICommand ConfirmCmd { get; set; }

        // 取消按钮命令
        public ICommand CancelCmd { get; set; }

        public DelegateCommand<object> CloseCommand { get; private set; }
        
        public Action<string> ConfirmCallback { get; set; }



        /// <summary>
        /// 加载事件
        /// </summary>
        public ICommand Loaded { get; set; }

        public void OnLoaded(object obj)
        {
            // Unlike the constructor, this keeps the extension, so "report.docx" stays
            // "report.docx" rather than becoming "report".
            Alias = _widgetMedia.FileName;
        }

        /// <summary>
        /// 备注栏文本
        /// </summary>
        private string _supportedSymbolsTip = $"{ResourceDictionaryManager.GetResource("Device_RenameTip1")}\n{ResourceDictionaryManager.GetResource("Device_RenameTip2")}\n{ResourceDictionaryManager.GetResource("Device_RenameTip3")}";

        /// <summary>
        /// 备注栏文本
        /// </summary>
        public string SupportedSymbolsTip
        {
            get => _supportedSymbolsTip;
            set
            {
                SetProperty(ref _supportedSymbolsTip, value, true);
            }
        }

        #endregion

        public RenameTableViewModel(WidgetMediaStore widgetMedia)
        {
            _widgetMedia = widgetMedia;
            Alias = Path.GetFileNameWithoutExtension(widgetMedia.FileName);            
            // The always-true predicates keep these commands enabled at all times.
            ConfirmCmd = new DelegateCommand<object>(OnConfirm, arg => true);
            CancelCmd = new DelegateCommand<object>(OnCancel, arg => true);
            Loaded = new DelegateCommand<object>(OnLoaded, arg => true);
        }

        //确认修改名称
        public  void OnConfirm(object obj)
        {
            //防止modol窗体不在最上层
            if (obj is Window window)
            {
                // The window is only stored here; nothing in this method closes it.
                _window = window;
            }

            // With no callback assigned, confirming has no further effect.
            ConfirmCallback?.Invoke(Alias);

        }

        //取消修改名称
        private void OnCancel(object obj)
        {
            if (obj is Window window)
            {
                window.Close();
            }
        }




        #region 数据验证 IDataErrorInfo

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event declared just above in this class.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Error => null;

        /// <summary>
        /// Returns null for every column, so no validation error is ever shown; each lookup also
        /// sets IsConfirm to true.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // 默认不显示校验框
                IsConfirm = true;

                return null;
            }
        }

        #endregion
    }
}
