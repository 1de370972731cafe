/*
 * Shows what the selected device tree item is displaying. Selecting an item fills in the device
 * name, program name and duration, points the shared StreamManager at a stream, and raises
 * OnChangeDisplayState with Loading. The constructor adds a handler to StreamManager's
 * display-state delegate. That handler stores each new state on the manager and forwards it
 * through OnChangeDisplayState. Clearing the selection blanks the three texts.
 */
using System;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Bll.DisplayEcho;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.Device.ViewModel
{
    public class DisplayEchoViewModel : UiDeviceSelectedViewModel
    {
        private EventHandler<MediaDisplayState> _onChangeDisplayState;

        private string _deviceName;

        private string _programName;

        private string _programDuration;

        public DisplayEchoViewModel() : base(true)
        {
            // Combining with + keeps the handlers already registered, and every instance created
            // adds one more.
            StreamManager.Instance.SetOnMediaDisplayStateChanged(StreamManager.Instance.GetOnMediaDisplayStateChanged() + ((sender, e) =>
            {
                StreamManager.Instance.DisplayState = e;
                SetUpDisplayState(StreamManager.Instance.DisplayState);
            }));
        }
        private void SetUpDisplayState(MediaDisplayState e)
        {
            // Nothing is raised while no handler has been assigned to OnChangeDisplayState.
            OnChangeDisplayState?.Invoke(this, e);
        }
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model == null)
            {
                DeviceName = "";
                ProgramName = "";
                ProgramDuration = "";
                return;
            }
            UpdateDisplayEchoStatus(model);
        }

        private void UpdateDisplayEchoStatus(TreeItemModel model)
        {
            if (model == null)
            {
                return;
            }
            DeviceName = model.Name;
            // These two values are literals and do not depend on the selected model.
            ProgramName = "新节目2025022510160812";
            ProgramDuration = "03:50";
            StreamManager.Instance.UpdateStreamMedia(@"rtmp://liteavapp.qcloud.com/live/liteavdemoplayerstreamid");
            SetUpDisplayState(MediaDisplayState.Loading);
        }

        /// <summary>
        /// A view assigns its handler here; the assignment goes through SetProperty and raises
        /// change notification.
        /// </summary>
        public EventHandler<MediaDisplayState> OnChangeDisplayState
        {
            get => _onChangeDisplayState;
            set => SetProperty(ref _onChangeDisplayState, value);
        }

        public string DeviceName
        {
            // All three getters turn null into "", so bindings never receive null.
            get => _deviceName ?? "";
            set => SetProperty(ref _deviceName, value);
        }
        public string ProgramName
        {
            get => _programName ?? "";
            set => SetProperty(ref _programName, value);
        }
        public string ProgramDuration
        {
            get => _programDuration ?? "";
            set => SetProperty(ref _programDuration, value);
        }
    }
}
