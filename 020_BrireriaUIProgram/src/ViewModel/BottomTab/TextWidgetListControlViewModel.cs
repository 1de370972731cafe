/*
 * Supplies the Text tab's draggable widget types: single-line, multiline, colorful single-line and
 * colorful multiline text. WidgetItems holds the full set, and FilteredWidgetItems is what the tab
 * binds to. Setting WidgetItems, IsSuperWideProgram or ProgramType recomputes the filtered set. A
 * language change retitles the visible items from their resource keys.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Config;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.View;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace Brireria.UI.Program.ViewModel.BottomTab;

public class TextWidgetListControlViewModel : AbsTabWidgetListControlViewModel
{
    private MediumDragHandler _mediumDragHandler;

    public MediumDragHandler MediumDragHandler
    {
        get => _mediumDragHandler;
        set
        {
            _mediumDragHandler = value;
            RaisePropertyChanged(nameof(MediumDragHandler));
        }
    }

    private MediumDropHandler mediumDropHandler = null;

    public MediumDropHandler MediumDropHandler
    {
        get => mediumDropHandler;
        set
        {
            mediumDropHandler = value;
            RaisePropertyChanged(nameof(MediumDropHandler));
        }
    }

    private ObservableCollection<DragWidgetItem<DragItemData>> widgetItems = null;

    public ObservableCollection<DragWidgetItem<DragItemData>> WidgetItems
    {
        get => widgetItems;
        set
        {
            widgetItems = value;
            RaisePropertyChanged(nameof(WidgetItems));
            // Every assignment recomputes FilteredWidgetItems, so the filtered view follows the
            // full list.
            UpdateFilteredWidgetItems();
        }
    }

    private ObservableCollection<DragWidgetItem<DragItemData>> _filteredWidgetItems;

    public ObservableCollection<DragWidgetItem<DragItemData>> FilteredWidgetItems
    {
        get => _filteredWidgetItems;
        set
        {
            _filteredWidgetItems = value;
            RaisePropertyChanged(nameof(FilteredWidgetItems));
        }
    }

    private bool _isSuperWideProgram = false;

    public bool IsSuperWideProgram
    {
        get => _isSuperWideProgram;
        set
        {
            _isSuperWideProgram = value;
            RaisePropertyChanged(nameof(IsSuperWideProgram));
            // Toggling this flag reapplies the wide-program restriction in
            // UpdateFilteredWidgetItems.
            UpdateFilteredWidgetItems();
        }
    }

    private ProgramType _programType;

    public ProgramType ProgramType
    {
        get => _programType;
        set
        {
            _programType = value;
            // Setting the program type refilters the list, but raises no change notification for
            // ProgramType itself.
            UpdateFilteredWidgetItems();
        }
    }


    public TextWidgetListControlViewModel()
    {
        // Assigning through the property fills FilteredWidgetItems straight away. Each item stores
        // its resource key so LangChanged can translate it again later.
        WidgetItems = [
            new DragWidgetItem<DragItemData>(WidgetTabType.Text, new DragItemData(MediaTypeEnum.SingleLineText, ResourceDictionaryManager.GetResource("Program_MediaType_SingleLineText"), true, langKey: "Program_MediaType_SingleLineText")),
            new DragWidgetItem<DragItemData>(WidgetTabType.Text, new DragItemData(MediaTypeEnum.ARCH_TEXT, ResourceDictionaryManager.GetResource("Program_MediaType_MultilineText"), true, langKey: "Program_MediaType_MultilineText")),
            new DragWidgetItem<DragItemData>(WidgetTabType.Text, new DragItemData(MediaTypeEnum.SingleLineColorfulText, ResourceDictionaryManager.GetResource("Program_MediaType_SingleLineColorfulText"),true, langKey: "Program_MediaType_SingleLineColorfulText")),
            new DragWidgetItem<DragItemData>(WidgetTabType.Text, new DragItemData(MediaTypeEnum.COLORFUL_TEXT, ResourceDictionaryManager.GetResource("Program_MediaType_MultilineColorfulText"),true, langKey: "Program_MediaType_MultilineColorfulText")),
            ];
        // Removing the handler before adding it keeps a single subscription to the language event.
        CommonAppConfig.AppLanguageChanged -= LangChanged;
        CommonAppConfig.AppLanguageChanged += LangChanged;
    }

    /// <summary>
    /// The rules are checked in order. A Common program always gets one placeholder multiline item,
    /// even while WidgetItems is null. A super-wide program gets only SingleLineText and ARCH_TEXT
    /// items. Any other case gets a copy of the full list.
    /// </summary>
    private void UpdateFilteredWidgetItems()
    {
        if (ProgramType == ProgramType.Common)
        {
            FilteredWidgetItems = [
                new DragWidgetItem<DragItemData>(WidgetTabType.Text, new DragItemData(MediaTypeEnum.ARCH_TEXT, ResourceDictionaryManager.GetResource("Default_Tips"), true, langKey: "Default_Tips"))];
            return;
        }
        // When WidgetItems is null, FilteredWidgetItems keeps its previous value.
        if (WidgetItems == null) return;

        if (IsSuperWideProgram){
            FilteredWidgetItems = new ObservableCollection<DragWidgetItem<DragItemData>>(
                WidgetItems.Where(item =>
                {
                    DragItemData itemData = item.ItemData;
                    return itemData != null && (itemData.MediaType == MediaTypeEnum.SingleLineText || itemData.MediaType == MediaTypeEnum.ARCH_TEXT);
                })
            );
        }
        else
        {
            FilteredWidgetItems = new ObservableCollection<DragWidgetItem<DragItemData>>(WidgetItems);
        }
    }
    
    public override void OnRefreshList()
    {
    }

    /// <summary>
    /// Renames only the items currently in FilteredWidgetItems. Any exception is logged rather than
    /// raised into the language-change event.
    /// </summary>
    private void LangChanged(object sender, LanguageType e)
    {
        try
        {
            foreach (var item in FilteredWidgetItems)
            {
                // The current name is passed as the second argument to the resource lookup, and
                // the tooltip is set to the same text as the name.
                item.ItemData.WidgetName = ResourceDictionaryManager.GetResource(item.ItemData.LangKey, item.ItemData.WidgetName);
                item.ItemData.ToolTips = item.ItemData.WidgetName;
            }
        }
        catch(Exception ex)
        {
            NLogHelper.LogError("组件名称翻译异常", ex);
        }
    }
}
