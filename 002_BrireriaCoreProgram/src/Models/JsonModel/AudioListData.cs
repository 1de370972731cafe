/*
 * View model for an audio list: a play policy, an observable collection of AudioDetail items and a
 * group name. DurationTime does not follow the list by itself, so SetDurationTime must be called
 * after items or their durations change. Members without JsonProperty, such as playPolicy,
 * audioList, DurationTime and every AudioDetail property, serialize under their C# names as
 * written.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    public class AudioListData : ViewModelBase
    {
        /// <summary>
        /// Starts with the policy "ORDER" and an empty list, so SetDurationTime gives 0 until items
        /// are added.
        /// </summary>
        public AudioListData()
        {
            this.playPolicy = "ORDER";
            this._audioList = new ObservableCollection<AudioDetail>();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="playPolicy"></param>
        /// <param name="audioList"></param>
        public AudioListData(string playPolicy, ObservableCollection<AudioDetail> audioList)
        {
            this.playPolicy = playPolicy;
            // The given collection is stored as it is, not copied, so later edits made through
            // either reference are seen by both holders.
            this._audioList = audioList;
        }

        private string _audioGroup;
        [JsonProperty("audioGroup")]
        public string AudioGroup
        {
            set
            {
                SetProperty(ref _audioGroup, value);
            }
            get
            {
                return _audioGroup;
            }
        }


        private string _playPolicy = "ORDER";
        public string playPolicy
        {
            get { return this._playPolicy;}
            set { SetProperty(ref this._playPolicy, value); }
        }

        private ObservableCollection<AudioDetail> _audioList;
        public ObservableCollection<AudioDetail> audioList
        {
            get { return this._audioList; }
            set 
            {  SetProperty(ref this._audioList, value); }
        }
        int durationTime;
        public int DurationTime 
        { 
            get 
            {
                return this.durationTime;
            }
            set
            {
                this.durationTime=value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Sums every item's duration; for example, items of 30 and 45 give 75. audioList must not
        /// be null, and a total past the int range throws instead of wrapping.
        /// </summary>
        public void SetDurationTime()
        {
            DurationTime = audioList.Sum(r =>  r.duration);
        }

        /// <summary>
        /// The clone shares the same audioList instance rather than copying it, and it does not
        /// carry over AudioGroup or DurationTime.
        /// </summary>
        public AudioListData Clone()
        {
            return new AudioListData(playPolicy, audioList);
        }
    }

    /// <summary>
    /// One track in the list, with every property setter going through SetProperty.
    /// </summary>
    public class AudioDetail : ViewModelBase
    {
        private int _index;

        public int Index
        {
            get { return this._index; }
            set { SetProperty(ref this._index, value); }
        }
        private int _id;
        public int id
        {
            get { return this._id; }
            set { SetProperty(ref this._id, value); }
        }
        private int _mid;


        public int mid
        {
            get { return this._mid; }
            set { SetProperty(ref this._mid, value); }
        }
        private string _name;

        public string name
        {
            get { return this._name; }
            set { SetProperty(ref this._name, value); }
        }
        private string _dataSource;

        public string dataSource
        {
            get { return this._dataSource; }
            set { SetProperty(ref this._dataSource, value); }
        }
        private string _originalDataSource;

        public string originalDataSource
        {
            get { return this._originalDataSource; }
            set { SetProperty(ref this._originalDataSource, value); }
        }
        private int _duration;
        public int duration
        {
            get { return this._duration; }
            set { SetProperty(ref this._duration, value); }
        }
    }
}
