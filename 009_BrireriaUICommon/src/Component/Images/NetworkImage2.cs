/*
 * The same URL-driven image loader as NetworkImage, with size handling added. Placeholders are
 * shown in a fixed 40 by 40 box through SetImageSize, and a successfully loaded bitmap resets
 * Width and Height to NaN so the control sizes automatically again. Changing LoadingImageSource or
 * ErrorImageSource also forces the 40 by 40 box. The loading picture is shown only when one is
 * set, and the URI and local-file loaders catch every exception and fall back to the error
 * picture.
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
    public class NetworkImage2 : Image
    {
        public static readonly DependencyProperty LoadingImageSourceProperty =
            DependencyProperty.Register("LoadingImageSource", typeof(ImageSource), typeof(NetworkImage2), new PropertyMetadata(default(ImageSource), OnLoadingImageSourceChanged));

        public static readonly DependencyProperty ErrorImageSourceProperty =
            DependencyProperty.Register("ErrorImageSource", typeof(ImageSource), typeof(NetworkImage2), new PropertyMetadata(default(ImageSource), OnErrorImageSourceChanged));

        /// <summary>
        /// The default empty string fires no change callback, so Source stays unset until ImageUrl
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(string), typeof(NetworkImage2), new PropertyMetadata("", OnImageUrlChanged));

        /// <summary>
        /// Loader selection compares this with "Gateway" and "Local" by exact, case-sensitive
        /// equality; any other value goes to the URI loader.
        /// </summary>
        public static readonly DependencyProperty ImageUrlTypeProperty =
            DependencyProperty.Register("ImageUrlType", typeof(string), typeof(NetworkImage2), new PropertyMetadata("Gateway", OnImageUrlTypeChanged));

        /// <summary>
        /// Resizes to 40 by 40 even when a loaded bitmap is currently shown, since it does not look
        /// at Source.
        /// </summary>
        private static void OnLoadingImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NetworkImage2 ni = d as NetworkImage2;
            if (ni != null)
            {
                ni.SetImageSize();
            }
        }

        private static void OnErrorImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NetworkImage2 ni = d as NetworkImage2;
            if (ni != null)
            {
                ni.SetImageSize();
            }
        }

        /// <summary>
        /// A null type is ignored; a new type reloads the current URL only when it is non-empty.
        /// </summary>
        private static void OnImageUrlTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NetworkImage2 ni = d as NetworkImage2;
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
            NetworkImage2 ni = d as NetworkImage2;
            if (ni != null)
            {
                LoadImage(ni, e.NewValue as string);
            }
        }

        /// <summary>
        /// An empty or null URL shows the error picture at 40 by 40 without calling any loader.
        /// </summary>
        private static void LoadImage(NetworkImage2 ni, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                ni.Source = ni.ErrorImageSource;
                ni.SetImageSize();
                return;
            }
            // With no loading picture, the previous Source and size stay in place until the loader
            // sets new ones.
            if (ni.LoadingImageSource != null)
            {
                ni.Source = ni.LoadingImageSource;
                ni.SetImageSize();
            }
            if (ni.ImageUrlType == "Gateway")
            {
                // Not awaited; the task sets Source and size itself once the download ends.
                LoadGatewayImageImpl(ni, url);
            }
            else if (ni.ImageUrlType == "Local")
            {
                LoadLocalImageImpl(ni, url);
            }
            else
            {
                LoadHttpsImageImpl(ni, url);
            }
        }

        private static async Task LoadGatewayImageImpl(NetworkImage2 ni, string url)
        {
            try
            {
                byte[]? bytes = await GatewayProtocol.Instance.DownloadBytes(url);
                // Drops the result if ImageUrl or ImageUrlType changed during the download, so a
                // slow earlier request cannot replace a newer picture.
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
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.EndInit();
                    }
                    ni.Source = bitmapImage;
                    // NaN clears the fixed 40 by 40 size set for placeholders, letting layout size
                    // the control from the bitmap.
                    ni.Width = Double.NaN;
                    ni.Height = Double.NaN;
                }
                else
                {
                    ni.Source = ni.ErrorImageSource;
                    ni.SetImageSize();
                }
            }
            catch (Exception ex)
            {
                // A failed download for a URL that is no longer current leaves the control
                // untouched.
                if (ni.ImageUrl != url || ni.ImageUrlType != "Gateway")
                {
                    return;
                }
                ni.Source = ni.ErrorImageSource;
                ni.SetImageSize();
            }
        }

        private static void LoadHttpsImageImpl(NetworkImage2 ni, string url)
        {
            try
            {
                // The Uri constructor throws for relative or malformed strings, and the catch
                // turns that into the error picture.
                Uri uri = new Uri(url);
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.Default;
                bitmapImage.UriSource = uri;
                bitmapImage.EndInit();
                ni.Source = bitmapImage;
                ni.Width = Double.NaN;
                ni.Height = Double.NaN;
            }
            catch (Exception ex)
            {
                ni.Source = ni.ErrorImageSource;
                ni.SetImageSize();
            }
        }

        private static void LoadLocalImageImpl(NetworkImage2 ni, string LocalPath)
        {
            try
            {
                // Inside the try, so a locked file, denied access or undecodable data, which with
                // OnLoad fails inside EndInit, also ends with the error picture.
                if (!System.IO.File.Exists(LocalPath))
                {
                    ni.Source = ni.ErrorImageSource;
                    ni.SetImageSize();
                    return;
                }
                using (FileStream fileStream = new FileStream(LocalPath, FileMode.Open, FileAccess.Read))
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = fileStream;
                    bitmapImage.EndInit();
                    // Frozen bitmaps are read-only and can be used from any thread.
                    bitmapImage.Freeze();
                    ni.Source = bitmapImage;
                    ni.Width = Double.NaN;
                    ni.Height = Double.NaN;
                }
            }
            catch (Exception ex)
            {
                ni.Source = ni.ErrorImageSource;
                ni.SetImageSize();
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

        /// <summary>
        /// 40 device-independent units, each 1/96 inch, so the placeholder box keeps the same
        /// physical size under any display scaling.
        /// </summary>
        private void SetImageSize()
        {
            Width = 40;
            Height = 40;
        }
    }
}
