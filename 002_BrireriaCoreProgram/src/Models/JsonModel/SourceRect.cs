/*
 * Describes a rectangle by its start point and size in whole numbers, as a bindable model
 * serialized under the keys startX, startY, width and height. Each setter goes through
 * SetProperty. Nothing here checks that width or height are positive or that the rectangle fits a
 * screen.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;


namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// 区域对象
    /// </summary>
    [Serializable]
    public class SourceRect:ViewModelBase
    {
        private int _startX;
        private int _startY;
        private int _width;
        private int _height;
 
        [JsonProperty("startX")]
        public int StartX
        {
            get => _startX;
            set
            {
                SetProperty(ref _startX, value);
            }
        }

        [JsonProperty("startY")]
        public int StartY
        {
            get => _startY;
            set
            {
                SetProperty(ref _startY, value);
            }
        }

        [JsonProperty("width")]
        public int Width
        {
            get => _width;
            set
            {
                SetProperty(ref _width, value);
            }
        }

        [JsonProperty("height")]
        public int Height
        {
            get => _height;
            set
            {
                SetProperty(ref _height, value);
            }
        }

     
    }
}
