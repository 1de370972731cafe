/*
 * Shared base for the GIF property panels. It holds the displayed image name and a replace command
 * that opens a modal GIF replacement window for the selected widget.
 */
using Brireria.Base.Uitls;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.View;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Program.ViewModel.RightProperty.Gif
{
    public abstract class GifPropertyBaseViewModel : WidgetPropertyBaseViewModel
    {
        private string _imageName;

        public string ImageName
        {
            get => _imageName;
            set => SetProperty(ref _imageName, value);
        }

        protected GifPropertyBaseViewModel()
        {
            ReplaceBtnCommand = new DelegateCommand<object>(OnReplaceBtnCommand, arg => true);
        }

        public ICommand ReplaceBtnCommand { get; set; }

        /// <summary>
        /// With no widget selected the command does nothing. Otherwise ShowDialog blocks until the
        /// replacement window closes.
        /// </summary>
        protected void OnReplaceBtnCommand(object obj)
        {
            if (SelectWidget == null)
            {
                return;
            }

            ReplaceWindow replaceWindow = new ReplaceWindow(MediaTypeEnum.GIF, SelectWidget);
            replaceWindow.ShowDialog();
        }
    }
}
