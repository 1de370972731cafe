/*
 * Previews an office document (OfficeData metadata) as a native picture-group widget. Its pages
 * are shown as a list of images through the NImageGroup exports, and the widget reports the
 * Picture_Group type and PICTURE_GROUP preview type. When the widget is created without page
 * images, AfterCreateWidget starts a document-to-image conversion. Its callback pushes the image
 * list, per-page duration, total duration and, for Ppt documents, a header image, then publishes a
 * real-time check message; failure codes become localized error messages. The remaining public
 * setters forward single display settings for the current WidgetId.
 */
using Base.MessageCenter;
using Brireria.Base.Utils.Helper.Office;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Office;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Text.Json.Nodes;
using System.Text.Json;
using Brireria.UI.Program.Helper;
using Brireria.UI.Common.View;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Base.Log;
using Brireria.UI.Common.Enum;


namespace Brireria.UI.Program.qt.widgets
{
    class DocumentWidgetPreview : WidgetPreviewBase
    {
        #region Dll methods

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NImageGroup_createWidget();

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setPageDuration(IntPtr id, int duration);
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setEffectType(IntPtr id, int type);
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setEffectDuration(IntPtr id, int duration);
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setDisplayType(IntPtr id, int type);
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setScrollSpeed(IntPtr id, int speed);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setHeaderPath(IntPtr id, IntPtr path);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setPictureList(IntPtr id, IntPtr list);
        
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImageGroup_setLoadingShow(IntPtr id, bool show);

        #endregion

        #region Constructor

        /// <summary>
        /// Variant with no container handle, passing IntPtr.Zero to the main constructor.
        /// </summary>
        public DocumentWidgetPreview(Core.Program.Model.Data.WidgetData widgetData, bool isCreate) : this(IntPtr.Zero, widgetData, isCreate)
        {

        }

        public DocumentWidgetPreview(IntPtr containerId, Core.Program.Model.Data.WidgetData widgetData, bool isCreate) : base(containerId, widgetData, isCreate)
        {

        }

        #endregion

        #region Override

