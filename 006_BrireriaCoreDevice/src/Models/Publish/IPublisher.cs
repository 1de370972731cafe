/*
 * Declares an internal publishing contract. Publish takes a device serial number, file lists and a
 * listener, and Cancel returns a bool.
 */
using Brireria.Core.Device.Model.Data;
using brireria.Core.Device.Model.Publish;
using System.Collections.Generic;

namespace Brireria.Core.Device.Models.Publish
{
    interface IPublisher
    {
        /// <summary>
        /// Omitted optional arguments default to null, empty strings and port 0.
        /// </summary>
        void Publish(string sn, PreloadInformation preloadInfo, List<SolutionItemInfo> solutionFileList, List<FileInfo> medialist, FileInfo thumbnail, PublishListener listener, InterruptData insetData, List<FileInfo> pageThumbnailList = null, string ip = "", int port = 0, string token = "", string modelId = "");

        bool Cancel();
    }
}
