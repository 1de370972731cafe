namespace Brireria.UI.RealTimeDebug.Mode
{
    /// <summary>
    /// ComboBox下拉调试类型
    /// </summary>
    public class ComboBoxDebugType : Brireria.Base.Uitls.Models.ViewModelBase
    {
        /// <summary>
        /// 下拉选项名称
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// 下拉选项名称
        /// </summary>
        public string Name
        {
            // Assign through SetProperty, not straight to _name, so a bound ComboBox is told the
            // displayed text changed; a direct field write would leave the list showing the old
            // name.
            set => SetProperty(ref _name, value);
            get => _name;
        }

        /// <summary>
        /// 下拉选项值
        /// </summary>
        private int _value;

        /// <summary>
        /// 下拉选项值
        /// </summary>
        public int Value
        {
            // Value also goes through SetProperty so bindings on the selected value follow
            // changes.
            set => SetProperty(ref _value, value);
            get => _value;
        }
    }
}
