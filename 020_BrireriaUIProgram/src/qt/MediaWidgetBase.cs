/*
 * Wraps one native preview widget from the apppreviewcore library so that managed callers can set
 * its geometry, border, visibility, background music and snapshots. Each public setter reads the
 * handle from the subclass's GetId and forwards to a Cdecl import. String and model arguments are
 * serialized to JSON and copied into an unmanaged buffer, which is freed as soon as the native
 * call returns. The protected Impl helpers take an explicit handle, so a subclass can apply the
 * same conversions to another handle.
 */
using Brireria.Core.Program.Models.JsonModel;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt;

public abstract class MediaWidgetBase
{
  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern nint selectWidgetBorder(nint Id, bool select);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBorderType(nint containerId, int type, nint borderPath);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBorderWidth(nint containerId, int width);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBorderDirection(nint containerId, int direction);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBorderBackColor(nint containerId, nint color);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBorderGraColor(nint containerId, nint color);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetContainerEnable(nint Id, bool enable);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBorderScrollSpeed(nint containerId, int speed);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBackMusic(nint containerId, nint info);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetBackMusicDuration(nint containerId, int duration);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int grabWidgetImage(nint id, nint path, bool autoUpdate);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  protected static extern int setWidgetVisible(nint id, bool autoUpdate);

  /// <summary>
  /// Subclasses supply the native handle that every call in this class targets.
  /// </summary>
  public abstract nint GetId();

  public int GetSpeedByPix(bool speedByPixelEnable, int speed)
  {
    return Core.Program.Models.JsonModel.AbsWidgetMetadata.GetPreviewSpeedByPix(speedByPixelEnable, speed);
  }

  /// <summary>
  /// Calls GetId on every access instead of caching the handle, so each native call uses whatever
  /// GetId returns at that moment.
  /// </summary>
  private nint Id => GetId();

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern int setWidgetX(nint Id, float x);

  /// <summary>
  /// The value sent depends on the input: 1000 ms or more is divided into whole seconds, so 1500
  /// becomes 1 and 60000 becomes 60. Anything below 1000 is passed on unchanged, so 800 stays 800.
  /// </summary>
  public void SetWidgetDuration(long millisecond)
  {
    int value = millisecond >= 1000 ? (int) (millisecond / 1000) : (int) millisecond;
    setWidgetInterval(Id, value);
  }

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern int setWidgetY(nint Id, float y);

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern int setWidgetZ(nint Id, int z);

  public void SetWidgetZ(int z)
  {
    setWidgetZ(Id, z);
  }

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern int setWidgetWidth(nint Id, float width);

  public void SetWidgetWidth(float width)
  {
    setWidgetWidth(Id, width);
  }

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern int setWidgetHeight(nint Id, float height);

  public void SetWidgetHeight(float height)
  {
    setWidgetHeight(Id, height);
  }

  public void SetWidgetX(float x)
  {
    setWidgetX(Id, x);
  }

  public void SetWidgetY(float y)
  {
    setWidgetY(Id, y);
  }

  public virtual void SetWidgetSelect(bool select)
  {
    selectWidgetBorder(Id, select);
  }

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern nint setWidgetInterval(nint Id, int second);

  public virtual int SetWidgetBorderType(int type, string path)
  {
    return SetWidgetBorderTypeImpl(Id, type, path);
  }

