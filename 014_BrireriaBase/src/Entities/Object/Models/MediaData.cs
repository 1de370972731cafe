/*
 * Two bindable view-model classes: CustomColor holds a color's text and checked state, and
 * DefaultFolder holds a folder path, with every setter going through the inherited SetProperty.
 */
using System;
using Brireria.Base.Uitls.Models;

namespace Entities.Object.Models
{
    public class CustomColor : ViewModelBase
    {

        /// <summary>
        /// Being required, this callback must be assigned in every object initializer that creates
        /// a CustomColor.
        /// </summary>
        public required Action<CustomColor> SelectedChanged;
        public string _colorText;


        public string ColorText
        {
            get => _colorText;
            set => SetProperty(ref _colorText, value);
        }


        private bool _isChecked;


        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }



    public class DefaultFolder : ViewModelBase
    {
        private string _path;


        public string Path
        {
            get => _path;
            set => SetProperty(ref _path, value);
        }
    }
}
