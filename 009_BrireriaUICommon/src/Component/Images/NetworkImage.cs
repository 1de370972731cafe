/*
 * An Image subclass that loads its picture from the ImageUrl string and uses ImageUrlType to
 * choose how. "Gateway", the default, downloads bytes through GatewayProtocol.Instance, "Local"
 * reads a file, and any other value treats the string as an absolute URI. Setting either property
 * runs LoadImage, which shows ErrorImageSource for an empty URL and otherwise LoadingImageSource
 * until the chosen loader replaces it. Only the gateway path is asynchronous, and it drops its
 * result when ImageUrl or ImageUrlType has changed in the meantime.
 */
using brireria.Core.Device.Protocol;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace Brireria.UI.Common.Component.Images
{
    public class NetworkImage : Image
    {
        public static readonly DependencyProperty LoadingImageSourceProperty =
            DependencyProperty.Register("LoadingImageSource", typeof(ImageSource), typeof(NetworkImage), new PropertyMetadata(default(ImageSource)));

        public static readonly DependencyProperty ErrorImageSourceProperty =
            DependencyProperty.Register("ErrorImageSource", typeof(ImageSource), typeof(NetworkImage), new PropertyMetadata(default(ImageSource)));

        /// <summary>
        /// The default empty string does not fire OnImageUrlChanged, so nothing loads until a URL
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(string), typeof(NetworkImage), new PropertyMetadata("", OnImageUrlChanged));

        /// <summary>
        /// Loader selection compares this value by exact, case-sensitive string equality.
        /// </summary>
        public static readonly DependencyProperty ImageUrlTypeProperty =
            DependencyProperty.Register("ImageUrlType", typeof(string), typeof(NetworkImage), new PropertyMetadata("Gateway", OnImageUrlTypeChanged));

        /// <summary>
        /// A null type is ignored. Otherwise the current URL is reloaded with the new type, but
        /// only when it is non-empty, so an empty URL keeps whatever picture it had.
        /// </summary>
        private static void OnImageUrlTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NetworkImage ni = d as NetworkImage;
            if (ni != null)
            {
                string imageUrlType = e.NewValue as string;
                if (imageUrlType != null)
                {
                    ni.ImageUrlType = imageUrlType;
                    if (!string.IsNullOrEmpty(ni.ImageUrl))
                    {
                        LoadImage(ni, ni.ImageUrl);
                    }
                }
            }
        }

        private static void OnImageUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NetworkImage ni = d as NetworkImage;
            if (ni != null)
            {
                LoadImage(ni, e.NewValue as string);
            }
        }

        /// <summary>
        /// Shared entry point for both property callbacks. The loading picture is set before
        /// dispatch, so a loader that fails synchronously overwrites it with the error picture.
        /// </summary>
        private static void LoadImage(NetworkImage ni, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                ni.Source = ni.ErrorImageSource;
                return;
            }
            ni.Source = ni.LoadingImageSource;
            if (ni.ImageUrlType == "Gateway")
            {
                // Not awaited, so the loading picture shows until the download completes; a
                // download whose URL is no longer current does not set the picture.
                LoadGatewayImageImpl(ni, url);
            }
            else if (ni.ImageUrlType == "Local")
            {
                // Synchronous: the file is read and decoded before LoadImage returns.
                LoadLocalImageImpl(ni, url);
            }
            else
            {
                LoadHttpsImageImpl(ni, url);
            }
        }

        /// <summary>
        /// Started from a property callback on the control's thread, so the code after await
        /// resumes there and can set Source.
        /// </summary>
        private static async Task LoadGatewayImageImpl(NetworkImage ni, string url)
        {
            try
            {
                byte[]? bytes = await GatewayProtocol.Instance.DownloadBytes(url);
                // Guards against out-of-order downloads. If ImageUrl changed from A to B while A
                // was downloading, A's bytes arrive with ImageUrl equal to B and are dropped.
                if (ni.ImageUrl != url || ni.ImageUrlType != "Gateway")
                {
                    return;
                }
                if (bytes != null)
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    using (MemoryStream memoryStream = new MemoryStream(bytes))
                    {
                        bitmapImage.BeginInit();
                        // OnLoad decodes the whole stream inside EndInit, so the bitmap no longer
                        // needs the MemoryStream when the using block disposes it.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.EndInit();
                    }
                    ni.Source = bitmapImage;
                }
                else
                {
                    ni.Source = ni.ErrorImageSource;
                }
            }
            catch (Exception ex)
            {
                // A failure for a URL that is no longer current leaves the newer load's picture
                // alone.
                if (ni.ImageUrl == url && ni.ImageUrlType == "Gateway")
                {
                    ni.Source = ni.ErrorImageSource;
                }
            }
        }

        private static void LoadHttpsImageImpl(NetworkImage ni, string url)
        {
            // A relative or malformed URL shows the error picture.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                ni.Source = ni.ErrorImageSource;
                return;
            }
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // With a UriSource, WPF fetches and decodes the picture itself; Source is set straight
            // away and this method does not wait for the fetch.
            bitmapImage.CacheOption = BitmapCacheOption.Default;
            bitmapImage.UriSource = uri;
            bitmapImage.EndInit();
            ni.Source = bitmapImage;
        }

        private static void LoadLocalImageImpl(NetworkImage ni, string LocalPath)
        {
            // File.Exists is false for a null, empty or missing path, so none of these reach the
            // FileStream below.
            if (!System.IO.File.Exists(LocalPath))
            {
                ni.Source = ni.ErrorImageSource;
                return;
            }
            using (FileStream fileStream = new FileStream(LocalPath ?? "", FileMode.Open, FileAccess.Read))
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = fileStream;
                bitmapImage.EndInit();
                // Freezing makes the bitmap read-only and usable from any thread.
                bitmapImage.Freeze();
                ni.Source = bitmapImage;
            }
        }

        public ImageSource LoadingImageSource
        {
            get => (ImageSource)GetValue(LoadingImageSourceProperty);
            set => SetValue(LoadingImageSourceProperty, value);
        }

        public ImageSource ErrorImageSource
        {
            get => (ImageSource)GetValue(ErrorImageSourceProperty);
            set => SetValue(ErrorImageSourceProperty, value);
        }

        public string ImageUrl
        {
            get => (string)GetValue(ImageUrlProperty);
            set => SetValue(ImageUrlProperty, value);
        }

        public string ImageUrlType
        {
            get => (string)GetValue(ImageUrlTypeProperty);
            set => SetValue(ImageUrlTypeProperty, value);
        }
    }
}