  [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  private static extern int setWidgetDragEnable(nint Id, bool enable);

  /// <summary>
  /// Any type above 5 is sent as 102, so 7 becomes 102, while 0 to 5 and negative values pass
  /// unchanged. The path buffer is freed once the native call returns, even though the result is
  /// only returned after that.
  /// </summary>
  protected int SetWidgetBorderTypeImpl(nint id, int type, string path)
  {
    switch (type)
    {
      case > 5:
        type = 102;
        break;
    }

    var intPtr = StringToIntPtr(path);
    var result = setWidgetBorderType(id, type, intPtr);
    Marshal.FreeHGlobal(intPtr);
    return result;
  }

  public virtual int SetWidgetBorderWidth(int width)
  {
    return setWidgetBorderWidth(Id, width);
  }

  public virtual int SetWidgetBorderBackColor(string color)
  {
    return ConvertJsonAndExecute(color, setWidgetBorderBackColor);
  }

  public virtual int SetWidgetBorderGraColor(string color)
  {
    return ConvertStringAndExecute(Id, color, setWidgetBorderGraColor);
  }

  public virtual int SetWidgetBorderScrollSpeed(int speed)
  {
    return SetWidgetBorderScrollSpeedImpl(Id, speed);
  }

  public virtual int SetWidgetBackMusic(AudioListData audioListData)
  {
    return SetWidgetBackMusicImpl(GetId(), audioListData);
  }

  public virtual int SetWidgetBackMusicDuration(long duration)
  {
    return SetWidgetBackMusicDurationImpl(Id, duration);
  }

  public virtual int SetWidgetBorderDirection(int direction)
  {
    return setWidgetBorderDirection(Id, direction);
  }

  /// <summary>
  /// The speed goes through GetSpeedByPix with pixel mode off before it reaches the native scroll
  /// setter.
  /// </summary>
  protected int SetWidgetBorderScrollSpeedImpl(nint id, int speed)
  {
    speed = GetSpeedByPix(false, speed);
    return setWidgetBorderScrollSpeed(id, speed);
  }

  /// <summary>
  /// A non-empty audio list is serialized as JSON. An empty list sends an empty string instead, so
  /// the native side still gets a call.
  /// </summary>
  protected virtual int SetWidgetBackMusicImpl(nint idPtr, AudioListData audioListData)
  {
    if (audioListData.audioList.Count != 0)
      return ConvertJsonAndExecute(idPtr, audioListData, setWidgetBackMusic);
    return ConvertStringAndExecute<int>(idPtr, "", setWidgetBackMusic);
  }

  /// <summary>
  /// Converts seconds to milliseconds, so 5 becomes 5000. The product is computed as a long and
  /// then cast to int.
  /// </summary>
  protected int SetWidgetBackMusicDurationImpl(nint idPtr, long duration)
  {
    return setWidgetBackMusicDuration(idPtr, (int) (duration * 1000L));
  }

  /// <summary>
  /// If the data serializes to null, the native function is never called and default(R) is
  /// returned. Otherwise each run of four backslashes becomes two, the text is copied to an
  /// unmanaged buffer, func receives the handle and the buffer, and the buffer is freed after func
  /// returns.
  /// </summary>
  protected R ConvertJsonAndExecute<T, R>(nint idPtr, T data, Func<nint, nint, R> func)
  {
    var json = ModelToJson(data);
    if (json == null)
      return default;
    json = json.Replace("\\\\\\\\", "\\\\");
    var intPtr = StringToIntPtr(json);
    var r = func(idPtr, intPtr);
    Marshal.FreeHGlobal(intPtr);
    return r;
  }

  /// <summary>
  /// A string argument is used as-is and any other type is serialized. Either way, four-backslash
  /// runs are reduced to two, and a null input returns null.
  /// </summary>
  protected string? ModelToJson<T>(T? data)
  {
    if (data == null)
      return null;
    var json = "";
    if (typeof(T) != typeof(string))
      json = Base.Utils.Helper.iJsonConvert.SerializeObject(data);
    else
      json = data as string;
    json = json!.Replace("\\\\\\\\", "\\\\");

    return json!;
  }

  protected R ConvertStringAndExecute<R>(nint idPtr, string data, Func<nint, nint, R> func)
  {
    return ConvertJsonAndExecute(idPtr, data, func);
  }

  protected R ConvertJsonAndExecute<T, R>(T data, Func<nint, nint, R> func)
  {
    return ConvertJsonAndExecute(GetId(), data, func);
  }

  protected R ConvertStringAndExecute<R>(string data, Func<nint, nint, R> func)
  {
    return ConvertStringAndExecute(GetId(), data, func);
  }

  public virtual int SetWidgetDragEnable(bool enable)
  {
    return setWidgetDragEnable(Id, enable);
  }

  /// <summary>
  /// Reports success only when the native grab returns 0.
  /// </summary>
  public bool GrabWidgetImage(string path, bool autoUpdate = false)
  {
    var intPtr = StringToIntPtr(path);
    var result = grabWidgetImage(Id, intPtr, autoUpdate);
    Marshal.FreeHGlobal(intPtr);
    return result == 0;
  }

  protected static nint StringToIntPtr(string source)
  {
    return RtPreviewDll.StringToGlobalUtf8(source);
  }

  /// <summary>
  /// Returns true only when the native call returns 0.
  /// </summary>
  public bool SetWidgetVisible(bool visible)
  {
    return setWidgetVisible(Id, visible) == 0;
  }

  /// <summary>
  /// Null and NaN both become 0. Other values use Convert.ToInt32, which rounds to the nearest even
  /// integer on ties, so 2.5 gives 2 and 3.5 gives 4, and values outside the int range throw
  /// OverflowException.
  /// </summary>
  protected int ToInt32(double? value)
  {
    return Convert.ToInt32(double.IsNaN(value ?? 0d) ? 0d : value ?? 0d);
  }
}
