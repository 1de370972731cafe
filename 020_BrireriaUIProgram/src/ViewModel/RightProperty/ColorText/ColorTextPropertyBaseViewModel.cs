/*
 * Property view model for colour-text widgets; its OnSetWidgetData override is empty, so incoming
 * widget data is never read.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using System.Text.Json;

namespace Brireria.UI.Program.ViewModel.RightProperty.ColorText
{
    public class ColorTextPropertyBaseViewModel:WidgetPropertyBaseViewModel
    {
        protected override void OnSetWidgetData(WidgetData widgetData)
        {
          
        }
    }
}
