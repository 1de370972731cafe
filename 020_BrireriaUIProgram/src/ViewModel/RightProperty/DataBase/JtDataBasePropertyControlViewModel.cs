/*
 * Extends the table panel for the Jt variant: it sets IsJt so that editing opens the Jt editor
 * window, and adds page height and scroll remain duration. Both values are read from the display
 * style after the base has loaded the widget. They are written back only while their mode is
 * active, before the base handler runs.
 */
using System.ComponentModel;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View;

namespace Brireria.UI.Program.ViewModel.RightProperty.DataBase;

public class JtDataBasePropertyControlViewModel : DataBasePropertyControlViewModel
{
    private int _pageHeight = 10;
    private int _scrollRemainDuration;

    public JtDataBasePropertyControlViewModel() : base()
    {
        IsJt = true;
    }

    public int PageHeight
    {
        get => _pageHeight;
        set => SetProperty(ref _pageHeight, value);
    }

    public int ScrollRemainDuration
    {
        get => _scrollRemainDuration;
        set => SetProperty(ref _scrollRemainDuration, value);
    }

    /// <summary>
    /// These run after base.OnSetWidgetData has reattached ModelPropertyChanged, so a changed value
    /// here goes through the handler below and then through the base's preview refresh and save.
    /// </summary>
    protected override void OnSetWidgetData(WidgetData value)
    {
        base.OnSetWidgetData(value);
        // Falls back to 0 when any part of the path is missing.
        PageHeight = DataBaseMediaInfoData?.Content?.DisplayStyle?.PageSwitchAttributes?.PageHeight ??0;
        ScrollRemainDuration = DataBaseMediaInfoData?.Content?.DisplayStyle?.ScrollAttributes?.TabEffects?.RemainDuration ?? 0;
    }

   protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change is written only while its mode is on; otherwise the early return also skips
            // the base handler's refresh and save. All other property names go straight to the
            // base.
            switch (e.PropertyName)
            {
                case nameof(PageHeight):
                    if (!IsPageSwitch)
                    {
                        return;
                    }
                    if (DataBaseMediaInfoData?.Content?.DisplayStyle?.PageSwitchAttributes != null)
                    {
                        DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.PageHeight =
                            PageHeight;
                    }
                    break;
                case nameof(ScrollRemainDuration):
                    if (!IsScroll)
                    {
                        return;
                    }
                    if (DataBaseMediaInfoData?.Content?.DisplayStyle?.ScrollAttributes?.TabEffects != null)
                    {
                        DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.TabEffects.RemainDuration =
                            ScrollRemainDuration;
                    }
                    break;
            }
            base.ModelPropertyChanged(sender, e);
        }
}
