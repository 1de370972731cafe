/*
 * One row of the ambient-to-screen brightness mapping, edited as text and kept in numeric form.
 * Each string setter parses its text and updates the numeric twin. Equality and hashing use only
 * the numeric values, so rows that differ only in text formatting compare equal.
 */
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.MonitorControl.Models
{
    /// <summary>
    /// 亮度映射关系item
    /// </summary>
    public class BrightnessMappingInfo : ViewModelBase
    {
        public int AmbientBrightnessInt { get => _ambientBrightnessInt; set { _ambientBrightnessInt = value; RaisePropertyChanged(); } }
        private int _ambientBrightnessInt;

        public string AmbientBrightness { get => _ambientBrightness; set { _ambientBrightness = value; RaisePropertyChanged(); 
                // Parsed as float and then cast, so "12.7" gives 12 and "-3.9" gives -3; text that
                // fails to parse leaves AmbientBrightnessInt at its last value.
                if (Single.TryParse(value,out float val))
                    AmbientBrightnessInt= (int)val;
            } }
        private string _ambientBrightness;


        public bool IsEditAmbientBrightness { get => _isEditAmbientBrightness; set { _isEditAmbientBrightness = value; RaisePropertyChanged(); } }
        private bool _isEditAmbientBrightness;


        public float ScreenBrightnessFloat { get => _screenBrightnessFloat; set { _screenBrightnessFloat = value;RaisePropertyChanged();} }
        private float _screenBrightnessFloat;

        public string ScreenBrightness
        {
            get { return _screenBrightness; }
            set { 
                SetProperty(ref _screenBrightness, value);
                // Unparsable text still becomes the stored string, but ScreenBrightnessFloat keeps
                // its previous value.
                if (float.TryParse(value, out var v))
                {
                    ScreenBrightnessFloat = v;
                }
                
            }
        }
        private string _screenBrightness;


        public bool IsEditScreenBrightness { get => _isEditScreenBrightness; set { _isEditScreenBrightness = value; RaisePropertyChanged(); } }
        private bool _isEditScreenBrightness;

        public override int GetHashCode()
        {
            return HashCode.Combine(AmbientBrightnessInt, ScreenBrightnessFloat);
        }
        public override bool Equals(object obj)
        {
            if (obj is not BrightnessMappingInfo other) return false;
            // Screen brightness counts as equal only if the gap is below float.Epsilon; the edit
            // flags and the text forms play no part.
            return other.AmbientBrightnessInt == this.AmbientBrightnessInt && Math.Abs(other.ScreenBrightnessFloat - this.ScreenBrightnessFloat) < float.Epsilon;
        }
    }
}
