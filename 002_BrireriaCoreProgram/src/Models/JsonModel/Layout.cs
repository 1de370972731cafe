/*
 * Keeps a layout region's x, y, width and height as strings for JSON and binding, and turns each
 * assignment into a whole pixel count clamped to the screen. A setter parses its input as a plain
 * number, as blank (read as 0), or through ConverPercen. It then records the remaining room via
 * RaiseMax and rounds up. Next it limits the value so the region stays inside screenWidth and
 * screenHeight. Only on an actual change does it fire CallBack, plus HeightChangedCallBack for
 * height. Setxyzwh writes the fields directly, while SetxyzwhPercent converts percentages and goes
 * through the setters.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using System;
using System.Globalization;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class Layout : ViewModelBase
    {
        public Layout()
        {
        }

        /// <summary>
        /// 修改的唯一的CALL
        /// </summary>
        [JsonIgnore]
        public Action<string, int> CallBack { get; set; }

        /// <summary>
        /// 修改高一处用到了CALL
        /// </summary>
        [JsonIgnore]
        public Action<string, int> HeightChangedCallBack { get; set; }

        private bool _isCrossLine;

        [JsonIgnore]
        public bool IsCrossLine
        {
            get => _isCrossLine;
            set
            {
                SetProperty(ref _isCrossLine, value);
            }
        }

        /// <summary>
        /// A width or height that parses as a number below 16 is dropped: the setter returns
        /// without storing it or firing a callback. Text that goes through ConverPercen skips this
        /// check.
        /// </summary>
        private double MinValue = 16;
        /// <summary>
        /// Each limit is null until RaiseMax sets it. WMax and XMax are screenWidth minus x or
        /// width, and HMax and YMax are screenHeight minus y or height.
        /// </summary>
        private int? xMax;
        private int? yMax;
        private int? wMax;
        private int? hMax;

        [JsonIgnore]
        public int? XMax
        {
            get => xMax;
            set
            {
                SetProperty(ref xMax, value);
            }
        }

        [JsonIgnore]
        public int? YMax
        {
            get => yMax;
            set
            {
                SetProperty(ref yMax, value);
            }
        }

        [JsonIgnore]
        public int? WMax
        {
            get => wMax;
            set
            {
                SetProperty(ref wMax, value);
            }
        }

        [JsonIgnore]
        public int? HMax
        {
            get => hMax;
            set
            {
                SetProperty(ref hMax, value);
            }
        }

        private string _x;

        public string x
        {
            set
            {
                double val;
                // TryParse uses the current culture. A parsed value goes to RaiseMax, which raises
                // a negative val to 0 and updates WMax. Blank text becomes 0. Anything else, such
                // as "12%", is read by ConverPercen as its bare number, so a percent is not scaled
                // to pixels here.
                bool tt = double.TryParse(value, out val);
                if (tt)
                {
                    RaiseMax("x", ref val);
                }
                else if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(value))
                {
                   val = 0;
                }
                else
                {
                    val = ConverPercen(value);
                }
                int newX = (int)Math.Ceiling(val);
                // Clamping applies only while the screen width is above 0 and below 65535.
                // Otherwise the rounded value is stored as it is.
                if (screenWidth > 0 && screenWidth < ushort.MaxValue)
                {
                    if (!double.IsNaN(widthNum) && widthNum > 0)
                    {
                        
                        // With screenWidth 1920 and width "400", x "1700" is cut to 1520 so the
                        // right edge stays on screen. A fractional x such as 10.2 was already
                        // rounded up to 11. A width that is NaN or 0 leaves x unlimited.
                        newX = Math.Min(newX, Math.Max(0, (int)(screenWidth - widthNum)));
                    }
                }
                // SetProperty reports whether the stored string changed, so the callback fires
                // only for a new value. The key is lower-case "x" or "y" for positions but "W" and
                // "H" for sizes.
                if (SetProperty(ref _x, newX.ToString()))
                {
                    CallBack?.Invoke("x", newX);
                }
            }
            // The getter trims the stored text. Setters store plain integer strings, while
            // Setxyzwh can store text with "%" or a decimal point.
            get => _x?.Trim();
        }

        private string _y;

        public string y
        {
            set
            {
                double val;
                bool tt = double.TryParse(value, out val);
                if (tt)
                {
                    RaiseMax("y", ref val);
                }
                else if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(value))
                {
                    val = 0;
                }
                else
                {
                   val = ConverPercen(value);
                }
                int newY = (int)Math.Ceiling(val);
                if (screenHeight > 0 && screenHeight < ushort.MaxValue)
                {
                    if (!double.IsNaN(heightNum) && heightNum > 0)
                    {
                        newY = Math.Min(newY, Math.Max(0, (int)(screenHeight - heightNum)));
                    }
                }
                if (SetProperty(ref _y, newY.ToString()))
                {
                    CallBack?.Invoke("y", newY);
                }
            }
            get => _y?.Trim();
        }

        private string _width;

        public string width
        {
            set
            {
                double val;
                bool tt = double.TryParse(value, out val);
                if (tt)
                {
                    // A too-small width is discarded quietly: the old width stays and no callback
                    // fires.
                    if (val < MinValue)
                    {
                        return;
                    }
                    RaiseMax("w", ref val);
                }
                else if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(value))
                {
                   val = 0;
                }
                else
                {
                    val = ConverPercen(value);
                }
                int newWidth = (int)Math.Ceiling(val);
                if (screenWidth > 0 && screenWidth < ushort.MaxValue)
                {
                    if (!double.IsNaN(xNum))
                    {
                        // Width is limited to the room right of x. Unlike the x setter, an x of 0
                        // still clamps, and only a NaN x (null field) skips it. For example,
                        // screen 1920, x "1600" and width "500" store 320.
                        newWidth = Math.Min(newWidth, Math.Max(0, (int)(screenWidth - xNum)));
                    }
                }
                if (SetProperty(ref _width, newWidth.ToString()))
                {
                    CallBack?.Invoke("W", newWidth);
                }
            }
            get => _width?.Trim();
        }

        private string _height;

        [JsonIgnore]
        public double screenWidth { get; set; }
        [JsonIgnore]

        public double screenHeight { get; set; }

        public string height
        {
            set
            {
                double val;
                bool tt = double.TryParse(value, out val);
                if (tt)
                {
                    if( val < MinValue)
                    {
                        return;
                    }
                    RaiseMax("h", ref val);
                }
                else if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(value))
                {
                  val = 0;
                }
                else
                {
                   val = ConverPercen(value);
                }
                int newHeight = (int)Math.Ceiling(val);
                if (screenHeight > 0 && screenHeight < ushort.MaxValue)
                {
                    if (!double.IsNaN(yNum) )
                    {
                        newHeight = Math.Min(newHeight, Math.Max(0, (int)(screenHeight - yNum)));
                    }
                }
                if (SetProperty(ref _height, newHeight.ToString()))
                {
                    // A height change notifies both callbacks with the same "H" key, CallBack
                    // first.
                    CallBack?.Invoke("H", newHeight);
                    HeightChangedCallBack?.Invoke("H", newHeight);
                }
            }
            get => _height?.Trim();
        }

        /// <summary>
        /// These read the trimmed strings back through ConverPercen. A null field gives NaN, which
        /// the setters treat as no limit, while unreadable text gives 0.
        /// </summary>
        [JsonIgnore]
        public double xNum => ConverPercen(x);

        [JsonIgnore]
        public double yNum => ConverPercen(y);

        [JsonIgnore]
        public double widthNum => ConverPercen(width);

        [JsonIgnore]
        public double heightNum => ConverPercen(height);

        private double ConverPercen(string percenString)
        {
            if (percenString == null)
            {
                return double.NaN;
            }
            if (percenString.Contains("%"))
            {
                percenString = percenString.Replace("%", string.Empty);
            }

            // The dot is swapped for the current culture's decimal separator before parsing in
            // that culture, so "12.5" reads as 12.5 whether the culture uses a point or a comma.
            // The "%" is only removed, so "50%" returns 50.
            if (double.TryParse(percenString.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out double result))
            {
                return result;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the fields through SetProperty and skips the setters, so there is no rounding,
        /// RaiseMax, size minimum, clamp or CallBack. Each argument first has the culture's decimal
        /// separator turned into ".", and a null argument leaves its field alone. A numeric size
        /// whose sum with x or y passes the screen is cut back. For example, with screenWidth 1920,
        /// x "1500" plus w "600" is 2100, so width becomes what remains after x. Percent sizes are
        /// stored as given.
        /// </summary>
        public void Setxyzwh(string x, string y, string w, string h)
        {

            x = x?.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            y = y?.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            w = w?.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            h = h?.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");

            if (x is not null)
                SetProperty(ref _x, x);

            if (y is not null)
                SetProperty(ref _y, y);

            if (w is not null)
            {
                if (w.Contains("%"))
                    SetProperty(ref _width, w);
                else if (System.Convert.ToDouble(w) + System.Convert.ToDouble(x) > this.screenWidth)
                    SetProperty(ref _width, (screenWidth - CustomConvert.ToDouble(x)).ToString(NumberFormatInfo.InvariantInfo));
                else
                    SetProperty(ref _width, w);
            }
            if (h is not null)
            {
                if (h.Contains("%"))
                    SetProperty(ref _height, h);
                else if (System.Convert.ToDouble(h) + System.Convert.ToDouble(y) > this.screenHeight)
                    SetProperty(ref _height, (screenHeight - CustomConvert.ToDouble(y)).ToString(NumberFormatInfo.InvariantInfo));
                else
                    SetProperty(ref _height, h);
            }
        }

        /// <summary>
        /// Sets the screen size, then turns percentages into pixels. Each value loses its "%", is
        /// parsed with the invariant culture, multiplied by the screen size, divided by 100 and
        /// truncated. On 1920x1080, x "50%" gives 960 and h "10.5%" gives 113. No argument may be
        /// null.
        /// </summary>
        public void SetxyzwhPercent(int width, int height, string x, string y, string w, string h)
        {
            this.screenWidth = width;
            this.screenHeight = height;

            x = x.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            y = y.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            w = w.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
            h = h.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");

            //进行判断是否带有%值
            x = x.Replace("%", "");
            y = y.Replace("%", "");
            w = w.Replace("%", "");
            h = h.Replace("%", "");

            int xint = (int)(double.Parse(x, CultureInfo.InvariantCulture) * width / 100);
            int yint = (int)(double.Parse(y, CultureInfo.InvariantCulture) * height / 100);
            int wint = (int)(double.Parse(w, CultureInfo.InvariantCulture) * width / 100);
            int hint = (int)(double.Parse(h, CultureInfo.InvariantCulture) * height / 100);

            // The public setters run in this order with their checks and callbacks, so x is
            // clamped against the previous width before the new width is set. A result under 16
            // pixels for width or height is ignored.
            this.x = xint.ToString();
            this.y = yint.ToString();
            this.width = wint.ToString();
            this.height = hint.ToString();
        }
        private void RaiseMax(string type, ref double value)
        {
            // A negative value is raised to 0 through the ref parameter, so the caller's value
            // changes too.
            if(value < 0)
            {
                value = 0;
            }

            int max = 0;

            switch (type)
            {
                case "x":
                    // Convert.ToInt32 rounds to the nearest integer, ties to even. With
                    // screenWidth 1920 and x 1700.5 the room is 219.5, so WMax becomes 220.
                    max = System.Convert.ToInt32(screenWidth - value);
                    this.WMax = max;
                    return;
                case "y":
                    max = System.Convert.ToInt32(screenHeight - value);
                    this.HMax = max;
                    return;
                case "w":
                    max = System.Convert.ToInt32(screenWidth - value);
                    this.XMax = max;
                    return;
                case "h":
                    // Only the height branch skips a NaN value, leaving YMax unchanged.
                    if (double.IsNaN(value))
                    {
                        break;
                    }
                    max = System.Convert.ToInt32(screenHeight - value);
                    this.YMax = max;
                    break;
            }
        }
    }
}
