/*
 * Fills the text panel with the shared animation list and the GetScrollType10(true) scroll list,
 * preselecting the first entry of each, so both lists must be non-empty.
 */
using System.Collections.ObjectModel;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.UI.Program.ViewModel.RightProperty.Text;

public class TextPropertyControlViewModel:TextPropertyBaseViewModel
{
	public TextPropertyControlViewModel()
	{
		InAnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
		SelectedAnimationType = InAnimationTypeList[0];
		ScrollTypeList = new MemberValue().GetScrollType10(true);
		SelectedScrollType = ScrollTypeList[0];
	}
}
