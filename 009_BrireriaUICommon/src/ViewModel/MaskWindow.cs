using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.Common.ViewModel
{
    public class  MaskWindow : Window
	{
        public MaskWindow()
        {
            //根据 Owner 设置窗体位置
            this.Loaded += (s, e) =>
            {
                if (this.Owner != null)
                {
                    // Centers on the owner from its Width and Height, so an owner with unset sizes
                    // gives NaN.
                    this.Left = this.Owner.Left + this.Owner.Width / 2 - this.Width / 2;
                    this.Top = this.Owner.Top + this.Owner.Height / 2 - this.Height / 2;
                }
                else
                {
                    // This runs after the window is shown, when the startup location no longer has
                    // any effect.
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            };
        }

        private void Mask_MouseDown(object sender, MouseButtonEventArgs e)
        {
          
            this.Close();
        }
    }
}
