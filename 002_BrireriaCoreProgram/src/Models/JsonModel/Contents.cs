/*
 * Serializable content layer that holds widgets and widget containers as observable collections,
 * plus a z-order, a duration type, an id and a UUID. Only the two collections go through
 * SetProperty. ZOrder, DuritionType, Id and Uuid assign their fields directly and raise no change
 * notification. Both collections start empty, so code can add to them without a null check unless
 * a null is assigned.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class Contents : ViewModelBase
    {
        public Contents()
        {
            // Both collections are created here so that a Contents built in code or from JSON
            // without these keys still has lists to add to.
            _widgetContainer = new ObservableCollection<WidgetContainerData>();
            _widgets = new ObservableCollection<WidgetData>();
        }

        private ObservableCollection<WidgetData> _widgets;

        [JsonProperty("widgets")]
        public ObservableCollection<WidgetData> Widgets
        {
            set
            {
                SetProperty(ref _widgets, value);
            }
            get
            {
                return _widgets;
            }
        }

        private ObservableCollection<WidgetContainerData> _widgetContainer;

        [JsonProperty("widgetContainer")]
        public ObservableCollection<WidgetContainerData> WidgetContainer
        {
            set
            {
                SetProperty(ref _widgetContainer, value);
            }
            get
            {
                return _widgetContainer;
            }
        }

        /// <summary>
        /// 图层级别
        /// </summary>
        private int _zorder = 0;
        [JsonProperty("zOrder")]
        public int ZOrder
        {
            get => _zorder;
            set { _zorder = value; }
        }

        /// <summary>
        /// <para>表示背景，值为0或者null。</para>
        /// 时间规则，0:top,1:bottom
        /// <para>2：全局背景。</para>
        /// </summary>
        private int _duritionType = 0;
        /// <summary>
        /// Has no JsonProperty, so it serializes under the name "DuritionType".
        /// </summary>
        public int DuritionType
        {
            get => _duritionType;
            set { _duritionType = value; }
        }

        private int _id;
        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
            }
        }

        private Guid _uuid;
        [JsonProperty("uuid")]
        public Guid  Uuid
        {
            get => _uuid;
            set { _uuid = value; }
        }
    }
}
