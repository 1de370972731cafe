/*
 * Formats a byte count in steps of 1024 as B, KB, MB or GB, with two decimals in the current
 * culture; for example, 1536 gives "1.50 KB".
 */
namespace Brireria.Base.Utils.Helper
{
    public static class ByteConverter
    {
        public static string FormatBytes(long bytes)
        {
            if (bytes < 1024)
            {
                return $"{bytes} B";
            }

            var kb = bytes / 1024.0;
            if (kb < 1024)
            {
                return $"{kb:0.00} KB";
            }

            var mb = kb / 1024.0;
            if (mb < 1024)
            {
                return $"{mb:0.00} MB";
            }

            // GB is the largest unit, so 2 TiB prints as "2048.00 GB".
            var gb = mb / 1024.0;
            return $"{gb:0.00} GB";
        }
    }
}
