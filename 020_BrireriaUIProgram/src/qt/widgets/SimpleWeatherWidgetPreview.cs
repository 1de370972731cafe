/*
 * Drives the native weather preview widget through the NWeather_ exports in apppreviewcore.dll.
 * Every setter returns false while WidgetId is IntPtr.Zero; otherwise it reports success when the
 * native call returns 0, so callers get a bool instead of a status code. Scroll speed is converted
 * by GetSpeedByPix both when metadata is processed and when SetDisplayStyle sends effects. After
 * the widget is created, the application's current language is pushed to it.
 */
using System;
using System.Runtime.InteropServices;
using Config;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.UI.Program.qt.widgets
{
    public class SimpleWeatherWidgetPreview : WidgetPreviewBase
    {

        /// <summary>
        /// Unlike the real-time and stream imports these are public, so other code can call the
        /// native functions directly with a handle.
        /// </summary>
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NWeather_createWidget();

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setName(IntPtr widget, IntPtr name);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setCity(IntPtr widget, IntPtr city);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setSharpened(IntPtr widget, int sharpened);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setDisplay(IntPtr widget, IntPtr display);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setTmpSymbol(IntPtr widget, IntPtr symbol);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setTmpUnit(IntPtr widget, IntPtr unit);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setUpdateDuration(IntPtr widget, int duration);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setCustomContent(IntPtr widget, IntPtr customContent);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setDisplayStyle(IntPtr widget, IntPtr displayStyle);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setFontStyle(IntPtr widget, IntPtr fontStyle);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NWeather_setLanguage(IntPtr widget, IntPtr language);

        /// <summary>
        /// Uses IntPtr.Zero as the container handle and leaves isCreate at true.
        /// </summary>
        public SimpleWeatherWidgetPreview(WidgetData widgetData) : this(IntPtr.Zero, widgetData)
        {

        }

        public SimpleWeatherWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
 
        }

        /// <summary>
        /// An existing WeatherMediaInfo is used as is, and anything else is deserialized from its
        /// ToString() text. A null result falls back to the base method with the original metadata.
        /// </summary>
        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            WeatherMediaInfo weatherMedia = null;
            // 判断是否是同类型对象
            if (metadata is WeatherMediaInfo metadataRTM)
            {
                weatherMedia = metadataRTM;
            }
            else
            {
                weatherMedia = Base.Utils.Helper.iJsonConvert.DeserializeObject<WeatherMediaInfo>(metadata.ToString());
            }
            if (weatherMedia == null) return base.ProcessWidgetDataMetadata(metadata);

            // The speed change is made on the object CopyObject returns. That object is then
            // handed to the base method, so base processing sees the converted speed.
            WeatherMediaInfo info = Base.Utils.Helper.iJsonConvert.CopyObject<WeatherMediaInfo>(weatherMedia);

            CopyOfScrollEffect ef = info.Effects;
            // Speed is cast to int before GetSpeedByPix, so any fractional part is dropped before
            // conversion, and the result is stored back into ef.Speed.
            ef.Speed = GetSpeedByPix(ef.SpeedByPixelEnable, (int)ef.Speed);
            return base.ProcessWidgetDataMetadata(info);
        }

        protected override void AfterCreateWidget()
        {
            // The base creation steps run first. The language is only pushed when WidgetData and
            // its Metadata are both non-null; otherwise SetLanguage is never called here.
            base.AfterCreateWidget();
            if (WidgetData != null && WidgetData.Metadata != null)
            {
                //设置语言
                SetLanguage(LanguageHelper.GetLanguageConversion(CommonAppConfig.AppCurrentLanguage));
            }
        }


        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.Weather;
        }

        public bool SetName(String name)
        {
 
            // A zero handle means there is no native widget, and each setter then returns false
            // without calling into the library.
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // Like the other string setters, the name is passed as the raw string.
            return ConvertStringAndExecute<int>(WidgetId, name, NWeather_setName) == 0;
        }

        public bool SetCity(String city)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute<int>(WidgetId, city, NWeather_setCity) == 0;
        }

        public bool SetSharpened(bool sharpened)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // The native side takes an int, so true becomes 1 and false becomes 0. As with the
            // other setters, a return of 0 is read as success.
            return NWeather_setSharpened(WidgetId, sharpened ? 1 : 0) == 0;
        }

        public bool SetDisplay(String display)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute<int>(WidgetId, display, NWeather_setDisplay) == 0;
        }

        public bool SetTmpSymbol(String symbol)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute<int>(WidgetId, symbol, NWeather_setTmpSymbol) == 0;
        }

        public bool SetTmpUnit(String unit)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute<int>(WidgetId, unit, NWeather_setTmpUnit) == 0;
        }

        public bool SetUpdateDuration(int duration)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return NWeather_setUpdateDuration(WidgetId, duration) == 0;
        }

        public bool SetCustomContent(String customContent)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute<int>(WidgetId, customContent, NWeather_setCustomContent) == 0;
        }

        /// <summary>
        /// Sends only the scroll effects and the IsShowInOneLine flag, wrapped in an EffectProperty
        /// and serialized to JSON by ConvertJsonAndExecute, rather than the whole WeatherMediaInfo.
        /// </summary>
        public bool SetDisplayStyle(WeatherMediaInfo weatherMedia)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // The speed conversion is applied to the object CopyObject returns rather than to
            // weatherMedia.Effects directly.
            CopyOfScrollEffect ef = Base.Utils.Helper.iJsonConvert.CopyObject<CopyOfScrollEffect>(weatherMedia.Effects);
            //通过设备能力上限转换速度值
            ef.Speed = GetSpeedByPix(ef.SpeedByPixelEnable, (int)ef.Speed);

            // IsShowInOneLine is read from weatherMedia, not from the effects, so both settings
            // travel in one JSON payload.
            var effectProperty = new EffectProperty() { Effects = ef, IsShowInOneLine = weatherMedia.IsShowInOneLine };

            return ConvertJsonAndExecute<EffectProperty, int>(WidgetId, effectProperty, NWeather_setDisplayStyle) == 0;
        }

        public bool SetFontStyle(String fontStyle)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            return ConvertStringAndExecute<int>(WidgetId, fontStyle, NWeather_setFontStyle) == 0;
        }

        public bool SetLanguage(String language)
        {
 
            if (WidgetId == IntPtr.Zero)
            {
                return false;
            }

            // AfterCreateWidget calls this with LanguageHelper.GetLanguageConversion applied to
            // CommonAppConfig.AppCurrentLanguage.
            return ConvertStringAndExecute<int>(WidgetId, language, NWeather_setLanguage) == 0;
        }


    }

}
