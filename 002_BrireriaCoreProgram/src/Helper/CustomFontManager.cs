/*
 * Keeps the one shared list of fonts the app offers. The bundled default font comes first,
 * followed by fonts listed under the machine and per-user Fonts registry keys; each font is loaded
 * from its file to learn its real family name and is registered with the ReoGrid FontManager.
 * FontList backs a bindable, custom-sorted FontListView, and display names are rebuilt after
 * loading, after a language change and after a rescan. RefreshInstalledFonts scans in the
 * background, builds a RefreshDiff against a snapshot and applies it through the UI dispatcher. Up
 * to five recently used family names are kept as JSON in the same preference store that holds
 * added font paths, and their order is copied onto each font entry.
 */
using System.Buffers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media;
using Config;
using Microsoft.Win32;
using Newtonsoft.Json;
using Microsoft.Practices.Composite;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Program.Models;
using unvell.ReoGrid.FontFamilyManager;

namespace Brireria.Core.Program.Helper;

public class CustomFontManager : INotifyPropertyChanged
{
    /// <summary>
    /// Key of the recent-font JSON inside the FontConfigSaveFilePath preference store, next to the
    /// per-font path entries that AddFont writes.
    /// </summary>
    private const string RecentFontPreferenceKey = "RecentFontFamilyNames";
    /// <summary>
    /// Starting family name of the bundled entry; the constructor swaps in the name read from the
    /// file when it loads. RefreshAllFontDisplayNames leaves fonts with this name untouched.
    /// </summary>
    public static readonly string DefaultFontName = "HONOR Sans CN";
    /// <summary>
    /// Cap applied by RecordRecentFont and LoadRecentFontFamilyNames.
    /// </summary>
    private const int MaxRecentFontCount = 5;
    private const string FontConfigSaveFilePath = "CustomFontSP";
    private static readonly string SystemFontsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
    /// <summary>
    /// Per-user fonts folder under local application data, used to resolve relative file names from
    /// the current-user registry key.
    /// </summary>
    private static readonly string UserFontsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts");
    private static CustomFontManager? _instance;
    /// <summary>
    /// Created on first access, which runs the whole registry scan and font loading in the
    /// constructor.
    /// </summary>
    public static CustomFontManager Instance => _instance ??= new CustomFontManager();
    public readonly List<TerminalFontInfo> DefaultFontInfoList;
    private readonly List<TerminalFontInfo> _systemFontInfoList;
    /// <summary>
    /// Fonts from the registry scan, keyed by family name ignoring case; GetFontPath and the
    /// refresh code look fonts up here.
    /// </summary>
    private readonly Dictionary<string, TerminalFontInfo> _fontInfoDic;
    /// <summary>
    /// Most recent first; RecordRecentFont and loading keep it at MaxRecentFontCount or fewer,
    /// while RestoreRecentFonts stores its list as given.
    /// </summary>
    private List<string> _recentFontFamilyNames;

    public event PropertyChangedEventHandler? PropertyChanged;

    public ICollectionView FontListView
    {
        get
        {
            // Built lazily from the default view of FontList; when that view is a
            // ListCollectionView, FontComparer decides the order instead of insertion order.
            if (_fontListView == null)
            {
                _fontListView = CollectionViewSource.GetDefaultView(FontList);
                if (_fontListView is ListCollectionView listCollectionView)
                {
                    listCollectionView.CustomSort = new FontComparer();
                }
            }
            return _fontListView;
        }
        set
        {
            if (_fontListView != value)
            {
                _fontListView = value;
                OnPropertyChanged();
            }
        }
    } 
    /// <summary>
    /// A copy, so callers can enumerate it while FontList changes.
    /// </summary>
    public List<TerminalFontInfo> AllFontList => FontList.ToList();
    /// <summary>
    /// Read-only wrapper over the live list, so it shows later updates.
    /// </summary>
    public IReadOnlyList<string> RecentFontFamilyNames => _recentFontFamilyNames.AsReadOnly();

    public event EventHandler? RecentFontsChanged;
    
