/*
 * Describes a rectangle by integer X, Y, Width and Height, each stored through SetProperty and
 * serialized under lowercase JSON names. PropertyChangedAction is an optional callback kept out of
 * JSON. The private handler invokes it only for those four property names and ignores any other.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Xml.Linq;

namespace Brireria.Core.Program.Model.Data
{
    public class LayoutBase : ViewModelBase
    {
        /// <summary>
        /// Null by default; it is invoked with ?. so an unset callback is simply skipped.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Action? PropertyChangedAction;

        /// <summary>
        /// Leaves all four values at 0 and the callback null.
        /// </summary>
        public LayoutBase()
        {

        }
        private void Border_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(X):
                case nameof(Y):
                case nameof(Height):
                case nameof(Width):
                    PropertyChangedAction?.Invoke();
                    break;

            }
        }
        private int _x;
        [Newtonsoft.Json.JsonProperty("x")]
        public int X
        { 
            set
            {
                SetProperty(ref _x, value);
            }
            get
            {
                return _x;
            }
        }
         private int _y;
        [Newtonsoft.Json.JsonProperty("y")]
        public int Y
        { 
            set
            {
                SetProperty(ref _y, value);
            }
            get
            {
                return _y;
            }
        }

        private int _width;
        [Newtonsoft.Json.JsonProperty("width")]
        public int Width
        {
            set
            {
                SetProperty(ref _width, value);
            }
            get
            {
                return _width;
            }
        }
        private int _height;

        [Newtonsoft.Json.JsonProperty("height")]
        public int Height
        {
            set
            {
                SetProperty(ref _height, value);
            }
            get
            {
                return _height;
            }
        }
    }
}
