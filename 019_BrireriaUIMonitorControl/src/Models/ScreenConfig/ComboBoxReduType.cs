/*
 * A bindable name and integer value pair for a combo-box item, with both setters storing through
 * the inherited SetProperty.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    public class ComboBoxReduType : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty string rather than null, so bound text reads empty before the first
        /// assignment.
        /// </summary>
        private string _name = string.Empty;
        public string Name
        {
            set
            {
                SetProperty(ref _name, value);
            }
            get
            {
                return _name;
            }
        }
        /// <summary>
        /// 需要赋值的值
        /// </summary>
        private int _value;
        public int Value
        {
            set
            {
                SetProperty(ref _value, value);
            }
            get
            {
                return _value;
            }
        }
    }
}