    private ObservableCollection<TerminalFontInfo> _fontList = new();
    private ObservableCollection<TerminalFontInfo> FontList 
    {
        get => _fontList;
        set => SetField(ref _fontList, value);
    }
    /// <summary>
    /// Order matters: default fonts are loaded first, then the registry is scanned, FontList is
    /// filled, and recent names are loaded before UpdateRecentFontsState copies their order onto
    /// the entries.
    /// </summary>
    private CustomFontManager()
    {
        var fontFolder = Path.Combine(CommonFolderHelper.DefaultStartupFolder, "Config", "Font");
        DefaultFontInfoList =
        [
            new TerminalFontInfo
            {
                SerialNum = 0,
                FontDisplayName = "Default Font",
                FontPath = Path.Combine(fontFolder, "HONORSansCN-Regular.ttf"),
                IsLocalAdd = false,
                FontFamilyName = DefaultFontName,
                FontType = FontType.Default
            }
        ];
        foreach (var terminalFontInfo in DefaultFontInfoList)
        {
            // GDI+ loading gives the family name stored in the file, which may differ from
            // DefaultFontName; a missing or unreadable file leaves the entry with DefaultFontName,
            // no FontFamily and no ReoGrid registration.
            var fontFamily = AddFontToSystem(terminalFontInfo.FontPath);
            if (fontFamily == null)
            {
                continue;
            }
            var fontName = fontFamily.Name;
            terminalFontInfo.FontFamilyName = fontName;
            // The WPF FontFamily points at the file URI and selects the family with "./#Name", so
            // the font is used straight from its file.
            terminalFontInfo.FontFamily = new FontFamily(new Uri(terminalFontInfo.FontPath ?? ""), "./#" + terminalFontInfo.FontFamilyName);
            FontManager.Instance.AddFont(terminalFontInfo.FontFamilyName, terminalFontInfo.FontPath);
        }
        // Every registry font that ShouldSkipFont lets through is opened here, so construction
        // time grows with the number of installed fonts.
        _fontInfoDic = GetSystemFontList();      
        _systemFontInfoList = _fontInfoDic.Values.ToList(); 
        // Ordinal order puts uppercase before lowercase, e.g. "Zed" before "arial";
        // ApplyRefreshDiff later sorts ignoring case.
        _systemFontInfoList.Sort((x, y) => string.Compare(x.FontFamilyName, y.FontFamilyName, StringComparison.Ordinal));
        foreach (var fontInfo in _systemFontInfoList)
        {
            FontManager.Instance.AddFont(fontInfo.FontFamilyName, fontInfo.FontPath);
        }
        // Insertion order: defaults, then the sorted system fonts, then GetAllCustomFont's list,
        // which is empty.
        FontList.AddRange(DefaultFontInfoList);
        FontList.AddRange(GetAllSystemFont());
        FontList.AddRange(GetAllCustomFont());
        CommonAppConfig.AppLanguageChanged += OnLanguageChanged;
        _recentFontFamilyNames = LoadRecentFontFamilyNames();
        RefreshAllFontDisplayNames();
        UpdateRecentFontsState();
    }

    /// <summary>
    /// On a language change, display names are rebuilt, the view re-sorts and recent-font listeners
    /// are told.
    /// </summary>
    private void OnLanguageChanged(object? sender, LanguageType e)
    {
        RefreshAllFontDisplayNames();
        _fontListView?.Refresh();
        RaiseRecentFontsChanged();
    }
    
