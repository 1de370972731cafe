/*
 * Groups timing policies under one Type label, which starts empty rather than null, with an Enable
 * flag. Replacing PowerTimingPolicyList notifies through SetProperty, while adds and removes are
 * reported by the ObservableCollection itself.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.ObjectModel;

namespace Brireria.UI.MonitorControl.Models
{
    public class PowerLabelPolicyModel : ViewModelBase
    {
        private string _type = string.Empty;
        public string Type { get => _type; set => SetProperty(ref _type, value); }

        private bool _enable;

        public bool Enable { get => _enable; set => SetProperty(ref _enable, value); }

        private ObservableCollection<PowerTimingPolicyModel> _powerTimingPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
        public ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList
        {
            get => _powerTimingPolicyList;
            set
            {
                SetProperty(ref _powerTimingPolicyList, value);
            }
        }
    }
}
