/*
 * Property panel for a Jt video widget. Volume comes from the base class, and every change on the
 * widget itself just saves.
 */
using System.ComponentModel;

using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.UI.Program.ViewModel.RightProperty.Video
{
    public class JtVideoPropertyViewModel : VideoPropertyBaseViewModel
    {
        public JtVideoPropertyViewModel()
        {
            IsJt = true;
        }
        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.SaveWidgetData();
        }
        /// <summary>
        /// The base call returns early on null by itself. Using -= before += keeps one subscription
        /// per widget, and the title uses the widget's ZOrder.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData value)
        {
            base.OnSetWidgetData(value);
            if (value == null)
                return;
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_video"), value.ZOrder);
        }
    }
}
