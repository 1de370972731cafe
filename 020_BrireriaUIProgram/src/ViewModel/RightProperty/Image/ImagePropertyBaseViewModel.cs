/*
 * Shared base for the picture property panels. It adds an ImageName property and a replace command
 * that opens a modal ReplaceWindow for picture media on the selected widget. The command does
 * nothing when no widget is selected. OnSetWidgetData is empty here, so the panels that derive
 * from this class load widget data in their own overrides.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Program.View;
using System.Windows.Input;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.UI.Program.ViewModel.RightProperty.Image
{
    public abstract class ImagePropertyBaseViewModel : WidgetPropertyBaseViewModel
    {
        protected ImagePropertyBaseViewModel()
        {
            ReplaceBtnCommand = new DelegateCommand<object>(OnReplaceBtnCommand, arg => true);
        }

        private string _imageName;
        public string ImageName
        {
            get { return _imageName; }
            set { SetProperty(ref _imageName, value); }
        }

        public ICommand ReplaceBtnCommand { get; set; }

        private void OnReplaceBtnCommand(object obj)
        {
            if (SelectWidget == null) return;
            ReplaceWindow replaceWindow = new(MediaTypeEnum.PICTURE, SelectWidget);
            replaceWindow.ShowDialog();
        }
        protected override void OnSetWidgetData(WidgetData value)
        {
        }
    }
}
