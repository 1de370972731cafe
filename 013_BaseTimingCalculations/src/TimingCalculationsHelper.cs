/*
 * Exposes four functions of a native timing-calculation library to C# through P/Invoke; each
 * passes display sizes, refresh rate or pixel limits plus a calculation-type string and returns
 * the native result unchanged.
 */
using System.Runtime.InteropServices;

namespace Base.TimingCalculations
{
    public class TimingCalculationsHelper
    {
        /// <summary>
        /// The runtime loads this library on the first call, and that call throws
        /// DllNotFoundException if the file cannot be found.
        /// </summary>
        private const string TimingCalculationsDll = "libTimingCalculations.dll";

        [DllImport(TimingCalculationsDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMaxVFreq(int width, int height, int max_pix_clock, int max_pix_num, string calculate_type);

        [DllImport(TimingCalculationsDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMaxHPixs(int height, int refresh_rate, int max_pix_clock, int max_pix_num, string calculate_type);

        [DllImport(TimingCalculationsDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMaxVPixs(int width, int refresh_rate, int max_pix_clock, int max_pix_num, string calculate_type);

        /// <summary>
        /// Unlike the three functions above, this one takes no pixel limits and returns a double.
        /// </summary>
        [DllImport(TimingCalculationsDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern double GetPixClock(int width, int height, int refresh_rate, string calculate_type);
    }
}
