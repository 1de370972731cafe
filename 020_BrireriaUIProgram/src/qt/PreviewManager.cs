/*
 * Keeps a process-wide registry of container previews and widget previews, each held in its own
 * concurrent dictionary keyed by UUID. Add, get and remove operate on one dictionary at a time and
 * log what happened. The Dispose methods first remove an entry from the registry and then delete
 * its native object. GetWidgetPreviewById finds an entry by reading each preview's handle as an
 * ANSI string and comparing it with the given id.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Brireria.Base.Log;

namespace Brireria.UI.Program.qt;

public class PreviewManager
{
  /// <summary>
  /// Both dictionaries are shared by every caller through the single instance.
  /// </summary>
  private readonly ConcurrentDictionary<string, ContainerPreview> _containerPreviewDic = new();
  private readonly ConcurrentDictionary<string, WidgetPreviewBase> _widgetPreviewDic = new();
  private static PreviewManager? instance = null;
  private static readonly object syncRoot = new();

  private PreviewManager()
  {
  }

  /// <summary>
  /// Uses double-checked locking, so only the first access takes the lock and creates the instance.
  /// </summary>
  public static PreviewManager Instance
  {
    get
    {
      if (instance == null)
        lock (syncRoot)
          if (instance == null)
            instance = new PreviewManager();
      return instance;
    }
  }

  /// <summary>
  /// TryAdd keeps the existing entry when the UUID is already present; the false result only shows
  /// up in the log.
  /// </summary>
  public void AddContainerPreview(string uuid, ContainerPreview containerPreview)
  {
    var result = _containerPreviewDic.TryAdd(uuid, containerPreview);
    NLogHelper.LogInfo(LogModuleType.ProgramService, "AddContainerPreview " + uuid + " " + result);
  }

  public ContainerPreview? GetContainerPreview(string uuid)
  {
    if (uuid == null)
      return null;
    if (!_containerPreviewDic.TryGetValue(uuid, out var widgetPreview)) return null;

    return widgetPreview;
  }

  /// <summary>
  /// Returns the object from the initial lookup, but only when this caller's TryRemove succeeds.
  /// </summary>
  public ContainerPreview? RemoveContainerPreview(string uuid)
  {
    NLogHelper.LogInfo(LogModuleType.ProgramService, "RemoveContainerPreview " + uuid);
    var widgetPreview = GetContainerPreview(uuid);
    if (widgetPreview == null)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService, "Widget preview not found for UUID: " + uuid);
      return null;
    }

    // Another thread may remove the entry after the lookup above; only the caller whose removal
    // succeeds gets the preview back.
    var success = _containerPreviewDic.TryRemove(uuid, out var removedPreview);
    if (!success)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService,
        "Failed to remove widget preview from dictionary for UUID: " + uuid);
      return null;
    }

    return widgetPreview;
  }

  public void AddWidgetPreview(string uuid, WidgetPreviewBase widgetPreview)
  {
    if (uuid == null)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService, "AddWidgetPreview uuid is null");
      return;
    }

    var result = _widgetPreviewDic.TryAdd(uuid, widgetPreview);
    NLogHelper.LogInfo(LogModuleType.ProgramService,
      $"AddWidgetPreview uuId:uuid:{uuid}, pid:{Marshal.PtrToStringAnsi(widgetPreview.GetId())} {result}" );
  }

  public WidgetPreviewBase? GetWidgetPreview(string uuid)
  {
    if (uuid == null)
      return null;
    if (!_widgetPreviewDic.TryGetValue(uuid, out var widgetPreview)) return null;

    return widgetPreview;
  }

  public WidgetPreviewBase? RemoveWidgetPreview(string uuid)
  {
    if (uuid == null)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService, "RemoveWidgetPreview uuid is null");
      return null;
    }

    var widgetPreview = GetWidgetPreview(uuid);
    if (widgetPreview == null)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService, "Widget preview not found for UUID: " + uuid);
      return null;
    }

    var success = _widgetPreviewDic.TryRemove(uuid, out var removedPreview);
    if (!success)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService,
        "UUID " + uuid + " not found in dictionary, skip removal.");
      return null;
    }

    NLogHelper.LogInfo(LogModuleType.ProgramService,
        $"RemoveWidgetPreview uuid:{uuid}, pid:{Marshal.PtrToStringAnsi(widgetPreview.GetId())} successful " ); 

    return widgetPreview;
  }

  protected void Clear()
  {
    _containerPreviewDic.Clear();
    _widgetPreviewDic.Clear();
  }

  /// <summary>
  /// Widgets are deleted before containers. Each delete is wrapped in its own try/catch, so one
  /// failure is logged and the loop continues. Both dictionaries are cleared at the end whatever
  /// happened.
  /// </summary>
  public void DisposeAll()
  {
    NLogHelper.LogInfo(LogModuleType.ProgramService, "DisposeAll");
    foreach (var kvp in _widgetPreviewDic)
      try
      {
        kvp.Value.DeleteWidget();
      }
      catch (Exception ex)
      {
        NLogHelper.LogInfo(LogModuleType.ProgramService,
          "Error deleting widget " + kvp.Key + " error: " + ex.Message);
      }

    foreach (var kvp in _containerPreviewDic)
      try
      {
        kvp.Value.DeleteWidgetContainer();
      }
      catch (Exception ex)
      {
        NLogHelper.LogInfo(LogModuleType.ProgramService,
          "Error deleting widget container " + kvp.Key + " error: " + ex.Message);
      }

    Clear();
  }

  /// <summary>
  /// Returns false when the UUID is not registered. The handle string is read before the container
  /// is deleted so that it can still be logged.
  /// </summary>
  public bool DisposeWidgetContainerPreview(string uuid)
  {
    if (uuid == null)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService, "DisposeWidgetContainerPreview uuid is null");
      return false;
    }

    var containerPreview = RemoveContainerPreview(uuid);
    var pid = "null";
    if (containerPreview != null)
      pid = Marshal.PtrToStringAnsi(containerPreview.GetId());

    containerPreview?.DeleteWidgetContainer();
    NLogHelper.LogInfo(LogModuleType.ProgramService,
      $"DisposeWidgetContainerPreview uuid:{uuid}, pid:{pid} successful");
    return containerPreview != null;
  }

  /// <summary>
  /// A registered widget is deleted and true is returned. An unregistered UUID falls back to
  /// WidgetPreviewBase.RemoveWidgetById with the container id, and a null container id becomes an
  /// empty string.
  /// </summary>
  public bool DisposeWidgetPreview(string uuid, string containerId = "")
  {
    if (uuid == null)
    {
      NLogHelper.LogInfo(LogModuleType.ProgramService, "DisposeWidgetPreview uuid is null");
      return false;
    }

    var widgetPreview = RemoveWidgetPreview(uuid);
    if (widgetPreview != null)
    {
      var pid = Marshal.PtrToStringAnsi(widgetPreview.GetId());
      widgetPreview.DeleteWidget();
      NLogHelper.LogInfo(LogModuleType.ProgramService,
        $"DisposeWidgetPreview uuid:{uuid}, pid:{pid} successful");
      return true;
    }

    NLogHelper.LogInfo(LogModuleType.ProgramService,
      $"DisposeWidgetPreview uuid:{uuid}, containerId:{containerId ?? ""} successful");
    return WidgetPreviewBase.RemoveWidgetById(uuid, containerId ?? "");
  }

  /// <summary>
  /// Containers are searched first and widgets second. When nothing matches, FirstOrDefault yields
  /// a default pair, so the method returns null. An exception in the container search is printed to
  /// the console, while one in the widget search propagates.
  /// </summary>
  public MediaWidgetBase GetWidgetPreviewById(string previewId)
  {
    MediaWidgetBase? data = null;
    try
    {
      data = _containerPreviewDic.FirstOrDefault(item => previewId == Marshal.PtrToStringAnsi(item.Value.GetId())).Value;
    }
    catch (Exception e)
    {
      Console.WriteLine(e);
    }

    if (data == null)
      data = _widgetPreviewDic.FirstOrDefault(item => previewId == Marshal.PtrToStringAnsi(item.Value.GetId())).Value;

    return data!;
  }
}
