/*
 * Contract for view models that are told when a TreeItemModel changes.
 */
using Brireria.Bll.Model.Device;

namespace Brireria.UI.Common.ViewModel;

/// <summary>
/// 设备改变通告ViewModel
/// </summary>
public interface IDeviceChangedViewModel
{
    void OnTreeItemModelChanged(TreeItemModel model);
}
