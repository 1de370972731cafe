/*
 * Sets up the text property view model for the Jt variant. It turns on IsJt, fills the
 * entrance-animation and scroll-type choice lists, and preselects the first entry of each.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.RightProperty.Common;

namespace Brireria.UI.Program.ViewModel.RightProperty.Text
{
    public class TextJtPropertyControlViewModel : TextPropertyBaseViewModel
    {
        public TextJtPropertyControlViewModel()
        {
            IsJt = true;

            InAnimationTypeList = new ObservableCollection<MemberValue>(MemberValue.GetJtAnimationTypeList());
            SelectedAnimationType = InAnimationTypeList[0];

            // Ten times 100.0 gives 1000.0 as the maximum entrance-animation duration. The [0]
            // selections above and below throw if either list comes back empty.
            MaxInAnimDuration = 10 * 100.0;
            ScrollTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetScrollType10(false));
            SelectedScrollType = ScrollTypeList[0];
        }
    }
}