    /// <summary>
    /// Every font except the default has its display name reset to empty; then fonts sharing a
    /// display name (ignoring case) are told apart. In each such group the first keeps its name,
    /// and each later one takes its FontFamilyName, with " (n)" added from n=1 up until the name is
    /// unused in the group. After the reset all non-default fonts share the empty name, so they
    /// form one group.
    /// </summary>
    private void RefreshAllFontDisplayNames()
    {
        foreach (var font in FontList)
        {
            if (font.FontFamilyName != DefaultFontName)
            {
                font.FontDisplayName = string.Empty;
            }
        }
        // The pairs are taken after the reset, so grouping uses the cleared names and not the
        // earlier ones.
        var enrichedList = new List<(TerminalFontInfo Font, string DisplayName)>();
        foreach (var font in FontList)
        {
            var displayName = font.FontDisplayName;
            enrichedList.Add((font, displayName));
        }
        var duplicateGroups = enrichedList
            .GroupBy(x => x.DisplayName, StringComparer.OrdinalIgnoreCase)
            .Where(g => g.Count() > 1)
            .ToList();
        foreach (var group in duplicateGroups)
        {
            var index = 0;
            var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var (font, baseName) in group)
            {
                if (index == 0)
                {
                    usedNames.Add(baseName);
                    index++;
                    continue;
                }
                var newName = font.FontFamilyName;
                var candidate = newName;
                var suffix = 1;
                // Example: the first member holds "" and the next two have family "Foo"; the first
                // "Foo" is free, and the second becomes "Foo (1)".
                while (usedNames.Contains(candidate))
                {
                    candidate = $"{newName} ({suffix})";
                    suffix++;
                }

                usedNames.Add(candidate);
                font.FontDisplayName = candidate;
                index++;
            }
        }
    }

    private void RaiseRecentFontsChanged()
    {
        RecentFontsChanged?.Invoke(this, EventArgs.Empty);
    }
    
    
    /// <summary>
    /// Returns the first family in the file, or null when the path is empty, the file does not
    /// exist or no font can be loaded from it.
    /// </summary>
    public static System.Drawing.FontFamily? AddFontToSystem(string fontFilePath)
    {
        if (!string.IsNullOrEmpty(fontFilePath) && File.Exists(fontFilePath))
        {
            try
            {
                var privateFontCollection = new PrivateFontCollection();
                privateFontCollection.AddFontFile(fontFilePath);
                return privateFontCollection.Families[0];
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("AddFontToSystem fail " + fontFilePath, ex);
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Default fonts return their own path; other names go through the registry-derived lookup, and
    /// a blank result falls back to the first default entry's path. Example: an unknown name yields
    /// the bundled default font file.
    /// </summary>
    public string GetFontPathV2(string fontFamilyName)
    {
        var defaultFont = DefaultFontInfoList.FirstOrDefault(x => x.FontFamilyName == fontFamilyName);
        if (defaultFont == null)
        {
            
            var path = GetFontPath(fontFamilyName);
            if (string.IsNullOrWhiteSpace(path))
            {
                path = DefaultFontInfoList[0].FontPath;
            }
            return path;
        }
        return defaultFont.FontPath;
    }

    /// <summary>
    /// Exact, case-sensitive match against the default entries' family names.
    /// </summary>
    public bool IsDefaultFont(string fontFamilyName)
    {
        var defaultFont = DefaultFontInfoList.FirstOrDefault(x => x.FontFamilyName == fontFamilyName);
        return defaultFont != null;
    }
    
    /// <summary>
    /// Always registers with ReoGrid; only non-default names are persisted as name→path in the
    /// FontConfigSaveFilePath store.
    /// </summary>
    public void AddFont(string fontFamilyName, string fontPath)
    {
        FontManager.Instance.AddFont(fontFamilyName, fontPath);
        if (IsDefaultFont(fontFamilyName))
        {
            return;
        }
        SharePreference.GetInstance(FontConfigSaveFilePath).SetValue(fontFamilyName, fontPath);
    }

    
    /// <summary>
    /// Removes only the persisted path entry; FontList and the ReoGrid registration stay as they
    /// are.
    /// </summary>
    public void RemoveFont(string fontFamilyName)
    {
        SharePreference.GetInstance(FontConfigSaveFilePath).RemoveValue(fontFamilyName);
    }
    
    /// <summary>
    /// Blank names give "", and so do unknown ones; lookups ignore case because _fontInfoDic was
    /// built with OrdinalIgnoreCase.
    /// </summary>
    public string GetFontPath(string fontFamilyName)
    {
        if (string.IsNullOrWhiteSpace(fontFamilyName))
        {
            return "";
        }
        return _fontInfoDic.TryGetValue(fontFamilyName, out var fontInfo) ? fontInfo.FontPath : "";
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    private List<TerminalFontInfo> GetAllSystemFont()
    {
        return _systemFontInfoList;
    }

    private List<TerminalFontInfo> GetAllCustomFont()
    {
        return
        [
        ];
    }
    private ICollectionView? _fontListView;

    /// <summary>
    /// Set while a rescan is running, so a second call returns false at once.
    /// </summary>
    private bool _isRefreshing;

    public bool IsRefreshing
    {
        get => _isRefreshing;
        private set => SetField(ref _isRefreshing, value);
    }
    /// <summary>
    /// Returns false when a refresh is already running; otherwise true only when ApplyRefreshDiff
    /// changed something. IsRefreshing is reset in finally, even when scanning throws.
    /// </summary>
    public async Task<bool> RefreshInstalledFonts()
    {
        if (IsRefreshing)
        {
            return false;
        }
        IsRefreshing = true;
        try
        {
            var systemFontSnapshot = new List<(string FontFamilyName, string FontPath)>();
            var existingFontNames = new HashSet<string>();
            // The system-font pairs and known names are copied through the UI dispatcher, so the
            // background scan works on copies and not on the live collections.
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                systemFontSnapshot = _systemFontInfoList
                    .Where(f => f.FontType == FontType.System)
                    .Select(f => (f.FontFamilyName, f.FontPath))
                    .ToList();
                existingFontNames = new HashSet<string>(_fontInfoDic.Keys, StringComparer.OrdinalIgnoreCase);
            });
            // Registry reading and file loading run in TaskAsyncHelper.Run, and the worker passes
            // its diff to callback for the awaited result; a null result becomes
            // RefreshDiff.Empty, which changes nothing.
            var diff = await TaskAsyncHelper.RunWithParamSync<RefreshDiff>(callback =>
            {
                TaskAsyncHelper.Run<object>(() =>
                {
                    var registryFonts = GetInstalledFontPaths();
                    var diff = BuildRefreshDiff(systemFontSnapshot, existingFontNames, registryFonts);
                    callback(diff);
                    return null;
                });
            }) ?? RefreshDiff.Empty;
            var hasChanges = false;
            // Applied through the UI dispatcher because it edits FontList, the source of the bound
            // view.
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                hasChanges = ApplyRefreshDiff(diff);
            });
            return hasChanges;
        }
        finally
        {
            IsRefreshing = false;
        }
    }
    /// <summary>
    /// Result of one rescan: family names to drop, new entries to add, and new file paths keyed by
    /// family name.
    /// </summary>
    private sealed record RefreshDiff(
        List<string> RemoveNames,
        List<TerminalFontInfo> FontsToAdd,
        Dictionary<string, string> PathUpdates
    )
    {
        public bool HasChanges => RemoveNames.Count > 0 || FontsToAdd.Count > 0 || PathUpdates.Count > 0;
        /// <summary>
        /// Shared instance with no changes; its PathUpdates ignores case like the one
        /// BuildRefreshDiff makes.
        /// </summary>
        public static RefreshDiff Empty { get; } = new RefreshDiff(new (), new (), new (StringComparer.OrdinalIgnoreCase));
    }
    /// <summary>
    /// Moves the name to the front, ignoring case, and trims to five. Example: [A,B,C,D,E] + "c"
    /// gives [c,A,B,D,E]; [A,B,C,D,E] + "F" gives [F,A,B,C,D] after E is dropped. Blank names are
    /// ignored.
    /// </summary>
    public void RecordRecentFont(string fontFamilyName)
    {
        if (string.IsNullOrWhiteSpace(fontFamilyName))
        {
            return;
        }

        _recentFontFamilyNames.RemoveAll(name => string.Equals(name, fontFamilyName, StringComparison.OrdinalIgnoreCase));
        _recentFontFamilyNames.Insert(0, fontFamilyName);
        while (_recentFontFamilyNames.Count > MaxRecentFontCount)
        {
            _recentFontFamilyNames.RemoveAt(_recentFontFamilyNames.Count - 1);
        }

        SaveRecentFontFamilyNames();
        UpdateRecentFontsState();
    }


    /// <summary>
    /// Keeps only names found in validFontFamilyNames, ignoring case; it saves and notifies only
    /// when at least one name was removed.
    /// </summary>
    public void RemoveInvalidRecentFonts(IEnumerable<string> validFontFamilyNames)
    {
        var validSet = new HashSet<string>(validFontFamilyNames, StringComparer.OrdinalIgnoreCase);
        var removed = _recentFontFamilyNames.RemoveAll(name => !validSet.Contains(name));
        if (removed > 0)
        {
            SaveRecentFontFamilyNames();
            UpdateRecentFontsState();
        }
    }

    /// <summary>
    /// Replaces the list as given, with no de-duplication and no cap; null is ignored.
    /// </summary>
    public void RestoreRecentFonts(List<string> fonts)
    {
        if (fonts == null)
        {
            return;
        }
        _recentFontFamilyNames.Clear();
        _recentFontFamilyNames.AddRange(fonts);
        UpdateRecentFontsState();
        SaveRecentFontFamilyNames();
        
    }
    /// <summary>
    /// Reads a JSON string array; a blank value gives an empty list. Duplicates are dropped
    /// ignoring case, keeping the first, and the result is cut to five. Example: ["A","a","B"]
    /// gives ["A","B"].
    /// </summary>
    private List<string> LoadRecentFontFamilyNames()
    {
        var saved = SharePreference.GetInstance(FontConfigSaveFilePath).GetValue(RecentFontPreferenceKey);
        if (string.IsNullOrWhiteSpace(saved))
        {
            return new List<string>();
        }

        var names = JsonConvert.DeserializeObject<List<string>>(saved) ?? new List<string>();
        return names
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Take(MaxRecentFontCount)
            .ToList();
    }

    /// <summary>
    /// Stored as a JSON array under RecentFontPreferenceKey through SetValueSync.
    /// </summary>
    private void SaveRecentFontFamilyNames()
    {
        var json = JsonConvert.SerializeObject(_recentFontFamilyNames);
        SharePreference.GetInstance(FontConfigSaveFilePath).SetValueSync(RecentFontPreferenceKey, json);
    }

    /// <summary>
    /// Each entry gets its index in the recent list, matched ignoring case: 0 to 4 for recent fonts
    /// and int.MaxValue for the rest. The view is then refreshed and RecentFontsChanged raised.
    /// </summary>
    private void UpdateRecentFontsState()
    {
        _recentFontFamilyNames ??= new List<string>();
        foreach (var font in FontList)
        {
            var order = _recentFontFamilyNames.FindIndex(name => string.Equals(name, font.FontFamilyName, StringComparison.OrdinalIgnoreCase));
            font.IsRecent = order >= 0;
            font.RecentOrder = order >= 0 ? order : int.MaxValue;
        }
        _fontListView?.Refresh();
        RaiseRecentFontsChanged();
    }

     /// <summary>
     /// True when "Regular" appears as a whole word in any case: "Foo Regular" matches and
     /// "FooRegular" does not.
     /// </summary>
     private static bool IsRegularVariant(string fontName)
    {
        if (string.IsNullOrWhiteSpace(fontName))
        {
            return false;
        }
        return Regex.IsMatch(fontName, @"\bRegular\b", RegexOptions.IgnoreCase);
    }
    
    /// <summary>
    /// Builds the family-name map from registry entries that pass ShouldSkipFont and load
    /// successfully. Several files can share a family name (e.g. bold and italic files), so only
    /// one entry per family is kept.
    /// </summary>
    private Dictionary<string, TerminalFontInfo> GetSystemFontList()
    {
        var map = new Dictionary<string, TerminalFontInfo>(StringComparer.OrdinalIgnoreCase);
        var fontPathToInfo = new Dictionary<string, TerminalFontInfo>(StringComparer.OrdinalIgnoreCase);
        var registryFonts = GetInstalledFontPaths();
        foreach (var pair in registryFonts)
        {
            var fontName = pair.Key;
            if (ShouldSkipFont(fontName))
            {
                continue;
            }
            var fontInfo = CreateTerminalFontInfo(fontName, pair.Value);
            if (fontInfo != null)
            {
                var actualFontFamilyName = fontInfo.FontFamilyName;
                // For a family already in the map, the held entry stays unless the new one counts
                // as a Regular variant and the held one does not.
                if (map.TryGetValue(actualFontFamilyName, out var existingFontInfo))
                {
                    var existingIsRegular = IsRegularVariant(existingFontInfo.FontFamilyName);
                    var newIsRegular = IsRegularVariant(fontInfo.FontFamilyName);
                    if (!existingIsRegular || newIsRegular)
                    {
                        if (!existingIsRegular && newIsRegular)
                        {
                            map[actualFontFamilyName] = fontInfo;
                            if (fontInfo.FontFamily != null)
                            {
                                var fontFamilySource = fontInfo.FontFamily.Source;
                                if (!string.IsNullOrEmpty(fontFamilySource))
                                {
                                    fontPathToInfo[fontFamilySource] = fontInfo;
                                }
                            }
                        }
                    }
                    continue;
                }
                // A second check keyed by FontFamily.Source: when Source differs from the family
                // name and an entry with the same Source and the same file path is already
                // recorded, the new one is dropped; otherwise the first entry per Source is
                // remembered.
                if (fontInfo.FontFamily != null)
                {
                    var fontFamilySource = fontInfo.FontFamily.Source;
                    if (!string.IsNullOrEmpty(fontFamilySource) && !string.Equals(fontFamilySource, actualFontFamilyName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (fontPathToInfo.TryGetValue(fontFamilySource, out var duplicateFontInfo))
                        {
                            if (string.Equals(duplicateFontInfo.FontPath, fontInfo.FontPath, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            fontPathToInfo[fontFamilySource] = fontInfo;
                        }
                    }
                }

                map[actualFontFamilyName] = fontInfo;
            }
        }
        return map;
    }
    
    /// <summary>
    /// True for blank names, names containing any listed symbol-font fragment (compared in
    /// lowercase), number-list names, names made only of digits and punctuation, and "all res"
    /// names.
    /// </summary>
    private static bool ShouldSkipFont(string registryFontName)
    {
        if (string.IsNullOrWhiteSpace(registryFontName))
        {
            return true;
        }
        var lowerName = registryFontName.ToLowerInvariant();
       
        var systemSymbolFonts = new[]
        {
            "marlett",           
            "webdings",         
            "wingdings",        
            "symbol",          
            "mt extra",       
            "ms reference",    
        };
        
        foreach (var symbolFont in systemSymbolFonts)
        {
            if (lowerName.Contains(symbolFont))
            {
                return true;
            }
        }
        // Matches three number groups split by commas or spaces, e.g. "Courier 10,12,15".
        if (Regex.IsMatch(registryFontName, @"\b\d+[,\s]+\d+[,\s]+\d+\b", RegexOptions.IgnoreCase))
        {
            return true;
        }
        // Matches names made only of digits, spaces, hyphens, underscores and parentheses, e.g.
        // "12-34 (5)".
        if (Regex.IsMatch(registryFontName, @"^[\d\s\-_\(\)]+$"))
        {
            return true;
        }
        if (lowerName.Contains("all res") || lowerName.Contains("(all res)"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps each trimmed registry value name, ignoring case, to a font file that exists; entries
    /// whose file cannot be found are logged and skipped.
    /// </summary>
    private Dictionary<string, string> GetInstalledFontPaths()
    {
        var fonts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var systemFontsDir = SystemFontsDirectory;
        var userFontsDir = UserFontsDirectory;
        ProcessFontRegistry(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts"),systemFontsDir);
        // The current-user key is read second, so a name in both keys keeps the per-user path.
        ProcessFontRegistry(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts"),userFontsDir);

        
        return fonts;

        void ProcessFontRegistry(RegistryKey? key, string defaultDirectory)
        {
            if (key == null)
            {
                return;
            }
            var fontNames = key.GetValueNames();
            foreach (var fontName in fontNames)
            {
                var fontFileName = key.GetValue(fontName)?.ToString();
                if (string.IsNullOrWhiteSpace(fontFileName))
                {
                    continue;
                }
                var resolvedPath = fontFileName;
                // A relative value is a file name resolved against the key's own folder; a rooted
                // value is kept as is.
                if (!Path.IsPathRooted(resolvedPath))
                {
                    resolvedPath = Path.Combine(defaultDirectory, fontFileName);
                }

                // If that file is missing, the system folder and then the user folder are tried
                // before giving up.
                if (!File.Exists(resolvedPath))
                {
                    var systemPath = Path.Combine(systemFontsDir, fontFileName);
                    if (File.Exists(systemPath))
                    {
                        resolvedPath = systemPath;
                    }
                    else
                    {
                        var userPath = Path.Combine(userFontsDir, fontFileName);
                        if (File.Exists(userPath))
                        {
                            resolvedPath = userPath;
                        }
                        else
                        {
                            NLogHelper.LogDebug($"Font file not found for {fontName}: {fontFileName}");
                            continue;
                        }
                    }
                }
                var cleanName = fontName.Trim();
                if (!string.IsNullOrWhiteSpace(cleanName))
                {
                    fonts[cleanName] = resolvedPath;
                }
            }
        }
    }
    
    /// <summary>
    /// Loads the file twice: GDI+ gives the real family name of its first family, and WPF builds
    /// the FontFamily from it. Either failure is logged and gives null. The result is a System
    /// entry with an empty display name.
    /// </summary>
    private TerminalFontInfo? CreateTerminalFontInfo(string registryFontName, string fontPath)
    {
        FontFamily fontFamily;
        string actualFontFamilyName;
        try
        {
            var privateFontCollection = new PrivateFontCollection();
            privateFontCollection.AddFontFile(fontPath);
            if (privateFontCollection.Families.Length == 0)
            {
                NLogHelper.LogInfo("PrivateFontCollection failed to load " + fontPath);
                return null;
            }
            actualFontFamilyName = privateFontCollection.Families[0].Name;
        }
        catch (Exception ex)
        {
            NLogHelper.LogError($"Failed to create FontFamily for {registryFontName}: {ex.Message}");
            return null;
        }

        var fontFamilyName = actualFontFamilyName;


        try
        {
            // UriKind.Absolute needs a rooted path; anything else throws and returns null.
            fontFamily = new FontFamily(new Uri(fontPath, UriKind.Absolute), "./#" + fontFamilyName);
        }
        catch (Exception ex)
        {
            NLogHelper.LogError(
                $"Failed to create FontFamily with FontPath and FontFamilyName for {registryFontName}: {ex.Message}");
            return null;
        }

        var fontInfo = new TerminalFontInfo
        {
            FontDisplayName = string.Empty,
            FontFamilyName = fontFamilyName,
            FontPath = fontPath,
            IsLocalAdd = false,
            FontFamily = fontFamily,
            FontType = FontType.System
        };
        return fontInfo;
    }

    /// <summary>
    /// Uses only the snapshot, the known names and a fresh registry read, so it can run off the UI
    /// thread. Families are matched by the name read from each file, and duplicates are settled by
    /// the Regular rule on registry names, e.g. "Foo Regular (TrueType)" replaces an already held
    /// "Foo Bold (TrueType)".
    /// </summary>
    private RefreshDiff BuildRefreshDiff(
        List<(string FontFamilyName, string FontPath)> systemFontsSnapshot, 
        HashSet<string> existingFontNames, 
        Dictionary<string, string> registryFonts)
    {
        var registryFontsByFamilyName = new Dictionary<string, (string RegistryName, string FontPath)>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in registryFonts)
        {
            if (ShouldSkipFont(pair.Key))
            {
                continue;
            }
            var fontInfo = CreateTerminalFontInfo(pair.Key, pair.Value);
            if (fontInfo == null)
            {
                continue;
            }
            var familyName = fontInfo.FontFamilyName;
            if (registryFontsByFamilyName.TryGetValue(familyName, out var existing))
            {
                var existingIsRegular = IsRegularVariant(existing.RegistryName);
                var newIsRegular = IsRegularVariant(pair.Key);
                if (!existingIsRegular || newIsRegular)
                {
                   
                    if (!existingIsRegular && newIsRegular)
                    {
                        registryFontsByFamilyName[familyName] = (pair.Key, pair.Value);
                    }
                }
                continue;
            }
            registryFontsByFamilyName[familyName] = (pair.Key, pair.Value);
        }
        // Snapshot families no longer found in the registry are dropped.
        var removeNames = systemFontsSnapshot
            .Where(f => !registryFontsByFamilyName.ContainsKey(f.FontFamilyName))
            .Select(f => f.FontFamilyName)
            .ToList();
        var pathUpdates = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // A family found under a different file path, compared ignoring case, gets a path update.
        foreach (var snapshot in systemFontsSnapshot)
        {
            if (registryFontsByFamilyName.TryGetValue(snapshot.FontFamilyName, out var registryInfo))
            {
                if (!string.Equals(snapshot.FontPath, registryInfo.FontPath, StringComparison.OrdinalIgnoreCase))
                {
                    pathUpdates[snapshot.FontFamilyName] = registryInfo.FontPath;
                }
            }
        }
        // Families not yet known are loaded again from the chosen file to build the entries to
        // add.
        var fontsToAdd = new List<TerminalFontInfo>();
        foreach (var pair in registryFontsByFamilyName)
        {
            if (!existingFontNames.Contains(pair.Key))
            {
                var fontInfo = CreateTerminalFontInfo(pair.Value.RegistryName, pair.Value.FontPath);
                if (fontInfo != null)
                {
                    fontsToAdd.Add(fontInfo);
                }
            }
        }
        return new RefreshDiff(removeNames, fontsToAdd, pathUpdates);
    }
    /// <summary>
    /// Applies removals, path updates and additions to _fontInfoDic, _systemFontInfoList, FontList
    /// and the ReoGrid FontManager together, and returns whether anything changed.
    /// </summary>
    private bool ApplyRefreshDiff(RefreshDiff diff)
    {
        var hasChanges = false;
        foreach (var name in diff.RemoveNames)
        {
            if (_fontInfoDic.TryGetValue(name, out var item))
            {
                _fontInfoDic.Remove(name);
                _systemFontInfoList.Remove(item);
                FontList.Remove(item);
                FontManager.Instance.RemoveFont(item.FontFamilyName);
                hasChanges = true;
            }
        }
        // Only FontPath changes; the entry's FontFamily object stays as built.
        foreach (var kv in diff.PathUpdates)
        {
            if (_fontInfoDic.TryGetValue(kv.Key, out var item))
            {
                if (!string.Equals(item.FontPath, kv.Value, StringComparison.OrdinalIgnoreCase))
                {
                    item.FontPath = kv.Value;
                    hasChanges = true;
                }
            }
        }
        foreach (var fontInfo in diff.FontsToAdd)
        {
            var fontName = fontInfo.FontFamilyName;
            // A family already present is swapped only by the Regular rule; otherwise the addition
            // is skipped.
            if (_fontInfoDic.ContainsKey(fontName))
            {
                var existing = _fontInfoDic[fontName];
                var existingIsRegular = IsRegularVariant(existing.FontFamilyName);
                var newIsRegular = IsRegularVariant(fontInfo.FontFamilyName);
                if (!existingIsRegular || newIsRegular)
                {
                    if (!existingIsRegular && newIsRegular )
                    {
                        _fontInfoDic[fontName] = fontInfo;
                        _systemFontInfoList.Remove(existing);
                        _systemFontInfoList.Add(fontInfo);
                        FontList.Remove(existing);
                        FontList.Add(fontInfo);
                        FontManager.Instance.RemoveFont(existing.FontFamilyName);
                        FontManager.Instance.AddFont(fontInfo.FontFamilyName, fontInfo.FontPath);
                        hasChanges = true;
                    }
                }
                continue;
            }
            _fontInfoDic[fontName] = fontInfo;
            _systemFontInfoList.Add(fontInfo);
            // New entries go to the end of FontList; the view's comparer decides where they show.
            FontList.Add(fontInfo);
            FontManager.Instance.AddFont(fontInfo.FontFamilyName, fontInfo.FontPath);
            hasChanges = true;
        }

        // After any change: re-sort ignoring case, rebuild display names, refresh the view, and
        // drop recent names not in _fontInfoDic.
        if (hasChanges)
        {
            _systemFontInfoList.Sort((x, y) => string.Compare(x.FontFamilyName, y.FontFamilyName, StringComparison.OrdinalIgnoreCase));
            RefreshAllFontDisplayNames();
            _fontListView?.Refresh();
            RemoveInvalidRecentFonts(_fontInfoDic.Keys);
            RaiseRecentFontsChanged();
        }

        return hasChanges;
    }
    /// <summary>
    /// Searches only the machine key and returns the first value name that contains fontFamilyName
    /// (case-sensitive), combined with the system Fonts folder; Path.Combine keeps a rooted value
    /// as is. Gives empty when there is no match or on error.
    /// </summary>
    public static string GetFontFilePathFromRegistry(string fontFamilyName)
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts");
            if (key != null)
            {
                foreach (var valueName in key.GetValueNames())
                {
                    if (valueName.Contains(fontFamilyName))
                    {
                        var fontFilePath = key.GetValue(valueName)?.ToString();
                        if (fontFilePath != null) return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), fontFilePath);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("获取字体文件路径失败:", ex);
        }

        return string.Empty;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Stores the value and raises PropertyChanged only when it differs by the default equality;
    /// returns whether it changed.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
