/*
 * View model for a dialog that adds or edits one APN entry. The constructor either picks default
 * combo selections for a new entry or loads an existing ApnInfo into the bound properties. The
 * setters of CarrierName, Apn, Mcc and Mnc recompute their error flags and the confirm-enabled
 * state on each change. ConfirmCommand builds a fresh ApnInfo from the properties and hands it to
 * ConfirmAction, together with a callback that closes the window when it reports success. The
 * shared _apns list holds existing APN names for the duplicate check, and in edit mode the edited
 * entry's own name is taken out of it first.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.UI.Common.Component.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Brireria.UI.MonitorControl.View.FourG;

namespace Brireria.UI.MonitorControl.ViewModel.FourG
{
    public class ApnInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// In add mode only the combo selections are set, so AuthType becomes "-1" and both
        /// protocols become "IP". The text setters never run, which leaves every error flag and
        /// IsConfirmEnabled false until the user types. In edit mode with a null apnInfo nothing is
        /// set: Title stays empty and CanOperate stays false.
        /// </summary>
        public ApnInfoViewModel(bool isAdd, List<string> apns, ApnInfo? apnInfo = null)
        {
            _apns = apns;

            AuthTypeComboBoxList = InitAuthTypeComboBoxList();
            ProtocolComboBoxList = InitProtocolComboBoxList();
            // InitProtocolComboBoxList is called a second time so the roaming combo gets its own
            // collection and item objects, separate from the protocol combo.
            ApnroamingProtocolComboBoxList = InitProtocolComboBoxList();

            if (isAdd)
            {
                Title = ResourceDictionaryManager.GetResource("ApnInfo_Add");
                CanOperate = true;
                SelectedAuthTypeComboBox = AuthTypeComboBoxList.FirstOrDefault();
                SelectedProtocolComboBox = ProtocolComboBoxList.FirstOrDefault();
                SelectedApnroamingProtocolComboBox = ApnroamingProtocolComboBoxList.FirstOrDefault();
            }
            else
            {
                if (apnInfo is not null)
                {
                    // This must run before SetView, so that the Apn setter's duplicate check does
                    // not flag the entry's unchanged name. It mutates the list the caller passed
                    // in, and List.Remove drops only the first matching occurrence.
                    _apns.Remove(apnInfo.Apn);

                    Title = apnInfo.CarrierName;
                    // If no item's Value matches, FirstOrDefault yields null. The setter then
                    // skips the assignment and AuthType keeps its previous value; the same holds
                    // for the two protocol lines below.
                    SelectedAuthTypeComboBox = AuthTypeComboBoxList.FirstOrDefault(x => x.Value == apnInfo.Authtype);
                    SelectedProtocolComboBox = ProtocolComboBoxList.FirstOrDefault(x => x.Value == apnInfo.Protocol);
                    SelectedApnroamingProtocolComboBox = ApnroamingProtocolComboBoxList.FirstOrDefault(x => x.Value == apnInfo.ApnroamingProtocol);

                    SetView(apnInfo);
                    // Entries that are not user-defined open read-only. ConfirmCommand then just
                    // closes the window instead of saving.
                    CanOperate = apnInfo.IsUserDefined;
                }
            }
        }


        /// <summary>
        /// Names of the APNs that already exist. Apn values found here count as duplicates and
        /// block confirmation.
        /// </summary>
        private readonly List<string> _apns;
        public List<string> Apns => _apns;

        /// <summary>
        /// Auth type codes are stored as strings from "-1" to "3". Only the first two display names
        /// are localized; the rest are the fixed protocol names.
        /// </summary>
        private static ObservableCollection<ComboBoxMenuItem> InitAuthTypeComboBoxList()
        {
            return new ObservableCollection<ComboBoxMenuItem>
            {
                new ComboBoxMenuItem
                {
                    Name = ResourceDictionaryManager.GetResource("ApnInfo_NotSet"),
                    Value = "-1"
                },
                new ComboBoxMenuItem
                {
                    Name = ResourceDictionaryManager.GetResource("ApnInfo_None"),
                    Value = "0"
                },
                new ComboBoxMenuItem
                {
                    Name = "PAP",
                    Value = "1"
                },
                new ComboBoxMenuItem
                {
                    Name = "CHAP",
                    Value = "2"
                },
                new ComboBoxMenuItem
                {
                    Name = "PAP/CHAP",
                    Value = "3"
                }
            };
        }

        /// <summary>
        /// Maps display names to the stored protocol strings, for example "IPv4/IPv6" is stored as
        /// "IPV4V6".
        /// </summary>
        private static ObservableCollection<ComboBoxMenuItem> InitProtocolComboBoxList()
        {
            return new ObservableCollection<ComboBoxMenuItem>
            {
                new ComboBoxMenuItem
                {
                    Name="IPv4",
                    Value = "IP"
                },
                new ComboBoxMenuItem
                {
                    Name = "IPv6",
                    Value = "IPV6"
                },
                new ComboBoxMenuItem
                {
                    Name = "IPv4/IPv6",
                    Value = "IPV4V6"
                },
            };
        }

        private string _title = string.Empty;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value, true);
        }

        private bool _canOperate;
        public bool CanOperate
        {
            get => _canOperate;
            set => SetProperty(ref _canOperate, value, true);
        }


        private string _carrierName = string.Empty;
        public string CarrierName
        {
            get => _carrierName;
            set
            {
                SetProperty(ref _carrierName, value, true);
                // Any non-empty name clears the error; for example "A" passes and "" shows the
                // error.
                IsShowCarrierNameError = value.Length < 1;
                UpdataIsConfirmEnabled();
            }
        }

        private bool _isShowCarrierNameError = false;
        public bool IsShowCarrierNameError
        {
            get => _isShowCarrierNameError;
            set => SetProperty(ref _isShowCarrierNameError, value, true);
        }

        private string _apn = string.Empty;
        public string Apn
        {
            get => _apn;
            set 
            {
                SetProperty(ref _apn, value, true);
                // List<string>.Contains uses ordinal, case-sensitive equality. If "abc" exists,
                // "abc" is flagged but "ABC" is not.
                IsShowApnError = value.Length < 1 || _apns.Contains(value);
                UpdataIsConfirmEnabled(); 
            }
        }

        private bool _isShowApnError = false;
        public bool IsShowApnError
        {
            get => _isShowApnError;
            set => SetProperty(ref _isShowApnError, value, true);
        }

        private string _proxy = string.Empty;
        public string Proxy
        {
            get => _proxy;
            set => SetProperty(ref _proxy, value, true);
        }

        private string _port = string.Empty;
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value, true);
        }

        private string _user = string.Empty;
        public string User
        {
            get => _user;
            set => SetProperty(ref _user, value, true);
        }

        private string _password = string.Empty;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value, true);
        }

        private string _server = string.Empty;
        public string Server
        {
            get => _server;
            set => SetProperty(ref _server, value, true);
        }

        private string _mmsc = string.Empty;
        public string Mmsc
        {
            get => _mmsc;
            set => SetProperty(ref _mmsc, value, true);
        }

        private string _mmsproxy = string.Empty;
        public string Mmsproxy
        {
            get => _mmsproxy;
            set => SetProperty(ref _mmsproxy, value, true);
        }

        private string _mmsPort = string.Empty;
        public string MmsPort
        {
            get => _mmsPort;
            set => SetProperty(ref _mmsPort, value, true);
        }

        private string _mcc = string.Empty;
        public string Mcc
        {
            get => _mcc;
            set
            {
                SetProperty(ref _mcc, value, true);
                // MCC needs at least three characters, so "12" is flagged and "123" passes. Only
                // the length is checked, not the content.
                IsShowMccError = Mcc.Length < 3;
                UpdataIsConfirmEnabled();
            }
        }

        private bool _isShowMccError = false;
        public bool IsShowMccError
        {
            get => _isShowMccError;
            set => SetProperty(ref _isShowMccError, value, true);
        }

        private string _mnc = string.Empty;
        public string Mnc
        {
            get => _mnc;
            set
            {
                SetProperty(ref _mnc, value, true);
                // MNC needs at least two characters, so "4" is flagged and "45" passes.
                IsShowMncError = Mnc.Length < 2;
                UpdataIsConfirmEnabled();
            }
        }

        private bool _isShowMncError = false;
        public bool IsShowMncError
        {
            get => _isShowMncError;
            set => SetProperty(ref _isShowMncError, value, true);
        }

        private string _authType = string.Empty;
        public string AuthType
        {
            get => _authType;
            set => SetProperty(ref _authType, value, true);
        }

        public ObservableCollection<ComboBoxMenuItem> AuthTypeComboBoxList { get; set; }

        private ComboBoxMenuItem? _selectedAuthTypeComboBox;
        public ComboBoxMenuItem? SelectedAuthTypeComboBox
        {
            get => _selectedAuthTypeComboBox;
            set
            {
                SetProperty(ref _selectedAuthTypeComboBox, value, true);

                // A null selection, such as a cleared combo, leaves AuthType unchanged rather than
                // resetting it.
                if (value is not null)
                {
                    AuthType = value.Value;
                }
            }
        }

        private string _type = string.Empty;
        public string Type
        {
            get => _type;
            set => SetProperty(ref _type, value, true);
        }

        private string _protocol = string.Empty;
        public string Protocol
        {
            get => _protocol;
            set => SetProperty(ref _protocol, value, true);
        }

        public ObservableCollection<ComboBoxMenuItem> ProtocolComboBoxList { get; set; }


        private ComboBoxMenuItem? _selectedProtocolComboBox;
        public ComboBoxMenuItem? SelectedProtocolComboBox
        {
            get => _selectedProtocolComboBox;
            set
            {
                SetProperty(ref _selectedProtocolComboBox, value, true);

                if (value is not null)
                {
                    Protocol = value.Value;
                }
            }
        }

        private string _apnroamingProtocol = string.Empty;
        public string ApnroamingProtocol
        {
            get => _apnroamingProtocol;
            set => SetProperty(ref _apnroamingProtocol, value, true);
        }

        public ObservableCollection<ComboBoxMenuItem> ApnroamingProtocolComboBoxList { get; set; }
        private ComboBoxMenuItem? _selectedApnroamingProtocolComboBox;
        public ComboBoxMenuItem? SelectedApnroamingProtocolComboBox
        {
            get => _selectedApnroamingProtocolComboBox;
            set
            {
                SetProperty(ref _selectedApnroamingProtocolComboBox, value, true);

                if (value is not null)
                {
                    ApnroamingProtocol = value.Value;
                }
            }
        }

        /// <summary>
        /// Builds a new object on every call rather than editing the one passed to the constructor.
        /// Each result is marked user-defined, not in use and needing an update, whatever the
        /// source entry's flags were.
        /// </summary>
        private ApnInfo GetApnInfo()
        {
            return new ApnInfo
            {
                CarrierName = CarrierName,
                Apn = Apn,
                Proxy = Proxy,
                Port = Port,
                User = User,
                Password = Password,
                Server = Server,
                Mmsc = Mmsc,
                Mmsproxy = Mmsproxy,
                MmsPort = MmsPort,
                Mcc = Mcc,
                Mnc = Mnc,
                Authtype = AuthType,
                Type = Type,
                Protocol = Protocol,
                ApnroamingProtocol = ApnroamingProtocol,
                IsUsed = false,
                IsUserDefined = true,
                IsNeedUpdate = true
            };
        }

        /// <summary>
        /// Authtype, Protocol and ApnroamingProtocol are not copied here because the constructor
        /// sets them through the combo selections. Assigning through the properties rather than the
        /// fields runs the validating setters, so loaded values get their error flags and confirm
        /// state computed.
        /// </summary>
        private void SetView(ApnInfo apnInfo)
        {
            CarrierName = apnInfo.CarrierName;
            Apn = apnInfo.Apn;
            Proxy = apnInfo.Proxy;
            Port = apnInfo.Port;
            User = apnInfo.User;
            Password = apnInfo.Password;
            Server = apnInfo.Server;
            Mmsc = apnInfo.Mmsc;
            Mmsproxy = apnInfo.Mmsproxy;
            MmsPort = apnInfo.MmsPort;
            Mcc = apnInfo.Mcc;
            Mnc = apnInfo.Mnc;
            Type = apnInfo.Type;
        }





        /// <summary>
        /// Static, and a new command object is created on each read. The command parameter is
        /// expected to be the dialog window, and the window closes without ConfirmAction being
        /// called.
        /// </summary>
        public static ICommand CancelCommand => new DelegateCommand<object>(res =>
        {
            if (res is ApnInfoWindow window)
            {
                window.Close();
            }
        }, arg =>
        {
            return true;
        });

        /// <summary>
        /// Supplied by the caller. It receives the built ApnInfo and a completion callback. Passing
        /// true closes the dialog, passing false keeps it open, and both reset IsConfirmSetting.
        /// </summary>
        public Action<ApnInfo, Action<bool>> ConfirmAction { get; set; }
        public ICommand ConfirmCommand => new DelegateCommand<object>(res =>
        {
            // Any parameter that is not an ApnInfoWindow makes the command do nothing.
            if (res is not ApnInfoWindow window)
            {
                return;
            }

            if (!CanOperate)
            {
                window.Close();
                return;
            }

            // Stays true until the completion callback runs. If ConfirmAction is null, nothing
            // resets it.
            IsConfirmSetting = true;

            ConfirmAction?.Invoke(GetApnInfo(), new Action<bool>(result =>
            {
                if (result)
                {
                    window.Close();
                }
                IsConfirmSetting = false;
            }));
        }, arg =>
        {
            // The command itself is always executable. Validation is exposed separately through
            // IsConfirmEnabled.
            return true;
        });

        private bool _isConfirmEnabled = false;
        public bool IsConfirmEnabled
        {
            get => _isConfirmEnabled;
            set => SetProperty(ref _isConfirmEnabled, value, true);
        }

        private bool _isConfirmSetting = false;
        public bool IsConfirmSetting
        {
            get => _isConfirmSetting;
            set => SetProperty(ref _isConfirmSetting, value, true);
        }

        /// <summary>
        /// True only when all four field checks hold, which mirrors the error flags. For example,
        /// Apn "abc" not in _apns, CarrierName "X", Mcc "123" and Mnc "4" give false because Mnc is
        /// shorter than two characters; Mnc "45" makes it true.
        /// </summary>
        private void UpdataIsConfirmEnabled()
        {
            IsConfirmEnabled = Apn.Length >= 1
                && !_apns.Contains(Apn)
                && CarrierName.Length >= 1
                && Mcc.Length >= 3
                && Mnc.Length >= 2;
        }
    }
}
