/*
 * Turns an integer Progress into a bar width and a percentage label for display. Setting Progress
 * runs OnProgressChanged, which calls UpdateProgress, and that writes ProgressWidth and
 * ProgressPercentage. Those two act as outputs: a value set on them directly is replaced the next
 * time Progress changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// CustomProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class CustomProgressBar : UserControl
    {
        public CustomProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 进度值(0-100)
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register(
                nameof(Progress),
                typeof(int),
                typeof(CustomProgressBar),
                new PropertyMetadata(0, OnProgressChanged));

        public int Progress
        {
            get => (int)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// Registered in ProgressProperty's metadata, so it runs on every change of Progress. It
        /// does not run for the default 0, which is why ProgressWidth and ProgressPercentage keep
        /// their own defaults of 0.0 and "0%" until the first change.
        /// </summary>
        private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomProgressBar progressBar)
            {
                progressBar.UpdateProgress();
            }
        }

        /// <summary>
        /// Maps Progress linearly onto a fixed 315-unit track. For example, 40 gives 0.4 * 315 =
        /// 126 and the text "40%". Nothing clamps the input, so a value outside 0-100 gives a width
        /// below 0 or above 315.
        /// </summary>
        private void UpdateProgress()
        {
            // 计算进度宽度
            double progressRatio = Progress / 100.0;
            double totalWidth = 315; // 总宽度
            ProgressWidth = progressRatio * totalWidth;

            // 更新百分比文本
            ProgressPercentage = $"{Progress}%";
        }

        /// <summary>
        /// 进度宽度
        /// </summary>
        public static readonly DependencyProperty ProgressWidthProperty =
            DependencyProperty.Register(
                nameof(ProgressWidth),
                typeof(double),
                typeof(CustomProgressBar),
                new PropertyMetadata(0.0));

        public double ProgressWidth
        {
            get => (double)GetValue(ProgressWidthProperty);
            set => SetValue(ProgressWidthProperty, value);
        }

        /// <summary>
        /// 进度百分比文本
        /// </summary>
        public static readonly DependencyProperty ProgressPercentageProperty =
            DependencyProperty.Register(
                nameof(ProgressPercentage),
                typeof(string),
                typeof(CustomProgressBar),
                new PropertyMetadata("0%"));

        public string ProgressPercentage
        {
            get => (string)GetValue(ProgressPercentageProperty);
            set => SetValue(ProgressPercentageProperty, value);
        }
    }
}
