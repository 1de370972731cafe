using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// StreamMediaView.xaml 的交互逻辑
    /// </summary>
    public partial class StreamMediaView : UserControl
    {
        public StreamMediaView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Safe to call from any thread; the assignment is queued to the dispatcher and returns
        /// before the frame is shown. The frame must be usable on the UI thread, e.g. frozen.
        /// </summary>
        public void UpdateFrame(ImageSource frame)
        {
            // 确保在UI线程中更新
            Dispatcher.BeginInvoke(() =>
            {
                StreamMediaFrameSource.Source = frame;
            });
        }
    }
}
