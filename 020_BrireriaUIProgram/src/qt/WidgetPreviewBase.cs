/*
 * Base for preview widgets that live in the native preview engine. Construction either asks
 * apppreviewcore.dll to create a widget from a JSON description or builds the id from the data's
 * Uuid. It then stores that id back on the WidgetData and runs AfterCreateWidget on a thread-pool
 * task. Subclasses supply GetWidgetType and can reshape the JSON through the virtual hooks
 * GetDefaultContentDic, GetWidgetPreviewType, HasInAnimation and ProcessWidgetDataMetadata. When
 * ContainerId is non-zero, selection uses switchContainerIndex, the ordering calls go to container
 * functions, and the border and background-music settings target the container id instead of the
 * widget id.
 */
using Brireria.Base.Uitls;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Brireria.UI.Program.qt
{
    public abstract class WidgetPreviewBase:MediaWidgetBase
    {
        /// <summary>
        /// Zero when the widget has no container; this value decides which id the border and music
        /// overrides send.
        /// </summary>
        protected readonly nint ContainerId;
        /// <summary>
        /// Set once in the constructor from CreateWidget; DeleteWidget reads it back as an ANSI
        /// string.
        /// </summary>
        protected readonly nint WidgetId;
        protected WidgetData? WidgetData;
        /// <summary>
        /// Reads Layout through the WidgetData field, which the constructor assigns in
        /// CreateWidget.
        /// </summary>
        public Layout ContainerLayout { get { return WidgetData.Layout; } }

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern nint createWidget(int type, nint containerId, nint defaultContent);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int addWidget(nint containerId, nint widgetId);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int deleteWidget(nint widgetId);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int deleteWidgetFromContainer(nint containerId, nint widgetId);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int switchContainerIndex(nint containerId, nint widgetId);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int widgetUpFromContainer(nint containerId, nint widgetId);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int widgetDownFromContainer(nint containerId, nint widgetId);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int widgetInsertFromContainer(nint containerId, nint widgetId, int index);

        /// <summary>
        /// Numeric type code passed to createWidget. It is called during base construction, so an
        /// override must not rely on state set in the derived constructor body.
        /// </summary>
        protected abstract int GetWidgetType();

        /// <summary>
        /// Deletes by string ids, marshaled as ANSI. A blank containerId uses deleteWidget;
        /// otherwise deleteWidgetFromContainer is used. Returns true when the native call returned
        /// 0.
        /// </summary>
        public static bool RemoveWidgetById(string widgetId, string containerId = "")
        {
            var widgetIdPtr = Marshal.StringToHGlobalAnsi(widgetId);
            var containerIdPtr = string.IsNullOrWhiteSpace(containerId) ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(containerId);
            return (containerIdPtr == IntPtr.Zero ? deleteWidget(widgetIdPtr) : deleteWidgetFromContainer(containerIdPtr, widgetIdPtr)) == 0;
        }
        /// <summary>
        /// CreateWidget runs synchronously, so WidgetId is set before the constructor returns.
        /// InitWidget, however, is queued with Task.Run, so AfterCreateWidget may not have started
        /// or finished when the caller first uses the object.
        /// </summary>
        protected WidgetPreviewBase(nint containerId, WidgetData widgetData, bool isCreate = true)
        {
            ContainerId = containerId;
            WidgetId = CreateWidget(containerId, widgetData, isCreate);

            Task.Run(InitWidget);
        }

        public override nint GetId()
        {
            return WidgetId;
        }

        /// <summary>
        /// Does nothing when WidgetData is null. Otherwise it always applies the z-order, but sends
        /// the duration only when it is positive; a duration of 0 or less is not resent, although
        /// GetDefaultContentDic already put it into the JSON.
        /// </summary>
        protected virtual void AfterCreateWidget()
        {
            if (WidgetData != null)
            {
                SetWidgetZ(WidgetData.ZOrder);
                if (WidgetData.Duration > 0)
                {
                    SetWidgetDuration(WidgetData.Duration);
                }
            }
        }

        /// <summary>
        /// Builds the JSON description, passes it to createWidget with the subclass type code, and
        /// frees the JSON buffer once the call returns. A zero containerId is replaced by the
        /// pointer from StringToIntPtr("") rather than passed as zero.
        /// </summary>
        private nint OnCreateWidget(nint containerId, Brireria.Core.Program.Model.Data.WidgetData widgetData)
        {
            var ptr = StringToIntPtr(GetDefaultContent(widgetData));
            var result = createWidget(GetWidgetType(), containerId == IntPtr.Zero ? StringToIntPtr("") : containerId, ptr);
            Marshal.FreeHGlobal(ptr);
            return result;
        }

        /// <summary>
        /// Layout is included only when it exists and none of its four numbers is NaN; each number
        /// goes through ToInt32. A null BackgroundColor falls back to a fixed default color string.
        /// duration, singleLine and zOrder are always present, while displayRatio and dataSource
        /// appear only when non-blank. inAnimation is added only when HasInAnimation returns true,
        /// which the base version never does.
        /// </summary>
        protected virtual Dictionary<string, object> GetDefaultContentDic(WidgetData widgetData)
        {
            var dic = new Dictionary<string, object>();

            dic.Add("type", GetWidgetPreviewType(widgetData));
            dic.Add("backgroundColor", widgetData.BackgroundColor ?? "#00000000");
            if (widgetData.Layout != null && !(double.IsNaN(widgetData.Layout.xNum)) && !(double.IsNaN(widgetData.Layout.yNum)) && !(double.IsNaN(widgetData.Layout.widthNum)) && !(double.IsNaN(widgetData.Layout.heightNum)))
            {
                var layout = new Dictionary<string, object>();
                layout.Add("x", ToInt32(widgetData.Layout?.xNum));
                layout.Add("y", ToInt32(widgetData.Layout?.yNum));
                layout.Add("width", ToInt32(widgetData.Layout?.widthNum));
                layout.Add("height", ToInt32(widgetData.Layout?.heightNum));
                dic.Add("layout", layout);
            }
            dic.Add("duration", widgetData.Duration);
            dic.Add("singleLine", widgetData.singleLine);
            dic.Add("zOrder", widgetData.ZOrder);
            if (!string.IsNullOrWhiteSpace(widgetData.DisplayRatio))
            {
                dic.Add("displayRatio", widgetData.DisplayRatio);
            }
            if (!string.IsNullOrWhiteSpace(widgetData.OriginalDataSource))
            {
                dic.Add("dataSource", widgetData.OriginalDataSource);
            }
            if (HasInAnimation(widgetData.InAnimation))
            {
                if (widgetData?.InAnimation != null)
                {
                    dic.Add("inAnimation", widgetData?.InAnimation);
                }
            }
            // Metadata that is null after processing is left out of the JSON.
            var metadata = ProcessWidgetDataMetadata(widgetData?.Metadata);
            if (metadata != null)
            {
                dic.Add("metadata", metadata);
            }
            return dic;
        }
        protected virtual string GetDefaultContent(WidgetData widgetData)
        {
            var dic = GetDefaultContentDic(widgetData);
            return ModelToJson(dic);
        }

        /// <summary>
        /// Defaults to WidgetData.Type; a subclass can send a different type name to the engine.
        /// </summary>
        protected virtual string GetWidgetPreviewType(WidgetData widgetData)
        {
            return widgetData.Type;
        }

        protected virtual bool HasInAnimation(InAnimation widgetDataInAnimation)
        {
            return false;
        }


        protected virtual object ProcessWidgetDataMetadata(object metadata)
        {
            return metadata;
        }


        /// <summary>
        /// WidgetData is assigned before creation, so subclass hooks that read the field during
        /// OnCreateWidget already see it. With isCreate false, no native widget is created and the
        /// id comes from StringToIntPtr on the Uuid string. The resulting id is also written to
        /// widgetData.widgetId.
        /// </summary>
        private nint CreateWidget(nint containerId,WidgetData widgetData,bool isCreate)
        {
            WidgetData = widgetData;
            var resId = isCreate? OnCreateWidget(containerId, widgetData):StringToIntPtr(widgetData.Uuid.ToString());
            widgetData.widgetId = resId;
            return resId;

        }

        public void InitWidget()
        {
            AfterCreateWidget();
        }

        /// <summary>
        /// Converts both ids back to ANSI strings and deletes through RemoveWidgetById. A zero
        /// ContainerId gives a null string, which becomes "" and so takes the plain deleteWidget
        /// path. Returns 0 on success and 1 on failure.
        /// </summary>
        public int DeleteWidget()
        {
            var res = RemoveWidgetById(Marshal.PtrToStringAnsi(WidgetId) ?? "", Marshal.PtrToStringAnsi(ContainerId) ?? "");
           
            return (!res ? 1 : 0);
        }

        /// <summary>
        /// Inside a container, selection calls switchContainerIndex and ignores the select flag;
        /// otherwise the base selection handles it.
        /// </summary>
        public override void SetWidgetSelect(bool select)
        {
            if (ContainerId != IntPtr.Zero)
            {
                switchContainerIndex(ContainerId, WidgetId);
            }
            else
            {
                base.SetWidgetSelect(select);
            }
        }

        /// <summary>
        /// The three ordering calls pass ContainerId unchecked and discard the native result.
        /// </summary>
        public void SetWidgetDownFromContainer()
        {
            widgetDownFromContainer(ContainerId, WidgetId);
        }
        public void SetWidgetUpFromContainer()
        {
            widgetUpFromContainer(ContainerId, WidgetId);
        }

        public void SetWidgetInsertFromContainer(int index)
        {
            widgetInsertFromContainer(ContainerId, WidgetId, index);
        }

        /// <summary>
        /// Each border and music override sends ContainerId when it is non-zero and WidgetId
        /// otherwise.
        /// </summary>
        public override int SetWidgetBorderType(int type, string path)
        {
            return SetWidgetBorderTypeImpl(ContainerId == IntPtr.Zero ? WidgetId : ContainerId, type, path);
        }

        public override int SetWidgetBorderWidth(int width)
        {
            return setWidgetBorderWidth(ContainerId == IntPtr.Zero ? WidgetId : ContainerId, width);
        }

        public override int SetWidgetBorderBackColor(string color)
        {
            return ConvertStringAndExecute(ContainerId == IntPtr.Zero ? WidgetId : ContainerId, color, setWidgetBorderBackColor);
        }

        public override int SetWidgetBorderGraColor(string color)
        {
            return ConvertStringAndExecute(ContainerId == IntPtr.Zero ? WidgetId : ContainerId, color, setWidgetBorderGraColor);
        }

        public override int SetWidgetBorderScrollSpeed(int speed)
        {
            return SetWidgetBorderScrollSpeedImpl(ContainerId == IntPtr.Zero ? WidgetId : ContainerId, speed);
        }

        public override int SetWidgetBackMusic(AudioListData audioListData)
        {
            var id = ContainerId == IntPtr.Zero ? WidgetId : ContainerId;
            return SetWidgetBackMusicImpl(id, audioListData);
        }

        /// <summary>
        /// The long duration is narrowed to int before it is passed on.
        /// </summary>
        public override int SetWidgetBackMusicDuration(long duration)
        {
            return SetWidgetBackMusicDurationImpl(ContainerId == IntPtr.Zero ? WidgetId : ContainerId, (int)duration);
        }
    }
}
