/*
 * Models a program playlist: size, thumbnail, scene list, scheduling and import status, plus
 * UI-only selection, visibility and check state marked JsonIgnore. The thumbnail getter resolves a
 * usable path on each read, falling back to files derived from the first scene. OwnFileSize caches
 * a size estimate built by walking the widgets of every scene's page and containers, and
 * UpdateOwnFileSize forces a recount. Resolution and TotalDuration are derived from Width, Height
 * and an external helper.
 */
using System.Collections.ObjectModel;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.JsonModel;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Device.Program.Model;

namespace Brireria.Core.Program.Model.Data
{
	[Serializable]
	public class PlayListData : ViewModelBase
	{
		private int _id;

		private string _uuid;
		private string _name;
		private string _pickpolicy;
		private int _programModel;
		private bool _isLongScreen;
		private string _thumbpath;
		private double _width;
		private double _height;
		private string _desc;

		bool _isSchedule;
		private int _statusCode;
		private long _publishTime;

		private string _programId;
		private string _duration;
		private DeviceProgramType _deviceProgramType;

		private ObservableCollection<SceneData> _sceneItems;
		[JsonProperty("risplayScreen")]
        public string? RisplayScreen { set;get; } = string.Empty;
		
		[JsonProperty("Series")]
        public string? Series { set;get; } = string.Empty;

		[JsonProperty("equipment")]
        public string? Equipment { set;get; } = string.Empty;
        [JsonIgnore]
		public DateTime DesktopUpdatetime
		{
			set;get;
		} = DateTime.Now;
        [JsonIgnore]
		public DateTime DesktopCreatetime
		{
			set;get;
		} = DateTime.Now;
		public PlayListData()
		{
			_sceneItems = new();

			_uuid = "";
			_name = "";
			// PickPolicy defaults to "ORDER" and SceneItems to an empty collection, while
			// ProgramId, Duration and AuditSn stay null.
			_pickpolicy = "ORDER";
			_programModel = 0;
			_isLongScreen = false;
			_thumbpath = "";
			_desc = "";
		}
		[JsonProperty("id")]
		public int Id
		{
			get => _id;
			set
			{
				_id = value;
			}
		}
		[JsonProperty("uuid")]
		public string Uuid
		{
			get => _uuid;
			set
			{
				_uuid = value;
			}
		}

		[JsonProperty("desc")]
		public string Desc
		{
			get => _desc;
			set
			{
				_desc = value;
			}
		}
		[JsonProperty("width")]
		public double Width
		{
			set
			{
				SetProperty(ref _width, value);
			}
			get
			{
				return _width;
			}
		}
		[JsonProperty("height")]
		public double Height
		{
			set
			{
				SetProperty(ref _height, value);
			}
			get
			{
				return _height;
			}
		}


		[JsonProperty("thumbpath")]
		public string Thumbpath
		{
			set
			{
				SetProperty(ref _thumbpath, value);
			}
			get
			{
				return GetThumbpath();
			}
		}

