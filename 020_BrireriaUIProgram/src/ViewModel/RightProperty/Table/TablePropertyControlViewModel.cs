/*
 * Drives the property panel for a table widget: it binds the widget's table metadata, exposes
 * display mode, animation and scroll settings for editing, and opens the table editor or imports a
 * spreadsheet. OnSetWidgetData must run first. It unhooks the change handlers, loads the metadata
 * and mode flags, refreshes the preview, then hooks the handlers again. From then on, each
 * property change goes through ModelPropertyChanged, which writes it into TabMediaInfoData and
 * then refreshes the preview and saves. The editor and import both end in UpdateWidgetDataByFile,
 * which reloads the widget from the file and calls OnSetWidgetData again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.WindowsAPICodePack.Dialogs;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Config;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Controls;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View;
using Brireria.UI.Program.View.BottomTab;

namespace Brireria.UI.Program.ViewModel.RightProperty.Table;

public class TablePropertyControlViewModel : WidgetPropertyBaseViewModel
{
	private long _maxAnimation;

	public long MaxAnimation
	{
		get
		{
			return _maxAnimation;
		}
		set
		{
			SetProperty(ref _maxAnimation, value);
		}
	}

	private ObservableCollection<DragWidgetItem<WidgetMediaStore>> _widgetItems =
		new ObservableCollection<DragWidgetItem<WidgetMediaStore>>();

	/// <summary>
	/// _isPageStatic and _isPageSwitch both start true; initAnimation clears all three mode flags
	/// and sets one, so after a widget is loaded exactly one is true.
	/// </summary>
	private bool _isPageStatic = true;
	private bool _isPageSwitch = true;
	private bool _isScroll;
	/// <summary>
	/// Both defaults are replaced once initAnimation runs, since it creates the page-switch
	/// attributes and scroll effect before reading them.
	/// </summary>
	private int _remainDuration = 1000;
	private string? _AnimationName;
	private MemberValue _selectedAnimationType;
	private bool _isMaxAnimationEnabled;
	private ObservableCollection<MemberValue> _animationTypeList;
	private long _inAnimationDuration;
	private int _speedStep = 3;
	private string _filterText;
	private OfficeFilterType _filterType;
	private SortModel _sortModel;
	private Visibility _noDataVisibility;
	private TableWidgetPreview previewWidget;
	private TableInfo _tabMediaInfo;
	private int _noSupportMediaTypeCont;

	public TablePropertyControlViewModel()
	{
		EidtBtnCommand = new DelegateCommand<object>(OnEditBtnCommand, (arg) => true);
		InportBtnCommand = new DelegateCommand<object>(OnInportBtnCommand, (arg) => true);
		DisplayTypeChange = new DelegateCommand<object>(OnDisplayChanged, (arg) => true);
		AnimationSearchCommand = new DelegateCommand<object>(OnAnimationSearchCommand, (arg) => true);
		AnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
		IsPageStatic = true;
	}

	protected override void OnSetWidgetData(WidgetData value)
	{
		if (value == null)
		{
			return;
		}

		MaxAnimation = value.Duration;
		// Handlers are removed before loading and added back at the end. This keeps the flag and
		// field assignments made while loading from writing back or saving, and repeated calls,
		// such as the one from UpdateWidgetDataByFile, never leave a handler attached twice.
		value.PropertyChanged -= SelectWidgetPropertyChanged;
		this.PropertyChanged -= ModelPropertyChanged;
		WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_Table"), value.ZOrder);

		// The preview is looked up by the widget's Uuid string, and only a TableWidgetPreview is
		// taken.
		TableWidgetPreview? tableWidgetPreview = PreviewManager.Instance.GetWidgetPreview(value.Uuid.ToString()) as TableWidgetPreview;
		if (tableWidgetPreview != null)
		{
			previewWidget = tableWidgetPreview;
		}

		// Order matters: initAnimation reads TabMediaInfoData, which initTabMediaInfo must set
		// first, and SetPreview then shows the loaded settings.
		initTabMediaInfo();
		initAnimation();
		SetPreview();
		value.PropertyChanged += SelectWidgetPropertyChanged;
		this.PropertyChanged += ModelPropertyChanged;
	}

	public override void OnWidgetDoubleClick()
	{
		OnEditBtnCommand(null);
	}

	private void initAnimation()
	{
		var tableInfo = TabMediaInfoData;
		// Missing content and attribute objects are created here so later handlers can write
		// through the DisplayStyle path without null checks; DisplayStyle itself is taken as
		// present.
		tableInfo.Content ??= new TableContent();
		tableInfo.Content.DisplayStyle.PageSwitchAttributes ??= new PageSwitchAttributes();
		tableInfo.Content.DisplayStyle.ScrollAttributes ??= new ScrollAttributes();

		var scrollAttributes = TabMediaInfoData.Content.DisplayStyle.ScrollAttributes;
		scrollAttributes.Effect ??= new ScrollEffect();
		

		// Any type other than PageSwitch or Scroll, Unknown included, is shown as static. The
		// flags are cleared first, so only the one set below stays true.
		IsPageSwitch = false;
		IsScroll = false;
		IsPageStatic = false;
		if (TabMediaInfoData.Content.DisplayStyle.Type == SwitchingType.PAGE_SWITCH)
		{
			IsPageSwitch = true;
		}
		else if (TabMediaInfoData.Content.DisplayStyle.Type == SwitchingType.SCROLL)
		{
			IsScroll = true;
		}
		else
		{
			IsPageStatic = true;
		}

		
		
		var pageSwitchAttributes = TabMediaInfoData.Content?.DisplayStyle?.PageSwitchAttributes;
		if (pageSwitchAttributes != null)
		{
			RemainDuration = pageSwitchAttributes.RemainDuration;
			InAnimationDuration = pageSwitchAttributes.InAnimation.Duration;
			// When no list entry matches the stored animation type, SelectedAnimationType becomes
			// null, and the IsPageSwitch case later fills it with the first entry.
			SelectedAnimationType = AnimationTypeList.FirstOrDefault(x => x.Mvalue == pageSwitchAttributes.InAnimation.Type);
		}

		var effect = TabMediaInfoData.Content?.DisplayStyle?.ScrollAttributes?.Effect;
		if (effect != null)
		{
			SpeedStep = effect.Speed;
			// The scroll effect is set to MARQUEE_UP with pixel speed off on every load; the
			// handlers are detached here, so this change is not saved at this point.
			effect.MoveType = MoveType.MARQUEE_UP;
			effect.SpeedByPixelEnable = false;

		}



	}

	private void initTabMediaInfo()
	{
		// An existing TableInfo metadata object is reused as is, so edits on TabMediaInfoData land
		// directly in the widget.
		var res = SelectWidget?.Metadata as TableInfo;
		if (res != null)
		{
			TabMediaInfoData = res;
			return;
		}


		// Otherwise the metadata is read as TableInfo, or a new empty one is made, and it is
		// stored back so the widget and the panel share the same object from here on.
		TabMediaInfoData = SelectWidget?.GetMetadata<TableInfo>() ?? new TableInfo();
		
		SelectWidget.Metadata = TabMediaInfoData;

	}

	protected virtual void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		
		switch (e.PropertyName)
		{
			case nameof(IsPageStatic):
				// Mode flags act like radio buttons: only the flag that turns true writes the
				// display type, and the ones turned false return without preview or save.
				if (IsPageStatic is false)
				{
					return;
				}

				TabMediaInfoData.Content.DisplayStyle.Type = SwitchingType.STATIC;
				break;
			case nameof(IsPageSwitch):
				if (IsPageSwitch is false)
				{
					return;
				}

				TabMediaInfoData.Content.DisplayStyle.Type = SwitchingType.PAGE_SWITCH;
				// Entering page-switch mode with nothing selected picks the first animation and a
				// duration of 1000, so page switching starts with a type and a duration.
				if (SelectedAnimationType == null)
				{
					SelectedAnimationType = AnimationTypeList.FirstOrDefault();
					TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type = SelectedAnimationType?.Mvalue ?? 0;
					TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration = 1000L;
				}

				break;
			case nameof(RemainDuration):
				TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = RemainDuration;
				// Setting MaxAnimation here raises its own change, which falls to the default case
				// and runs preview and save once more.
				MaxAnimation = RemainDuration;
				break;
			case nameof(InAnimationDuration):
				TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration = InAnimationDuration;
				break;
			case nameof(SelectedAnimationType):
				TabMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type = SelectedAnimationType?.Mvalue ?? 0;
				// An Mvalue of 0 clears the in-animation duration, and any other type with a
				// duration under 10 gets 1000. For example, choosing a type after one with value 0
				// moves the duration from 0 to 1000. Each assignment re-enters this handler
				// through the InAnimationDuration case.
				if(SelectedAnimationType?.Mvalue == 0)
				{
					InAnimationDuration = 0;
				}else if (InAnimationDuration < 10)
				{
					InAnimationDuration = 1000;
				}

				break;
			case nameof(IsScroll):
				if (!IsScroll)
				{
					return;
				}

				TabMediaInfoData.Content.DisplayStyle.Type = SwitchingType.SCROLL;
				
				// Scroll mode writes MARQUEE_UP and turns pixel speed off, the same values
				// initAnimation sets on load.
				TabMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.MoveType = Enum.Parse<MoveType>(Brireria.Core.Program.Models.Enums.MoveType.MARQUEE_UP.ToString()); 
				TabMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;

				break;
			case nameof(SpeedStep):
				TabMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.Speed = SpeedStep;
				break;
			// Selection changes return without preview or save.
			case nameof(SelectWidget):
			case  nameof(SelectWidgetContainer):
				return;
			// Any other property, including ones this switch does not handle, still refreshes the
			// preview and saves.
			default:
				break;
		}

		SetPreview();
		SaveWidgetData();
	}

	private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		WidgetPreviewBase? widgetPreview = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());

		// Only a Duration change is pushed to the preview; every widget property change is saved.
		switch (e.PropertyName)
		{
			case nameof(SelectWidget.Duration):
				widgetPreview?.SetWidgetDuration(SelectWidget == null ? 0 : SelectWidget.Duration);
				SetPreview();
				break;
		}

		SaveWidgetData();
	}



	public ObservableCollection<DragWidgetItem<WidgetMediaStore>> WidgetItems
	{
		get
		{
			return _widgetItems;
		}
		set
		{
			_widgetItems = value;
			RaisePropertyChanged("WidgetItems");
		}
	}

	public string FilterText
	{
		get
		{
			return _filterText;
		}
		set
		{
			SetProperty(ref _filterText, value);
		}
	}

	public OfficeFilterType FilterType
	{
		get
		{
			return _filterType;
		}
		set
		{
			SetProperty(ref _filterType, value);
		}
	}

	public SortModel SortModel
	{
		get
		{
			return _sortModel;
		}
		set
		{
			SetProperty(ref _sortModel, value);
		}
	}

	public Visibility NoDataVisibility
	{
		get
		{
			return _noDataVisibility;
		}
		set
		{
			SetProperty(ref _noDataVisibility, value);
		}
	}

	public bool IsPageStatic
	{
		get
		{
			return _isPageStatic;
		}
		set
		{
			SetProperty(ref _isPageStatic, value);
		}
	}

	public bool IsPageSwitch
	{
		get
		{
			return _isPageSwitch;
		}
		set
		{
			SetProperty(ref _isPageSwitch, value);
		}
	}

	public bool IsScroll
	{
		get
		{
			return _isScroll;
		}
		set
		{

			SetProperty(ref _isScroll, value);
		}
	}

	public ICommand DisplayTypeChange { get; set; }

	private void OnDisplayChanged(object obj)
	{
		// The command parameter is compared with two fixed strings; any other value, null
		// included, selects static mode. Each flag assignment raises ModelPropertyChanged.
		if (Equals(obj, "Page_Scroll"))
		{
			IsScroll = true;
			IsPageSwitch = false;
			IsPageStatic = false;
			return;
		}

		if (Equals(obj, "Page_Switch"))
		{
			IsScroll = false;
			IsPageSwitch = true;
			IsPageStatic = false;
			return;
		}

		IsPageSwitch = false;
		IsScroll = false;
		IsPageStatic = true;
	}

	public int RemainDuration
	{
		get
		{
			return _remainDuration;
		}
		set
		{
			SetProperty(ref _remainDuration, value);
		}
	}

	public string AnimationName
	{
		get
		{
			return _AnimationName;
		}
		set
		{
			SetProperty(ref _AnimationName, value);
		}
	}

	public MemberValue SelectedAnimationType
	{
		get
		{
			return _selectedAnimationType;
		}
		set
		{
			SetProperty(ref _selectedAnimationType, value);
			// IsMaxAnimationEnabled is false only for the entry whose ResourceKey is
			// AnimationType1; null and every other entry set it true.
			if (value != null && value.ResourceKey == "AnimationType1")
			{
				IsMaxAnimationEnabled = false;
			}
			else
			{
				IsMaxAnimationEnabled = true;
			}
		}
	}

	public bool IsMaxAnimationEnabled
	{
		get
		{
			return _isMaxAnimationEnabled;
		}
		set
		{
			SetProperty(ref _isMaxAnimationEnabled, value);
		}
	}

	public ObservableCollection<MemberValue> AnimationTypeList
	{
		get
		{
			return _animationTypeList;
		}
		set
		{
			SetProperty(ref _animationTypeList, value);
		}
	}

	public ICommand AnimationSearchCommand { get; set; }

	public void OnAnimationSearchCommand(object obj)
	{
		// Setting SelectedAnimationType here triggers the same write-back as picking from the
		// list; a parameter that is not a MemberValue is ignored.
		if (obj is MemberValue value)
		{
			AnimationName = value.Member;
			SelectedAnimationType = value;
		}
	}

	public long InAnimationDuration
	{
		get
		{
			return _inAnimationDuration;
		}
		set
		{
			SetProperty(ref _inAnimationDuration, value);
		}
	}

	public int SpeedStep
	{
		get
		{
			return _speedStep;
		}
		set
		{
			SetProperty(ref _speedStep, value);
		}
	}

	/// <summary>
	/// After initTabMediaInfo this is the same object as SelectWidget.Metadata, so writes to it
	/// change the widget's data.
	/// </summary>
	public TableInfo? TabMediaInfoData
	{
		get
		{
			return _tabMediaInfo;
		}
		set
		{
			SetProperty(ref _tabMediaInfo, value);
		}
	}

	public ICommand EidtBtnCommand { get; set; }

	public void OnEditBtnCommand(object obj)
	{
		if (SelectWidgetContainer == null || SelectWidget == null)
		{
			return;
		}

		string filePath;

		// The editor works on a file in the table media folder named from widgetId plus the source
		// file name; for example, widgetId 7 and source b.xlsx give 7_b.xlsx. That file is copied
		// from the source only when it does not exist yet.
		if (SelectWidget?.OriginalDataSource != null)
		{
			var fileNameInWidget =
				SelectWidget.widgetId + "_" + Path.GetFileName(SelectWidget.OriginalDataSource);
			filePath = Path.Combine(CommonFolderHelper.TableMediaFolder, fileNameInWidget);
			if (!File.Exists(filePath))
			{
				if (File.Exists(SelectWidget.OriginalDataSource))
				{
					FileHelper.Copy(SelectWidget.OriginalDataSource, filePath, true);
				}
			}
		}
		else
		{
			// A widget without a source gets a file named after its Uuid, recorded as its source
			// before the file exists.
			filePath = Path.Combine(CommonFolderHelper.TableMediaFolder, $"{SelectWidget.Uuid}.xlsx");
			SelectWidget.OriginalDataSource = filePath;
		}

		if (!File.Exists(filePath))
		{
			// When neither the working file nor the source exists, Template.xlsx from the startup
			// Config folder is copied and filled from the widget's current table info.
			if (!File.Exists(SelectWidget.OriginalDataSource))
			{
				FileHelper.Copy(CommonFolderHelper.GetStartupPath("Template.xlsx", "Config"), filePath, true);
				WidgetDataOperationHelper.InitTableFileFromTableInfo(SelectWidget, filePath);
				SelectWidget.OriginalDataSource = filePath;
			}
		}

		// The extension must be one of TableEditWindow.Excel, compared without case, and the file
		// must exist; otherwise an error is shown and no editor opens.
		if (string.IsNullOrEmpty(filePath) || !TableEditWindow.Excel.ContainsIgnoreCase(Path.GetExtension(filePath)) ||
		    !File.Exists(filePath))
		{
			ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_MediaNoSupport"),
				ResultType.Error, 3);
			return;
		}

		// The editor is not modal, so its callback works on the widget it was opened for, which
		// may no longer be the selected one when the editor returns.
		var widget = SelectWidget;
		TableEditWindow tableEditWindow = TableEditWindow.GetInstance(
			Convert.ToInt32(SelectWidgetContainer.Layout.width),
			Convert.ToInt32(SelectWidgetContainer.Layout.height), filePath, delegate(string editedFilePath)
			{
				// When the editor saves to another path, the old source file is deleted before the
				// widget is reloaded from the new one, but only when it is the program's own file in
				// the table media folder; a source from outside is never touched.
				if (editedFilePath != widget.OriginalDataSource && File.Exists(widget.OriginalDataSource)
				    && widget.OriginalDataSource.StartsWith(CommonFolderHelper.TableMediaFolder, StringComparison.OrdinalIgnoreCase))
				{
					FileHelper.TryDeleteFile(widget.OriginalDataSource);
				}
				UpdateWidgetDataByFile(widget, editedFilePath);
			});
		// The editor gets this panel's IsJt flag, which the Jt subclass sets true.
		tableEditWindow.IsJt = IsJt;
		tableEditWindow.Show();
	}

	public ICommand InportBtnCommand { get; set; }

	

	public void OnInportBtnCommand(object obj)
	{
		if (SelectWidget == null)
		{
			return;
		}

		CommonOpenFileDialog dialog = new CommonOpenFileDialog
		{
			AllowNonFileSystemItems = true,
			IsFolderPicker = false,
			Multiselect = false
		};
		dialog.Title = ResourceDictionaryManager.GetResource("PleaseSelectFiles", "Please select files");
		string[] extensions = new string[1] { ".xlsx" };
		string arg = string.Join(";", ListExtensions.ConvertAll(extensions, (string x) => "*." + x));
		dialog.Filters.Add(new CommonFileDialogFilter("Files", arg));
		if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
		{
			return;
		}

		string fileName = dialog.FileName;
		string extension = Path.GetExtension(fileName);
		// The extension check compares exactly with ".xlsx", so an upper-case extension such as
		// ".XLSX" is rejected.
		if (!extensions.Contains(extension))
		{
			Application.Current.Dispatcher.Invoke(delegate
			{
				ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_MediaNoSupport"),
					ResultType.Error, 3);
			});
			return;
		}

		if (!File.Exists(fileName))
		{
			Application.Current.Dispatcher.Invoke(delegate
			{
				ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_MediaNoSupport"),
					ResultType.Error, 3);
			});
			return;
		}

		// Import goes through the same reload as the editor callback.
		UpdateWidgetDataByFile(SelectWidget, fileName);



		
	}

	private void UpdateWidgetDataByFile(WidgetData widgetData, string filePath)
	{
		try
		{
			// Read before the helper below replaces the widget's metadata.
			var displayStyle = widgetData.GetMetadata<TableInfo>()?.Content.DisplayStyle;
			// A null result from the helper or from its metadata shows an open error and stops
			// before saving.
			var tableInfoData =
				WidgetDataOperationHelper.InitTableWidgetDataByFilePath(widgetData, filePath)
					?.GetMetadata<TableInfo>();
			if (tableInfoData == null)
			{
				ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_MediaOpenError"),
					ResultType.Error, 3);
				return;
			}

			if (displayStyle != null)
			{
				// The previous display style replaces the one from the file, so mode, animation
				// and scroll settings survive loading new table data.
				tableInfoData.Content.DisplayStyle = displayStyle;
			}
			 

			
			widgetData.Metadata = tableInfoData;

			// Reloads every field and the preview of the widget the panel shows, which is the
			// edited one unless the selection has moved on, before saving.
			OnSetWidgetData(SelectWidget);


			
			SaveWidgetData();
			
		}
		catch (Exception ex)
		{
			// Any failure is logged with the file path and shown as a load error, and the widget
			// is not saved.
			NLogHelper.LogError("import table " + filePath + " error", ex);
			ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_LoadCouldFailedTip"),
				ResultType.Error, 3);
		}
	}

	private void SetPreview()
	{
		// OnUpdatePreviewDataSource is virtual so the Jt subclass can send a reshaped copy instead
		// of the live table info.
		OnUpdatePreviewDataSource(TabMediaInfoData);
	}

	protected virtual void OnUpdatePreviewDataSource(TableInfo tabMediaInfoData)
	{
		// With no table preview found, preview updates are ignored.
		previewWidget?.SetSource(tabMediaInfoData);
	}
}
