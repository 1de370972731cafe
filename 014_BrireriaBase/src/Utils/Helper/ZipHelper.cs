/*
 * Extension that writes one zip entry's content to a file path, replacing any file already there.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;

namespace Brireria.Base.Utils.Helper
{
	public static class ZipHelper
    {
		/// <summary>
		/// 解压文件到指定路径
		/// </summary>
		public static bool ExtractZipEntry(this ZipArchiveEntry entry,string destinationPath)
		{
			try
			{
				// An existing file is deleted first. Any exception, such as a missing target
				// directory, is logged and reported as false instead of being thrown.
				if (FileHelper.IsExistFile(destinationPath))
				{
					FileHelper.TryDeleteFile(destinationPath);
				}
				using (var entryStream = entry.Open())
				using (var fileStream = new FileStream(destinationPath, FileMode.Create))
				{
					entryStream.CopyTo(fileStream);
					return true;
				}
			}
			catch (Exception ex)
			{
				NLogHelper.LogError("解压文件异常，exception",ex);
			}
			return false;
		}
	}
}
