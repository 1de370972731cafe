/*
 * Holds a bindable title for a player control; the title starts as a fixed default text and
 * changes only through its setter.
 */
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{

  
    public class PlayerControlVM : UiDeviceSelectedViewModel
    {


        public string TitleInfo
        {
            get => _titleInfo;
            set => SetProperty(ref _titleInfo, value);
        }



        /// <summary>
        /// Initial value that TitleInfo returns until the setter runs.
        /// </summary>
        private string _titleInfo = "排期景区宣传";
        public PlayerControlVM() : base(true)
        {
            
        }
        /// <summary>
        /// The empty body means selecting a tree item leaves TitleInfo unchanged and does not run
        /// the base handler.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
        }
    }
}
