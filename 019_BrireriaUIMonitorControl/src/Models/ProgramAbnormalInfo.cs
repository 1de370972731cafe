/*
 * Reports problems found in a program on one device. ProgramAbnormalInfo carries the serial,
 * program and device names, a timestamp and a list of ProgramAbnormalMode entries. Each entry
 * describes one page's problem: its page, count, type and detail text, state and media type.
 */
using System;
using System.Collections.Generic;

using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.Models
{
    public class ProgramAbnormalInfo
    {
        public string Sn { get; set; }
        public string ProgramName { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Defaults to the local time when the object is built, not when it is filled.
        /// </summary>
        public DateTime CurrentDateTime { get; set; } = DateTime.Now;
        public List<ProgramAbnormalMode> ProgramAbnormalModes { get; set; } = new List<ProgramAbnormalMode>();
    }

  
    public class ProgramAbnormalMode : ViewModelBase
    {
        /// <summary>
        /// PageId and ErrorCode are plain properties, so changing them does not update bindings.
        /// The other members raise a change on every set, even for an equal value.
        /// </summary>
        public string PageId { get; set; } = string.Empty;
        public int ErrorCode { get; set; }
        private string _pageName = string.Empty;
        public string PageName
        {
            get => _pageName;
            set
            {
                _pageName = value;
                // The string names passed here must match the property names exactly, or bindings
                // will not refresh.
                this.RaisePropertyChanged("PageName");
            }
        }
        private int _number;
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                this.RaisePropertyChanged("Number");
            }
        }

        private string _abnormalStr = string.Empty;
        public string AbnormalTypeStr
        {
            get => _abnormalStr;
            set
            {
                _abnormalStr = value;
                this.RaisePropertyChanged("AbnormalTypeStr");
            }
        }

        private int _state;
        public int State
        {
            get => _state;
            set
            {
                _state = value;
                this.RaisePropertyChanged("State");
            }
        }

        private string _abnormalDetailStr = string.Empty;
        public string AbnormalDetailStr
        {
            get => _abnormalDetailStr;
            set
            {
                _abnormalDetailStr = value;
                this.RaisePropertyChanged("AbnormalDetailStr");
            }
        }

        private MediaTypeEnum _mediaType;
        public MediaTypeEnum MediaType
        {
            get => _mediaType;
            set
            {
                _mediaType = value;
                this.RaisePropertyChanged("MediaType");
            }
        }
    }
}
