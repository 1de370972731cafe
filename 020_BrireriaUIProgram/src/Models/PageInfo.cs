/*
 * View model for one page of a play list, exposing its number, name, thumbnail, selection, delete
 * and error flags to bindings. The owning ProgramModel renumbers pages and sets IsDelete. Renaming
 * goes through LostFocusCommand. The edited TextBox carries the owning ProgramModel in its Tag.
 * The new name is checked locally and then against the play list service, and only a successful
 * service update changes Name. Validation failures show an error and put the old name back in the
 * box.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.UI.Common;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;

namespace Brireria.UI.Program.Models;

/// <summary>
/// 节目单每页信息
/// </summary>
public class PageInfo : ViewModelBase
{
    /// <summary>
    ///页码
    /// </summary>
    private int _serialNumber;

    /// <summary>
    ///页名
    /// </summary>
    private string _name;

    /// <summary>
    ///UUID
    /// </summary>
    private Guid _uuid;

    /// <summary>
    ///选中状态
    /// </summary>
    private bool _isSelected;

    /// <summary>
    /// 是否可以删除
    /// </summary>
    private bool _isDelete;

    /// <summary>
    /// 是否显示节目运行错误标志
    /// </summary>
    private bool _isShowErrorTipIcon;

    private string _imageSource;

    /// <summary>
    /// Writes the fields directly, so construction raises no change notifications; IsSelected,
    /// IsDelete and IsShowErrorTipIcon start false.
    /// </summary>
    public PageInfo(string name, int serialNumber, Guid uuid, string thumbnail)
    {
        _serialNumber = serialNumber;
        _name = name;
        _uuid = uuid;
        _imageSource = thumbnail;
    }

    public int SerialNumber
    {
        set { SetProperty(ref _serialNumber, value); }
        get { return _serialNumber; }
    }

    public string Name
    {
        set { SetProperty(ref _name, value); }
        get { return _name; }
    }

    public Guid Uuid
    {
        set { SetProperty(ref _uuid, value); }
        get { return _uuid; }
    }

    public bool IsSelected
    {
        set { SetProperty(ref _isSelected, value); }
        get { return _isSelected; }
    }

    public bool IsDelete
    {
        set { SetProperty(ref _isDelete, value); }
        get { return _isDelete; }
    }

    public bool IsShowErrorTipIcon
    {
        set { SetProperty(ref _isShowErrorTipIcon, value); }
        get { return _isShowErrorTipIcon; }
    }

    public string ImageSource
    {
        get => _imageSource;
        set
        {
            // Unlike the other setters, this raises the notice even when the value is unchanged,
            // so bindings re-read it on every assignment.
            _imageSource = value;
            RaisePropertyChanged("ImageSource");
        }
    }

    public ICommand LostFocusCommand
    {
        get
        {
            // A new command is built on each read of the property, and its can-execute always
            // returns true.
            return new DelegateCommand<TextBox>((textBox) =>
            {
                // Leaving the box with no box or with the name untouched does nothing.
                if (textBox == null || Name == textBox.Text)
                {
                    return;
                }

                // The Tag must hold the owning ProgramModel, whose Uuid scopes both the duplicate
                // check and the update.
                if (textBox.Tag is not ProgramModel program)
                {
                    return;
                }

                var renameStr = textBox.Text.Trim();
                if (string.IsNullOrEmpty(renameStr))
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Common_RenameEmpty"), ResultType.Error);
                    textBox.Text = Name;
                    return;
                }

                // Accepts 1 to 64 characters drawn from letters, digits, combining marks, space
                // and the listed symbols; for example "Page 2" passes while "a/b" fails on the
                // slash.
                if (!RegexHelper.IsTryMatch(renameStr,
                        @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$"))
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Common_RenameFailed"),
                        ResultType.Error);
                    textBox.Text = Name;
                    return;
                }

                if (BLL.Program.PlayListService.Instance.CheckPageNameIsExists(program.Uuid, renameStr))
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Program_NameExists"),
                        ResultType.Error);
                    textBox.Text = Name;
                    return;
                }

                // The page is identified by this instance's Uuid, along with the old name.
                if (BLL.Program.PlayListService.Instance.UpdatePageName(program.Uuid, Uuid, Name,
                        renameStr))
                {
                    // Name is updated only after the service confirms the change.
                    Name = renameStr;
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Device_RenameSuccess"),
                        ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                        ResultType.Error);
                }
            },
                (arg) => { return true; });
        }
    }
}
