using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Brireria.UI.Common.Component.Helpers.Common
{
    /// <summary>
    /// 分隔线：在控件高度的中间画一条横线，颜色和粗细取 Stroke、StrokeThickness
    /// </summary>
    public class DividerCpt : Shape
    {
        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double y = (double.IsNaN(Height) ? ActualHeight : Height) / 2;
                return new LineGeometry(new Point(0, y), new Point(width, y));
            }
        }
    }
}
