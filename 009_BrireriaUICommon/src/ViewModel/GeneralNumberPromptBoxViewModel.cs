using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.View;
using System.Security.Cryptography;
using Brireria.Base.Utils.Helper;
using Config;
using Base.MessageCenter;
using System.Windows.Threading;

namespace Brireria.UI.Common.ViewModel
{
    public class GeneralNumberPromptBoxViewModel : GeneralPromptBoxViewModel
    {
        private int _numberContext;

        /// <summary>
        /// No check-tips control is passed; only the number value is added to the base prompt.
        /// </summary>
        public GeneralNumberPromptBoxViewModel() : base(null) { }
        public int NumberContext
		{
            set
            {
                SetProperty(ref _numberContext, value);
            }
            get
            {
                return _numberContext;
            } 
		}
	}
}
