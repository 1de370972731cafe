/*
 * Models one page of content: identity, name, entry and exit animations, border, thumbnail path
 * and two widget collections, serialized through Newtonsoft.Json attributes. The default
 * constructor makes every reference non-null, while the copy constructor reuses the source's
 * objects. IsExistsBlankPage inspects the widget containers on each read to report whether any
 * container lacks widgets.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Model.Data
{
    public class PageData : ViewModelBase
    {
        private int _id;
        private Guid _uuid;
        private string _name;
        private InAnimation _inAnimation;
        private OutAnimation _outAnimation;
        private string _thumbpath;
        private Border _border;
        private ObservableCollection<WidgetData> _widgets;
        private ObservableCollection<WidgetContainerData> _widgetContainers;
        [Newtonsoft.Json.JsonIgnore]
        string tempName = "";
        /// <summary>
        /// Starts with empty strings, new empty collections, animations and border, so callers can
        /// add widgets without null checks.
        /// </summary>
        public PageData()
        {
            _name = "";
            _thumbpath = "";
            _widgets = new();
            _widgetContainers = new();
            _inAnimation = new();
            _outAnimation = new();
            _border = new();
        }
        /// <summary>
        /// Copies references, not contents: Widgets and WidgetContainers become the same collection
        /// objects as in model, so adding a widget through either page shows in both. ViewOrder is
        /// not copied and starts at 0.
        /// </summary>
        public PageData(PageData model)
        {
            Id = model.Id;
            Uuid = model.Uuid;
            Name = model.Name;
            InAnimation = model.InAnimation;
            OutAnimation = model.OutAnimation;
            Border = model.Border;
            Thumbpath = model.Thumbpath;
            Widgets = model.Widgets;
            WidgetContainers = model.WidgetContainers;
        }

        [Newtonsoft.Json.JsonProperty("id")]

        public int Id
        {
            get => _id;
            set
            {
                // Id, Uuid, OutAnimation and Border assign their fields directly instead of going
                // through SetProperty, unlike Name, Thumbpath or the collections.
                _id = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("uuid")]

        public Guid Uuid
        {
            get => _uuid;
            set
            {
                _uuid = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name
        {
            set
            {
                if (SetProperty(ref _name, value))
                {
                }
            }

            get => _name;
        }
        [Newtonsoft.Json.JsonProperty("inAnimation")]
        public InAnimation InAnimation
        {
            set
            {
                SetProperty(ref _inAnimation, value);
            }
            get
            {
                return _inAnimation;
            }
        }
        [Newtonsoft.Json.JsonProperty("outAnimation")]
        public OutAnimation OutAnimation
        {
            get => _outAnimation;
            set
            {
                _outAnimation = value;
            }
        }
        [Newtonsoft.Json.JsonProperty("border")]
        public Border Border
        {
            // Creates a new Border on read if the field was set to null, so the getter itself
            // never returns null.
            get => _border ?? (_border = new Border());
            set
            {

                _border = value;
            }
        }
        [Newtonsoft.Json.JsonProperty("thumbpath")]

        public string Thumbpath
        {
            set
            {
                SetProperty(ref _thumbpath, value);
            }
            get
            {
              
                return _thumbpath;
            }
        }
        [Newtonsoft.Json.JsonProperty("widgets")]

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
        [Newtonsoft.Json.JsonProperty("widgetContainers")]

        public ObservableCollection<WidgetContainerData> WidgetContainers
        {
            set
            {
                SetProperty(ref _widgetContainers, value);
            }
            get
            {
                return _widgetContainers;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public bool IsExistsBlankPage
        {
            get
            {
                // Recomputed on every read and excluded from JSON, so it always reflects the
                // current containers.
                return GetIsExistsBlankPage(this);
            }
        }
        /// <summary>
        /// Returns true when the page has no containers, or at the first container whose Contents
        /// is null or holds no widgets; only when every container has at least one widget is the
        /// result false. Example: containers with 2, 0 and 3 widgets stop at the second and return
        /// true.
        /// </summary>
        private static bool GetIsExistsBlankPage(PageData model)
        {
            if (model.WidgetContainers.Count == 0)
            {
                return true;
            }
            else
            {
                foreach (var item in model.WidgetContainers)
                {
                    if (item.Contents == null)
                        return true;
                    if (item.Contents != null)
                        if (item.Contents.Widgets.Count == 0)
                            return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runtime-only ordering value, excluded from JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int ViewOrder { get; set; }
    }
}
