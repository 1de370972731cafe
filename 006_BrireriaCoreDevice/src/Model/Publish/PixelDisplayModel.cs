/*
 * Holds a pixel width, height and display string for a view; each setter passes its backing field
 * to the base class's SetProperty.
 */
using Brireria.Base.Uitls.Models;

namespace brireria.Core.Device.Model.Publish;

public class PixelDisplayModel : ViewModelBase
{
    private double _width;
    private double _height;
    private string? _display;

    public double Width
    {
        get => _width;
        set => SetProperty(ref _width, value);
    }

    public double Height
    {
        get => _height;
        set => SetProperty(ref _height, value);
    }

    public string? Display
    {
        get => _display;
        set => SetProperty(ref _display, value);
    }
}
