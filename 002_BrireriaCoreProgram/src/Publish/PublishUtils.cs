/*
 * Holds the shared progress ranges for publish stages and computes a preview window rectangle
 * centered on the primary screen.
 */
using System.Collections.Generic;
using System.Windows;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.TaskCenter;

namespace Brireria.Core.Program.Publish;

public static class PublishUtils
{
	/// <summary>
	/// 进度范围
	/// </summary>
	private static readonly Dictionary<CustomTaskStatus, (double, double)> _progressRanges =
		new()
		{
			{ CustomTaskStatus.StartConvertPublish, (0, 0) },
			{ CustomTaskStatus.ConvertPublish, (0, 0) },
			{ CustomTaskStatus.CompleteConvertPublish, (0, 30) },
			{ CustomTaskStatus.StartPublish, (30, 100) }
		};

		/// <summary>
		/// Returns the shared dictionary instance itself, not a copy.
		/// </summary>
		public static Dictionary<CustomTaskStatus, (double, double)> GetProgressRange()
		{
			return _progressRanges;
		}

		/// <summary>
		/// 获取窗口其实坐标
		/// </summary>
		public static PlayRect getPreviewRect(PlayListData playListModel)
		{
			var playRect = new PlayRect();
			playRect.Width = (int) playListModel.Width;
			playRect.Height = (int) playListModel.Height;

			// Integer division centers the rect. For example, a 1920x1080 screen with an 800x600
			// playlist gives X = 960 - 400 = 560 and Y = 540 - 300 - 15 = 225, so the rect sits 15
			// pixels above center.
			playRect.X = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2 -
			             playRect.Width / 2;
			playRect.Y = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2 -
			             playRect.Height / 2 - 15;

			return playRect;
		}
}
