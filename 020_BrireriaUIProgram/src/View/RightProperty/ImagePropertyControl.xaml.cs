/*
 * Code-behind for the image property panel: a settings button toggles a popup of animation
 * effects, choosing an effect closes it, and opening the popup scrolls its list towards the group
 * that holds the currently selected animation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// ImagePropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePropertyControl : UserControl
    {
        public ImagePropertyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置按钮打开页面
        /// </summary>
        private void IconButton_Click(object sender, RoutedEventArgs e)
        {
            mediunpopup.IsOpen = !mediunpopup.IsOpen;
        }

        /// <summary>
        /// 点击效果后关闭弹出框
        /// </summary>
        private void VEXPic_Click(object sender, RoutedEventArgs e)
        {
            mediunpopup.IsOpen = false;
        }

        /// <summary>
        /// Finds the 1-based position of the group containing the selected animation, then scrolls:
        /// no match, an empty list or the last group go to the end, the first two groups go to the
        /// top, and others scroll in proportion. DataContext must be a CommonImagePropertyViewModel
        /// with a non-null SelectedAnimationType, or these reads throw.
        /// </summary>
        private void mediunpopup_Opened(object sender, EventArgs e)
        {
            var member = (DataContext as ViewModel.RightProperty.Image.CommonImagePropertyViewModel).SelectedAnimationType;
            var groupAnimationType = (DataContext as ViewModel.RightProperty.Image.CommonImagePropertyViewModel).GroupAnimationType;
            int index = 0;
            foreach (var group in groupAnimationType)
            {
                var s = group.Items.ToList().Exists(r => r.Member == member.Member);
                index++;
                if (s)
                {
                    break;
                }
            }
            if (index == groupAnimationType.Count) //滚动到底部
            {
                scroll.ScrollToEnd();
                return;
            }
            if (index <= 2)//滚动到顶部
            {
                scroll.ScrollToVerticalOffset(0);
                return;
            }
            double VerticalOffset = scroll.ExtentHeight - scroll.ViewportHeight;
            // Example: with 10 groups and a match in the fifth, index is 5 and ratio 0.5, so the
            // offset is half of ExtentHeight minus ViewportHeight.
            double ratio = index / (double)groupAnimationType.Count;
            double ratioVerticalOffset = ratio * VerticalOffset;
            //滚动到中间
            scroll.ScrollToVerticalOffset(ratioVerticalOffset);
        }
    }
}
