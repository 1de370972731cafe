/*
 * A rich-text line that holds an observable list of Seg items serialized under the JSON key segs.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel.RichText
{
    /// <summary>
    /// 富媒体一级属性-行内容
    /// </summary>
    [Serializable]
    public class Line : ViewModelBase
    {
        private ObservableCollection<Seg> _segs;
        /// <summary>
        /// 字段段落
        /// </summary>
        [JsonProperty("segs")]
        public ObservableCollection<Seg> Segs
        {
            get => _segs;
            set => SetProperty(ref _segs, value);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public Line()
        {
            // Assigning the field directly gives every new Line an empty, non-null Segs.
            // Paragraph's constructor then replaces it with a one-Seg list through the property.
            _segs = new ObservableCollection<Seg>();
        }
    }
}
