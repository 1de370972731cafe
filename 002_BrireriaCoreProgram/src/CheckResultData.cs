/*
 * Carries one check result for display: a tip text, a regex string, an image and a text brush.
 */
using System.Windows.Media;

namespace Brireria.Core.Program
{
    public class CheckResultData
    {
        public string TipsInfo { get; set; }
        public string RegexInfo { get; set; }
        public ImageSource IamgePath { get; set; }
        public SolidColorBrush TextColor { get; set; }
    }
}
