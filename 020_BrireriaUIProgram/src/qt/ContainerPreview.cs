/*
 * Wraps one widget container held by a native preview library and calls its exported functions
 * through P/Invoke, using the handle kept in _containerId. Construction either asks the native
 * side to create a new container from JSON built by GetDefaultContent, or, for an existing
 * container, turns its Uuid text into an unmanaged pointer that serves as the handle. In both
 * cases WinId is set to the handle, and the handle is read back as an ANSI string and parsed into
 * the data's Uuid. For new containers, border, background-music and drag settings are then sent
 * from a background task. Later calls start a preview, toggle enablement or destroy the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static Brireria.UI.Program.qt.MediaWidgetBase;
using System.Windows.Media.TextFormatting;
using System.Resources;

namespace Brireria.UI.Program.qt
{
    public class ContainerPreview : MediaWidgetBase
    {
        /// <summary>
        /// The constructor writes WinId and Uuid into this same object, and ContainerLayout reads
        /// its Layout.
        /// </summary>
        public Core.Program.Model.Data.WidgetContainerData _containerData;

        // its temp id from c++ object
        private readonly IntPtr _containerId;


        #region 通用数据

        [DllImport("apppreviewcore.dll", EntryPoint = "createWidgetContainer", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr createWidgetContainer(IntPtr defaultContent);

        [DllImport("apppreviewcore.dll", EntryPoint = "setEmptyContainerText", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int setEmptyContainerText(IntPtr containerId, IntPtr content);

        [DllImport("apppreviewcore.dll", EntryPoint = "setEmptyContainerPixelSize", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int setEmptyContainerPixelSize(IntPtr containerId, int size);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWidgetContainerZIndex", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int setWidgetContainerZIndex(IntPtr containerId, int zIndex);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWidgetContainerVisible", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int setWidgetContainerVisible(IntPtr containerId, bool visible);

        [DllImport("apppreviewcore.dll", EntryPoint = "startPreviewFromContainer", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int startPreviewFromContainer(IntPtr containerId);

        [DllImport("apppreviewcore.dll", EntryPoint = "destroyWidgetContainer", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl)]
        private static extern int destroyWidgetContainer(IntPtr containerId);

        #endregion

        public ContainerPreview(Core.Program.Model.Data.WidgetContainerData containerData, bool isCreate = false)
        {
            _containerId = CreateWidgetContainer(containerData, isCreate);
            containerData.WinId = _containerId;

            // PtrToStringAnsi returns null for a zero pointer, and then the existing Uuid text is
            // reused. A handle string that is not in GUID format makes the Guid constructor throw.
            string containerIdStr = Marshal.PtrToStringAnsi(_containerId) ?? containerData.Uuid.ToString();
            containerData.Uuid = new Guid(containerIdStr);

            this._containerData = containerData;
            if (!isCreate) return;
            // Not awaited, so the constructor returns before the settings reach the native
            // container. Exceptions thrown inside the task do not reach the caller.
            Task.Run(() => { InitContainerPreview(containerData); });
        }

        private void InitContainerPreview(Core.Program.Model.Data.WidgetContainerData containerData)
        {
            // A border style of 0 skips all border and background-music setup. Empty colors fall
            // back to "#00000000", and a missing Effects gives scroll speed 0.
            if (containerData.Border != null && containerData.Border.Style != 0)
            {
                SetWidgetBorderType(containerData.Border.Style, containerData.Border.BorderSource);
                SetWidgetBorderWidth(containerData.Border.Width);
                SetWidgetBorderScrollSpeed(containerData.Border.Effects?.Speed ?? 0);
                SetWidgetBorderBackColor(string.IsNullOrEmpty(containerData.Border.BackgroundColor) ? "#00000000" : containerData.Border.BackgroundColor);
                SetWidgetBorderGraColor(string.IsNullOrEmpty(containerData.Border.ForegroundColor) ? "#00000000" : containerData.Border.ForegroundColor);
                // Only MoveType.MARQUEE_DOWN sends direction 0. Every other value, including a missing
                // Effects, sends 1.
                SetWidgetBorderDirection(containerData.Border.Effects?.MoveType != Core.Program.Models.Enums.MoveType.MARQUEE_DOWN ? 1 : 0);
                if (containerData.Border.AudioListData != null)
                {
                    // Background music is sent only when the audio list exists and has at least
                    // one entry.
                    if ((containerData.Border.AudioListData.audioList?.Count ?? 0) > 0)
                    {
                        SetWidgetBackMusic(containerData.Border.AudioListData);
                    }
                }
            }

            if (containerData.Fold != null)
            {
                // Any non-null Fold disables dragging; its contents are not inspected.
                SetWidgetDragEnable(false);
            }
        }


        public Core.Program.Models.JsonModel.Layout ContainerLayout => this._containerData.Layout;

        public override IntPtr GetId()
        {
            return this._containerId;
        }

        private IntPtr CreateWidgetContainer(Core.Program.Model.Data.WidgetContainerData containerData,
            bool isCreate = false)
        {
            IntPtr newContainerId;
            // For a new container, the JSON buffer is freed as soon as createWidgetContainer
            // returns. For an existing container, the pointer to the Uuid text is itself used as
            // the handle.
            if (isCreate)
            {
                IntPtr defaultContent = StringToIntPtr(GetDefaultContent(containerData));
                newContainerId = createWidgetContainer(defaultContent);
                Marshal.FreeHGlobal(defaultContent);
            }
            else
            {
                newContainerId = StringToIntPtr(containerData.Uuid.ToString());
            }

            return newContainerId;
        }

        /// <summary>
        /// Builds a dictionary that ModelToJson serializes, with optional layout and zOrder entries
        /// plus the empty-container text and font size. Layout is included only when the x, y,
        /// width and height strings are all non-empty, and then the numeric counterparts of those
        /// strings are sent.
        /// </summary>
        protected virtual string GetDefaultContent(Core.Program.Model.Data.WidgetContainerData containerData)
        {
            var containerJsonObj = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(containerData.Layout?.x) && !string.IsNullOrEmpty(containerData.Layout?.y) &&
                !string.IsNullOrEmpty(containerData.Layout?.width) && !string.IsNullOrEmpty(containerData.Layout?.height))
            {
                var layoutObj = new Dictionary<string, object>();
                layoutObj.Add("x", ToInt32(containerData.Layout?.xNum));
                layoutObj.Add("y", ToInt32(containerData.Layout?.yNum));
                layoutObj.Add("width", ToInt32(containerData.Layout?.widthNum));
                layoutObj.Add("height", ToInt32(containerData.Layout?.heightNum));
                containerJsonObj.Add("layout", layoutObj);
            }

            if (containerData.ZOrder != null)
            {
                containerJsonObj.Add("zOrder", containerData.ZOrder);
            }

            // A missing Layout is treated as a NaN screen size here, as the lines above
            // tolerate a null Layout.
            var screenWidth = containerData.Layout?.screenWidth ?? double.NaN;
            var screenHeight = containerData.Layout?.screenHeight ?? double.NaN;
            if (double.IsNaN(screenWidth))
            {
                screenWidth = 100;
            }

            if (double.IsNaN(screenHeight))
            {
                screenHeight = 100;
            }

            // Example: a 1920x1080 screen gives 1080 / 2 / 15 = 36. A 1366x768 screen gives 25.6,
            // which the int cast below sends as 25. The 100x100 fallback gives about 3.3, which
            // the next line raises to 8.
            var emptyPixelSize = Math.Min(screenWidth, screenHeight) / 2 / 15;

            emptyPixelSize = Math.Max(emptyPixelSize, 8);
            containerJsonObj.Add("emptyContent",
                Base.Utils.Helper.ResourceDictionaryManager.GetResource("NoMediaContent_Tip2"));
            containerJsonObj.Add("emptyPixelSize", (int)emptyPixelSize);
            return ModelToJson(containerJsonObj);
        }

        /// <summary>
        /// Returns the native status code unchanged.
        /// </summary>
        public int DeleteWidgetContainer()
        {
            return destroyWidgetContainer(this._containerId);
        }

        public int StartPreview()
        {
            return startPreviewFromContainer(this._containerId);

        }

        public bool SetWidgetContainerEnable(bool enable)
        {
            // Converts the native status to a bool, treating 0 as success.
            return setWidgetContainerEnable(this.GetId(), enable) == 0;
            
        }
    }
}
