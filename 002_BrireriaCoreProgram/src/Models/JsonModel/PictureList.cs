/*
 * Holds a picture list with its switching type, scroll and twinkle settings and the pictures
 * themselves, as a bindable model. Every setter goes through SetProperty. The constructor creates
 * the picture collection empty, and the scroll and twinkle settings start with defaults, so none
 * of them is null on a new instance. ImageType, FixedRows and OfficeType have no JsonProperty
 * attribute, unlike the other properties.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    public class PictureList : ViewModelBase
    {
        private string _guid;
        private int _imageType;
        private SwitchingType _type;
        private int _fixedRows;
        private OfficeDataType _Officetype;
        private ObservableCollection<PictureItem> _pictureList;
        /// <summary>
        /// Scrolling defaults to a marquee moving up at speed 3, and this effect object is created
        /// with the list.
        /// </summary>
        private ScrollAttributes _scrollAttributes = new ScrollAttributes() { Effect = new ScrollEffect() {Speed= 3 ,   MoveType = MoveType.MARQUEE_UP } };
        /// <summary>
        /// Twinkling starts disabled with speed 0.
        /// </summary>
        private TwinkleAttributes _twinkleAttributes = new TwinkleAttributes() { Enable = false, Speed = 0 };


        public PictureList()
        {
            _pictureList = new ObservableCollection<PictureItem>();
        }

        [JsonProperty("guid")]
        public string Guid
        {
            set
            {
                SetProperty(ref _guid, value);
            }
            get { return _guid; }
        }

        public int ImageType
        {
            get => _imageType;
            set
            {
                SetProperty(ref _imageType, value);
            }
        }


        [JsonProperty("scrollAttributes")]
        public ScrollAttributes ScrollAttributes
        {
            get => _scrollAttributes;

            set
            {
                SetProperty(ref _scrollAttributes, value);
            }
        }

        [JsonProperty("twinkleAttributes")]
        public TwinkleAttributes TwinkleAttributes
        {
            get => _twinkleAttributes;
            set
            {
                SetProperty(ref _twinkleAttributes, value);
            }
        }

        [JsonProperty("type")]
        public SwitchingType Type
        {
            set
            {
                SetProperty(ref _type, value);
            }
            get { return _type; }
        }

        public int FixedRows
        {
            get => _fixedRows;
            set
            {
                SetProperty(ref _fixedRows, value);
            }
        }

        public OfficeDataType OfficeType
        {
            get => _Officetype;
            set
            {
                SetProperty(ref _Officetype, value);
            }
        }

        /// <summary>
        /// The pictures are stored under the key "pictureList". C# does not let a member share its
        /// class's name, so the property is called PictureListSource.
        /// </summary>
        [JsonProperty("pictureList")]
        public ObservableCollection<PictureItem> PictureListSource
        {
            set
            {
                SetProperty(ref _pictureList, value);
            }
            get { return _pictureList; }
        }
    }
}
