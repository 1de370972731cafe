// Stand-in for unvell.ReoGrid: only the members this program calls.
using System.Collections.ObjectModel;
using System.Globalization;
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid.Graphics
{
    /// <summary>An ARGB colour; the default value is transparent.</summary>
    public struct SolidColor : IEquatable<SolidColor>
    {
        public static readonly SolidColor Transparent = new SolidColor(0, 0, 0, 0);
        public static readonly SolidColor Black = new SolidColor(255, 0, 0, 0);
        public static readonly SolidColor White = new SolidColor(255, 255, 255, 255);
        public static readonly SolidColor Red = new SolidColor(255, 255, 0, 0);
        public static readonly SolidColor Green = new SolidColor(255, 0, 128, 0);

        internal SolidColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>Reads "#RRGGBB" or "#AARRGGBB"; the '#' may be left out.</summary>
        public SolidColor(string hex)
        {
            var value = uint.Parse((hex ?? string.Empty).Trim().TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Trim().TrimStart('#').Length <= 6)
            {
                value |= 0xFF000000;
            }
            A = (byte)(value >> 24);
            R = (byte)(value >> 16);
            G = (byte)(value >> 8);
            B = (byte)value;
        }

        internal byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static SolidColor FromArgb(int a, int r, int g, int b) => new SolidColor((byte)a, (byte)r, (byte)g, (byte)b);

        /// <summary>The colour as "AARRGGBB".</summary>
        public string ToStringHex() => $"{A:X2}{R:X2}{G:X2}{B:X2}";

        public bool Equals(SolidColor other) => A == other.A && R == other.R && G == other.G && B == other.B;

        public override bool Equals(object obj) => obj is SolidColor other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(A, R, G, B);

        public override string ToString() => "#" + ToStringHex();

        public static bool operator ==(SolidColor left, SolidColor right) => left.Equals(right);

        public static bool operator !=(SolidColor left, SolidColor right) => !left.Equals(right);

        public static implicit operator System.Windows.Media.Color(SolidColor color) =>
            System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

        public static implicit operator SolidColor(System.Windows.Media.Color color) => new SolidColor(color.A, color.R, color.G, color.B);
    }

    public struct Point
    {
        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public struct Rectangle
    {
        internal Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        internal float X { get; }

        internal float Y { get; }

        internal float Width { get; }

        internal float Height { get; }
    }

    public enum LineStyles
    {
        Solid,
    }

    /// <summary>Drawing surface handed to floating objects.</summary>
    public interface IGraphics
    {
        void DrawLine(Point startPoint, Point endPoint, SolidColor color, float width, LineStyles style);
    }
}

namespace unvell.ReoGrid.Rendering
{
    public class DrawingContext
    {
        internal DrawingContext(IGraphics graphics)
        {
            Graphics = graphics;
        }

        /// <summary>Draws in the coordinates of the object being painted.</summary>
        public IGraphics Graphics { get; }
    }
}

namespace unvell.ReoGrid.Drawing
{
    public class DrawingObjectStyle
    {
        public SolidColor FillColor { get; set; } = SolidColor.Transparent;

        public SolidColor LineColor { get; set; } = SolidColor.Black;

        public float LineWidth { get; set; } = 1f;
    }

    /// <summary>An object floating over the cells, placed in sheet pixels.</summary>
    public class DrawingObject
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public float X
        {
            get => _x;
            set => SetBounds(value, _y, _width, _height);
        }

        public float Y
        {
            get => _y;
            set => SetBounds(_x, value, _width, _height);
        }

        public float Width
        {
            get => _width;
            set => SetBounds(_x, _y, value, _height);
        }

        public float Height
        {
            get => _height;
            set => SetBounds(_x, _y, _width, value);
        }

        internal Rectangle Bounds => new Rectangle(_x, _y, _width, _height);

        public DrawingObjectStyle Style { get; } = new DrawingObjectStyle();

        /// <summary>Called after the position or size changed.</summary>
        public virtual void OnBoundsChanged(Rectangle oldRect)
        {
        }

        /// <summary>Paints the object; (0, 0) is its top left corner.</summary>
        protected virtual void OnPaint(Rendering.DrawingContext dc)
        {
        }

        internal void Paint(Rendering.DrawingContext dc) => OnPaint(dc);

        private void SetBounds(float x, float y, float width, float height)
        {
            if (x == _x && y == _y && width == _width && height == _height)
            {
                return;
            }
            var oldRect = Bounds;
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            OnBoundsChanged(oldRect);
        }
    }

    /// <summary>The floating objects of a worksheet.</summary>
    public class FloatingObjectCollection : ObservableCollection<DrawingObject>
    {
    }
}

namespace unvell.ReoGrid.Drawing.Shapes
{
    /// <summary>A straight line between two points of the sheet.</summary>
    public class Line : Drawing.DrawingObject
    {
        private Point _startPoint;
        private Point _endPoint;

        public Point StartPoint
        {
            get => _startPoint;
            set
            {
                _startPoint = value;
                UpdateBounds();
            }
        }

        public Point EndPoint
        {
            get => _endPoint;
            set
            {
                _endPoint = value;
                UpdateBounds();
            }
        }

        protected override void OnPaint(Rendering.DrawingContext dc)
        {
            dc.Graphics.DrawLine(new Point(_startPoint.X - X, _startPoint.Y - Y), new Point(_endPoint.X - X, _endPoint.Y - Y),
                Style.LineColor, Style.LineWidth, LineStyles.Solid);
        }

        private void UpdateBounds()
        {
            X = Math.Min(_startPoint.X, _endPoint.X);
            Y = Math.Min(_startPoint.Y, _endPoint.Y);
            Width = Math.Abs(_endPoint.X - _startPoint.X);
            Height = Math.Abs(_endPoint.Y - _startPoint.Y);
        }
    }
}
