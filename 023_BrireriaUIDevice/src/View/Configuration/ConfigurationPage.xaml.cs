/*
 * A page whose code-behind only loads its XAML; the InjectViewModel attribute names
 * ConfigurationViewModel as the view model paired with it.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Device.ViewModel.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Device.View.Configuration
{
    /// <summary>
    /// ConfigurationPage.xaml 的互動邏輯
    /// </summary>
    [InjectViewModel(typeof(ConfigurationViewModel))]
    public partial class ConfigurationPage : Page
    {
        public ConfigurationPage()
        {
            InitializeComponent();
        }
    }
}
