/*
 * Adds page-height and scroll remain-duration settings to the table property panel, and reshapes
 * the data sent to the preview. On load it reads both values from the table info that the base
 * class has just set up. Later edits go through the overridden change handler, which writes a
 * value back only while its matching mode is active, then hands over to the base handler for
 * preview and save. Before preview, the display type is swapped for its table-specific variant.
 */
using System.ComponentModel;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.UI.Program.Controls;

namespace Brireria.UI.Program.ViewModel.RightProperty.Table;

public class JtTablePropertyControlViewModel : TablePropertyControlViewModel
{
	private int _pageHeight = 10;

	public int PageHeight
	{
		get
		{
			return _pageHeight;
		}
		set
		{
			SetProperty(ref _pageHeight, value);
		}
	}

	public JtTablePropertyControlViewModel()
	{
		IsJt = true;
	}

	private int _scrollRemainDuration;

	public int ScrollRemainDuration
	{
		get => _scrollRemainDuration;
		set => SetProperty(ref _scrollRemainDuration, value);
	}

	protected override void OnSetWidgetData(WidgetData value)
	{
		base.OnSetWidgetData(value);
		// These assignments happen after the base class has subscribed the change handler, so each
		// one also runs through ModelPropertyChanged below.
		PageHeight = TabMediaInfoData!.Content.DisplayStyle.PageSwitchAttributes.PageHeight;
		ScrollRemainDuration = TabMediaInfoData?.Content?.DisplayStyle?.ScrollAttributes?.TabEffects?.RemainDuration ??
		                       0;
	}

	protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
			case nameof(PageHeight):
				if (!IsPageSwitch)
				{
					// Returning here skips the base handler too, so a page height changed outside
					// page-switch mode is not written, previewed or saved.
					return;
				}

				TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.PageHeight = PageHeight;
				break;
			case nameof(ScrollRemainDuration):
				if (IsScroll is false)
				{
					return;
				}

				if (TabMediaInfoData?.Content?.DisplayStyle?.ScrollAttributes?.TabEffects != null)
					TabMediaInfoData.Content.DisplayStyle.ScrollAttributes.TabEffects.RemainDuration =
						ScrollRemainDuration;

				break;
		}

		base.ModelPropertyChanged(sender, e);
	}

	protected override void OnUpdatePreviewDataSource(TableInfo tabMediaInfoData)
	{
		// The preview gets the object returned by CopyObject, and only that object has its type
		// rewritten below.
		var newTableInfo = iJsonConvert.CopyObject(tabMediaInfoData);
		if (newTableInfo == null)
		{
			NLogHelper.LogInfo(LogModuleType.Program, "OnUpdatePreviewDataSource tableInfo is null");
			return;
		}

		var content = newTableInfo.Content;
		if (content?.DisplayStyle?.Type == SwitchingType.SCROLL)
		{
			newTableInfo.Content.DisplayStyle.Type = SwitchingType.SCROLL_TABLE;
			newTableInfo.Content.DisplayStyle.ScrollAttributes.TabEffects.ScrollPixel = Brireria.Core.Program.JtProgram.JtWidgetContainer.GetScrollSpeedByPix(newTableInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed);
		} else if(content?.DisplayStyle?.Type == SwitchingType.PAGE_SWITCH)
		{
			newTableInfo.Content.DisplayStyle.Type = SwitchingType.PAGE_SWITCH_TABLE;
			// Switch pixels come from the panel's own table info, which PageHeight writes to only
			// in page-switch mode.
			newTableInfo.Content.DisplayStyle.PageSwitchAttributes.JtPageSwitchAnimation.SwitchPixel = TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.PageHeight;
		}
		
		base.OnUpdatePreviewDataSource(newTableInfo);
	}
}
