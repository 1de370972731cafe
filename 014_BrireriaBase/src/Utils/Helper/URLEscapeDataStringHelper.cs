/*
 * String extension that percent-escapes every path segment after the host and leaves the scheme
 * and host as they are.
 */
using System;
using System.Linq;

namespace Brireria.Base.Utils.Helper
{
	public static class URLEscapeDataStringHelper
	{
		/// <summary>
		/// 对URL中主机之后的各段路径做EscapeDataString转义操作
		/// </summary>
		public static string GetEscapeDataString(this string thumbnailUrl)
		{
			var thumbnailUrlEhcode = string.Empty;
			var thumbnailUrlItem = thumbnailUrl.Split("/");
			if (thumbnailUrlItem != null && thumbnailUrlItem.Length > 3)
			{
				for (int i = 3; i < thumbnailUrlItem.Length; i++)
				{
					thumbnailUrlItem[i] = Uri.EscapeDataString(thumbnailUrlItem[i]);
				}
				thumbnailUrlEhcode = string.Join("/", thumbnailUrlItem);
			}
			return thumbnailUrlEhcode;
		}
	}
}
