/*
 * Base for widget metadata view models. Each subclass must build its preview object as a
 * dictionary, and a shared helper maps a speed setting to a preview speed.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Runtime.CompilerServices;

namespace Brireria.Core.Program.Models.JsonModel
{
    public abstract class AbsWidgetMetadata : ViewModelBase
    {
        public abstract Dictionary<string, object> ToPreviewObject();
        

        /// <summary>
        /// With pixel speed on, the value passes through unchanged. Otherwise a level outside 1 to
        /// 10 falls back to 3, then 1 gives 20, 2 gives 30 and n of 3 or more gives (n−2)×60, so 3
        /// gives 60, 10 gives 480 and 0 gives 60.
        /// </summary>
        public static int GetPreviewSpeedByPix(bool speedByPixelEnable,int speed)
        {
            if (speedByPixelEnable)
            {
                return speed;
            }
            if (speed < 1 || speed > 10)
                speed = 3;
            if(speed==1)
                speed = 20;
            else if(speed==2)
                speed = 30;
            else
            {
                speed = (speed - 2) * 60;
            }
            return speed;
        }
    }
}