        protected override void AfterCreateWidget()
        {
            // Base post-creation steps run before any of the document handling below.
            base.AfterCreateWidget();
            var data = WidgetData.GetMetadata<OfficeData>();
            if (data == null)
            {
                return;
            }
            // Conversion starts only when no page images exist yet. A document that already has
            // ImagePaths gets no picture list pushed from this method.
            if (data.ImagePaths.Count == 0)
            {
                OfficeToImageGroupHelper.OfficeToImageGroup(WidgetData, (code) =>
                {
                    // Metadata is read again inside the callback, so the values used are those
                    // WidgetData holds when the conversion reports back. A null result there skips
                    // all handling, including error messages.
                    var data = WidgetData.GetMetadata<OfficeData>();
                    if (data == null)
                    {
                        return;
                    }
                    switch (code)
                    {
                        case OfficeHelperResultCode.Success:
                            SetPictureList(data.ImagePaths);
                            SetWidgetPageDuration((int)data.OnePageDuration);
                            // Total duration is the page duration times the page count: 10 per
                            // page with 6 images gives 60. It is stored on WidgetData before being
                            // sent to the widget.
                            WidgetData.Duration = data.OnePageDuration * data.ImagePaths.Count;
                            SetWidgetDuration(WidgetData.Duration);
                            // Only Ppt documents get a header image; other office types leave the
                            // header path unset here.
                            if (data.OfficeType == Core.Program.Models.Enums.OfficeDataType.Ppt)
                            {
                                SetHeaderPath(data.HeadImagePath);
                            }
                            // Published at DataBind dispatcher priority after the widget has been
                            // updated, with this preview as both sender and message payload.
                            global::Base.MessageCenter.MessageCenter.Instance.Publish(this, new global::Base.MessageCenter.MessageEventArgs("ProgramRealTimeCheckMessage", this),
                                System.Windows.Threading.DispatcherPriority.DataBind);
                            break;
                        case OfficeHelperResultCode.FileOccupied:
                            // FileOccupied and the missing WPS/Office case each get their own
                            // localized reason, formatted into the shared failure prefix.
                            ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("OfficeParseFailed", "Office Parse Failed:"), ResourceDictionaryManager.GetResource("OfficeParseFailed_FileOccupied", "File is Occupied")),
                                ResultType.Error, 3);
                            break;
                        case OfficeHelperResultCode.OfflineAndWpsNotInstalled:
                            ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("OfficeParseFailed", "Office Parse Failed:"), ResourceDictionaryManager.GetResource("OfficeParseFailed_NoWps", "WPS Or Office not install")),
                                ResultType.Error, 3);
                            break;
                        // These three codes share one generic message and are the only ones also
                        // logged. A code not listed in the switch produces no message at all.
                        case OfficeHelperResultCode.CreateOutputPathFailed:
                        case OfficeHelperResultCode.InconsistentRequestParameterTypes:
                        case OfficeHelperResultCode.OtherError:
                            NLogHelper.LogInfo($"OfficeToImageGroup error code {code}");
                            ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("OfficeParseFailed", "Office Parse Failed:"), ResourceDictionaryManager.GetResource("OfficeParseFailed_Error", "Office Parse Error")),
                                ResultType.Error, 3);
                            break;
                    }
                });
            }
        }

        protected override bool HasInAnimation(InAnimation widgetDataInAnimation)
        {
            // Any non-null InAnimation counts as having an in-animation.
            return widgetDataInAnimation != null;
        }

        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            // Null metadata skips parsing and goes straight to the base handling.
            if (metadata == null)
            {
                return base.ProcessWidgetDataMetadata(metadata);
            }

            OfficeData data = null;

            if (metadata is OfficeData)
            {
                data = (OfficeData)metadata;
            }
            else
            {
                data = Base.Utils.Helper.iJsonConvert.DeserializeObject<OfficeData>(metadata?.ToString());
            }

            if (data == null)
            {
                return base.ProcessWidgetDataMetadata(metadata);
            }

            // The parsed OfficeData is not returned itself; ToPreviewObject supplies the object
            // handed on.
            return data.ToPreviewObject();
        }


        public void SetPictureList(List<string> imagePaths)
        {
            // A null or empty list returns without any native call, so it cannot clear a picture
            // list already set.
            if (imagePaths == null || imagePaths.Count == 0)
            {
                return;
            }

            // Backslashes in Windows paths appear doubled in the JSON text, and each doubled pair
            // becomes one forward slash. For example, C:\\docs\\p1.png in the JSON becomes
            // C:/docs/p1.png.
            var imageStr = XBitConverter.DataContractJsonSerialize(imagePaths)
                .Replace("\\\\", "/");

            ConvertStringAndExecute<int>(WidgetId, imageStr, NImageGroup_setPictureList);
        }

        protected override string GetWidgetPreviewType(Core.Program.Model.Data.WidgetData widgetData)
        {
            return "PICTURE_GROUP";
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Picture_Group;
        }

        public void SetDisplayType(Core.Program.Models.Enums.SwitchingType switchingType)
        {
            // Scroll maps to 2, page switch to 1, every other switching type to 0.
            int type = switchingType == Core.Program.Models.Enums.SwitchingType.SCROLL ? 2 : switchingType == Core.Program.Models.Enums.SwitchingType.PAGE_SWITCH ? 1 : 0;

            NImageGroup_setDisplayType(WidgetId, type);
        }

        public void SetWidgetScrollSpeed(int speed)
        {
            // Reset default value.
            speed = GetSpeedByPix(false, speed);
            NImageGroup_setScrollSpeed(WidgetId, speed);
        }

        public void SetWidgetPageDuration(int duration)
        {
            NImageGroup_setPageDuration(WidgetId, duration);
        }

        public void SetEffectType(int type)
        {
            NImageGroup_setEffectType(WidgetId, type);
        }

        public void SetEffectDuration(int duration)
        {
            
            NImageGroup_setEffectDuration(WidgetId, duration);
        }

        public void SetHeaderPath(string path)
        {
            
            // Backslashes become forward slashes, so C:\img\head.png is sent as C:/img/head.png. A
            // null path sends an empty string instead.
            if (path != null)
            {
                ConvertStringAndExecute<int>(WidgetId, path.Replace("\\", "/"), NImageGroup_setHeaderPath);
            }
            else
            {
                ConvertStringAndExecute<int>(WidgetId, "", NImageGroup_setHeaderPath);
            }
        }

        public int SetLoadingShow(bool show)
        {
            // Unlike the other void setters here, this returns the native call's result unchanged.
            return NImageGroup_setLoadingShow(WidgetId, show);
        }
        #endregion
    }
}
