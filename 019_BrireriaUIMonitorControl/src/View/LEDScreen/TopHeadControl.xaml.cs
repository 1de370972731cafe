using System.Windows.Controls;


namespace Brireria.UI.MonitorControl.View.LEDScreen {
    /// <summary>
    /// TopHeadControl 抬头节目控件
    /// </summary>
    public partial class TopHeadControl : UserControl {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TopHeadControl() {
            // Only loads the XAML; this control has no code-behind logic of its own.
            InitializeComponent();
        }
    }
}