		/// <summary>
		/// Resolution order: the stored path if it is an https URL or an existing file. Next comes
		/// a thumbnail file named after the first scene's Uuid plus ".jpg", then one named by the
		/// first scene's Thumbnail. Otherwise the result is an empty string. Both fallbacks are
		/// built by GetThumbnailPath with this playlist's Uuid, and a stored http URL does not pass
		/// the first check.
		/// </summary>
		private string GetThumbpath()
		{
			if (!string.IsNullOrWhiteSpace(_thumbpath))
			{
				if (IsHttpsUrl(_thumbpath))
				{
					return _thumbpath;
				}
				if (FileHelper.IsExistFile(_thumbpath))
				{
					return _thumbpath;
				}
			}

			if (SceneItems != null && SceneItems.Count > 0)
			{
				var scenepath = Config.CommonFolderHelper.GetThumbnailPath($"{SceneItems[0].Uuid}.jpg", this.Uuid);
				if (FileHelper.IsExistFile(scenepath))
				{
					return scenepath;
				}
				else
				{
					// A null Thumbnail is passed on as an empty name.
					var thumbpath = Config.CommonFolderHelper.GetThumbnailPath(SceneItems[0].Thumbnail ?? "", this.Uuid);
					if (FileHelper.IsExistFile(thumbpath))
					{
						return thumbpath;
					}
					else
					{
						return string.Empty;
					}
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Only absolute URIs whose scheme is https count; relative paths, http URLs and unparsable
		/// text all return false.
		/// </summary>
		public static bool IsHttpsUrl(string url)
		{
			if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
			{
				return uri.Scheme == Uri.UriSchemeHttps;
			}
			return false;
		}


		[JsonIgnore]
		
		public DeviceProgramType DeviceProgramType { get => _deviceProgramType; set => _deviceProgramType = value; }
        [JsonIgnore]
		public bool IsSchedule
		{
			get => _isSchedule;
			set
			{
				_isSchedule = value;
			}
		}
		[JsonIgnore]

		public int StatusCode
		{
			get => _statusCode;
			set
			{
				_statusCode = value;
				// Raises the change notification on every assignment, even when the value is
				// unchanged; GroupType does the same.
				RaisePropertyChanged(nameof(StatusCode));
			}
		}

		[JsonIgnore]

		public long PublishTime
		{
			get => _publishTime;
			set
			{
				_publishTime = value;
			}
		}

		public string ProgramId
		{
			get => _programId;
			set
			{
				_programId = value;
			}
		}

		public string Duration
		{
			get => _duration;
			set
			{
				_duration = value;
			}
		}

		string _importBySn = "";
		/// <summary>
		/// 导入设备编码
		/// </summary>
		[JsonProperty("importBySn")]
		public string ImportBySn
		{
			set
			{
				SetProperty(ref _importBySn, value);
			}
			get
			{
				return _importBySn;
			}
		}

		
		int _importTaskStatus;
		/// <summary>
		/// 导入任务状态 <see cref="ProgramImportTaskStatus"/>
		/// </summary>
		[JsonProperty("ImportTaskStatus")]
		public int ImportTaskStatus
		{
			set
			{
				SetProperty(ref _importTaskStatus, value);
			}
			get
			{
				return _importTaskStatus;
			}
		}
		int _importTaskFailCode;
		/// <summary>
		/// 导入任务失败码 <see cref="ProgramImportTaskFailCode"/>
		/// </summary>
		[JsonProperty("ImportTaskFailCode")]
		public int ImportTaskFailCode
		{
			set
			{
				SetProperty(ref _importTaskFailCode, value);
			}
			get
			{
				return _importTaskFailCode;
			}
		}
		private string _ownFileSize = string.Empty;

		[JsonProperty("name")]
		public string Name
		{
			set
			{
				SetProperty(ref _name, value);
			}

			get => _name;
		}

		[JsonProperty("pickPolicy")]
		public string PickPolicy
		{
			get => _pickpolicy;
			set
			{
				_pickpolicy = value;
			}
		}

		public int ProgramModel
		{
			set
			{
				SetProperty(ref _programModel, value);
			}

			get => _programModel;
		}

		/// <summary>
		/// 审核序列号，非空时发布前检查审核信息
		/// </summary>
		[JsonProperty("auditSn")]
		public string AuditSn { get; set; }

		[JsonProperty("sceneItems")]
		public ObservableCollection<SceneData> SceneItems
		{
			set
			{
				SetProperty(ref _sceneItems, value);
			}

			get => _sceneItems;
		}


		private ProgramGroupEnum groupType;
		public ProgramGroupEnum GroupType
		{
			get => groupType;
			set
			{
				groupType = value;
				RaisePropertyChanged(nameof(GroupType));
			}
		}
		[JsonIgnore]
		public string OwnFileSize
		{
			get
			{
				// Blank or "0" means the size has not been computed yet. The first read computes
				// it and stores it as text, and later reads return that text. Since a computed
				// size is at least 5120, it stays cached until the setter or UpdateOwnFileSize
				// replaces it.
				if (_ownFileSize == "0" || string.IsNullOrWhiteSpace(_ownFileSize))
				{
					var size = GetOwnFileSize(this);
					_ownFileSize = size.ToString();
					return size.ToString();
				}
				else
				{
					return _ownFileSize;
				}
			}
			set
			{
				_ownFileSize = value;
			}
		}
		
		/// <summary>
		/// Starts from 5 * 1024 = 5120 and adds GetWidgetsSize for each page's direct widgets and
		/// for each container's widgets; scenes without a Page are skipped. PathList is shared
		/// across all scenes, so a source counted through FileSize on one page is not counted
		/// again. Example: two pages, each with one widget reporting FileSize 2000 for the same
		/// source, give 5120 + (2000 + 1024) + (0 + 1024) = 9168.
		/// </summary>
		public long GetOwnFileSize(PlayListData model)
		{
			long size = 5 * 1024;
			List<string> PathList = new List<string>();
			if (model.SceneItems != null && model.SceneItems.Count > 0)
			{

				foreach (var item in model.SceneItems)
				{
					if (item.Page!=null)
					{
						if (item.Page.Widgets!=null && item.Page.Widgets.Count > 0)
						{
							size += GetWidgetsSize(PathList, item.Page.Widgets.ToList());
						}
                        if (item.Page.WidgetContainers!=null && item.Page.WidgetContainers.Count>0)
                        {
							foreach (var container in item.Page.WidgetContainers)
							{
								if (container.Contents != null && container.Contents.Widgets.Count>0)
								{
									size += GetWidgetsSize(PathList,container.Contents.Widgets.ToList());
								}
							}
                        }
                    }
				}
			}

			return size;
		}

		/// <summary>
		/// For each widget with a source, a positive FileSize is added and its source recorded,
		/// unless that source is already in PathList. Otherwise the length of an existing local
		/// file is added without recording its path. Every widget in the list also adds a flat
		/// 1024, even when its own size was skipped.
		/// </summary>
		private static long GetWidgetsSize(List<string> PathList,List<WidgetData> widgets)
		{
			long size = 0;
			foreach (var wItem in widgets)
			{
				if (!string.IsNullOrEmpty(wItem.OriginalDataSource))
				{      
					if ( wItem.FileSize != null && wItem.FileSize>0)
					{
                        var path =PathList.FirstOrDefault(x=>x== wItem.OriginalDataSource);
                        if (path != null)
						{
							continue;
						}
                        size += (long)(wItem.FileSize!);
						PathList.Add(wItem.OriginalDataSource);
						continue;
					}
					if (System.IO.File.Exists(wItem.OriginalDataSource))
					{
						var fileInfo = new System.IO.FileInfo(wItem.OriginalDataSource);
						size += fileInfo.Length;
					}
				}
			}
			size += widgets.Count * 1024;
			return size;
		}
		string _resolution = string.Empty;

		[JsonIgnore]
		public string Resolution
		{
			get => _resolution; set
			{
				// The assigned value is ignored unless it is "---". Any other assignment stores
				// Width and Height as they are at that moment, so 1920 and 1080 give "1920×1080".
				// Later changes to Width or Height do not update it until the setter runs again.
				if (value == "---")
				{
					_resolution = value;
					return;
				}
				_resolution = $"{Width}×{Height}";
			}
		}
		bool _isSuperWideScreen;
		[JsonIgnore]
		public bool IsSuperWideScreen
		{
			set
			{
				SetProperty(ref _isSuperWideScreen, value);
			}
			get
			{
				return _isSuperWideScreen;
			}
		}
		[JsonIgnore]
		public long TotalDuration
		{
			get
			{
				// Computed by the external helper on every read; nothing is cached.
				return GetTotalDuration();
			}
		}
		private long GetTotalDuration()
		{
			return Utils.GetTotalDurationByPlayListData(this);
		}
		public ProgramType ProgramType
		{ set; get; }
		private bool _isProgramCheckPass = true;
		[JsonIgnore]
		public bool IsProgramCheckPass
		{
			set
			{
				SetProperty(ref _isProgramCheckPass, value);
			}
			get
			{
				return _isProgramCheckPass;
			}
		}

		string _programCheckErrorTip;
		[JsonIgnore]
		public string ProgramCheckErrorTip
		{
			set
			{
				SetProperty(ref _programCheckErrorTip, value);
			}
			get
			{
				return _programCheckErrorTip;
			}
		}

		public Action? SelectedAction { get; set; }
		bool _IsSelected;
		[JsonIgnore]
		public bool IsSelected
		{
			set
			{
				SetProperty(ref _IsSelected, value);
				// SelectedAction runs after SetProperty on every assignment, including ones that
				// leave the value unchanged.
				SelectedAction?.Invoke();
			}
			get
			{
				return _IsSelected;
			}
		}

		bool _isVisibility = true;
		[JsonIgnore]
		public bool IsVisibility
		{
			set
			{
				SetProperty(ref _isVisibility, value);
			}
			get
			{
				return _isVisibility;
			}
		}

		private string _identifier;
		/// <summary>
		/// 节目标识
		/// </summary>
		[JsonIgnore]
		public string Identifier
		{
			get => _identifier;
			set => SetProperty(ref _identifier, value);
		}
		public void UpdateOwnFileSize()
		{
			// Recomputes unconditionally, replacing whatever OwnFileSize held; call it after scene
			// or widget changes, because the getter keeps its cached text.
			OwnFileSize = GetOwnFileSize(this).ToString();
		}
	}

	public static class ProgramTypeExtensions
	{
		/// <summary>
		/// 是否为分段节目
		/// </summary>
		/// <param name="programType"></param>
		/// <returns></returns>
		public static bool IsJtProgram(this ProgramType programType)
		{
			return programType == ProgramType.JtProgram;
		}
	}
}
