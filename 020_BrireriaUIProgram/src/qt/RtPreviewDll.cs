/*
 * Wraps the native apppreviewcore.dll preview engine in static methods. Each public method checks
 * its arguments, copies strings into unmanaged buffers where needed, and forwards to a private
 * P/Invoke entry point that uses the Cdecl convention. Callers first point the DLL search path at
 * the engine with SetPreviewDllDirectory and call InitPreview. They then create a window with
 * CreateWindow and pass the returned id to the per-window setters and to the attach, pause and
 * destroy methods. Every event hook takes the nested CallBackFunction delegate. A call that fails
 * its guard never reaches native code and returns a fixed value for that method instead of
 * throwing.
 */
using Brireria.Base.Uitls;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Brireria.UI.Program.qt
{
    /// <summary>
    /// 预览DLL
    /// </summary>
    public class RtPreviewDll
    {
        /// <summary>
        /// Windows API that adds a directory to the DLL search path. P/Invoke loads
        /// apppreviewcore.dll on the first call into it, so this must run before any other method
        /// of the class if that directory is to be searched.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Both handles are passed through unchanged; only the public InitPreview checks the second
        /// one.
        /// </summary>
        [DllImport("apppreviewcore.dll", EntryPoint = "initPreview", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool InitPreviewInternal(IntPtr intPtr, IntPtr han);

        [DllImport("apppreviewcore.dll", EntryPoint = "createWindow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowInternal();

        [DllImport("apppreviewcore.dll", EntryPoint = "setRunningPath", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr SetRunningPathInternal(IntPtr path);

        [DllImport("apppreviewcore.dll", EntryPoint = "updateErrorString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int UpdateErrorStringInternal(IntPtr strErrorString);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWindowX", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool SetWindowXInternal(IntPtr id, float x);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWindowY", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool SetWindowYInternal(IntPtr id, float y);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWindowWidth", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool SetWindowWidthInternal(IntPtr id, float w);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWindowHeight", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool SetWindowHeightInternal(IntPtr id, float h);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWindowBackColor", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int SetWindowBackColorInternal(IntPtr id, IntPtr color);

        [DllImport("apppreviewcore.dll", EntryPoint = "attachWindow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool AttachWindowInternal(IntPtr id);

        [DllImport("apppreviewcore.dll", EntryPoint = "setWindowScale", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool SetWindowScaleInternal(IntPtr id, int percent);

        [DllImport("apppreviewcore.dll", EntryPoint = "destroyWindow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int DestroyWindowInternal(IntPtr id);

        [DllImport("apppreviewcore.dll", EntryPoint = "detachWindow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int DetachWindowInternal(IntPtr id);

        [DllImport("apppreviewcore.dll", EntryPoint = "pausePreview", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int PausePreviewInternal(IntPtr id);

        [DllImport("apppreviewcore.dll", EntryPoint = "resumePreview", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int ResumePreviewInternal(IntPtr id);

        /// <summary>
        /// Every callback registration below takes a CallBackFunction. The function pointer
        /// marshaled to native code does not keep the managed delegate alive, so callers must hold
        /// their own reference for as long as the engine may call back.
        /// </summary>
        [DllImport("apppreviewcore.dll", EntryPoint = "setOnWidgetSelected", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetOnWidgetSelectedInternal(CallBackFunction funOnWidgetSelected);

        [DllImport("apppreviewcore.dll", EntryPoint = "setOnRectChanged", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetOnRectChangedInternal(CallBackFunction funOnWidgetSelected);

        [DllImport("apppreviewcore.dll", EntryPoint = "setOnWidgetDoubleClicked", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetOnWidgetDoubleClickedInternal(CallBackFunction funOnWidgetSelected);

        [DllImport("apppreviewcore.dll", EntryPoint = "exec", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int ExecInternal();

        [DllImport("apppreviewcore.dll", EntryPoint = "setCanvasWidth", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int SetCanvasWidthInternal(IntPtr id, float width);

        [DllImport("apppreviewcore.dll", EntryPoint = "setCanvasHeight", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int SetCanvasHeightInternal(IntPtr id, float height);

        [DllImport("apppreviewcore.dll", EntryPoint = "quit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int QuitInternal();

        [DllImport("apppreviewcore.dll", EntryPoint = "setOnKeyChanged", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetOnKeyChangedInternal(CallBackFunction funSetOnKeyChanged);

        [DllImport("apppreviewcore.dll", EntryPoint = "setMouseWheelCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetMouseWheelCallbackInternal(CallBackFunction onMouseWheelCallback);
        [DllImport("apppreviewcore.dll", EntryPoint = "setFpsCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]

        private static extern void SetFpsCallbackInternal(CallBackFunction fpsChanged);

        [DllImport("apppreviewcore.dll", EntryPoint = "setDropCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetDropCallbackInternal(CallBackFunction onDropCallback);

        [DllImport("apppreviewcore.dll", EntryPoint = "pausePreviewForce", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int PausePreviewForceInternal(IntPtr id, bool state);

        [DllImport("apppreviewcore.dll", EntryPoint = "setContainerMaxWidget", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int SetContainerMaxWidgetInternal(int counts);

        [DllImport("apppreviewcore.dll", EntryPoint = "setDrapInfoChangedCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetDrapInfoChangedCallbackInternal(CallBackFunction onDrapInfochanged);

        [DllImport("apppreviewcore.dll", EntryPoint = "setCurrentWidgetCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetCurrentWidgetCallbackInternal(CallBackFunction onCurrentWidgetCallback);

        /// <summary>
        /// No EntryPoint is given here, so the C# method name itself is the export that gets looked
        /// up. The same holds for the other lowercase declarations.
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int showLogo(IntPtr id, bool show);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int setWindowMaxWidgetCount(IntPtr id, int count);


        /// <summary>
        /// Takes two NUL-terminated UTF-8 buffers built by StringToGlobalUtf8.
        /// </summary>
        [DllImport("apppreviewcore.dll", EntryPoint = "addSystemFont", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NText_addSystemFont(IntPtr fontPath, IntPtr fontName);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int setLogPath(IntPtr fontPath);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int grabWindowImage(IntPtr id, IntPtr fontPath);

        [DllImport("apppreviewcore.dll", EntryPoint = "setPageScreenShotCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void setPageScreenShotCallbackInternal(CallBackFunction onScreenShotCallback);
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void setWidgetFullCallback(RtPreviewDll.CallBackFunction onWidgetFuTTCalTback);
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int setDeleteButtonInvisible(IntPtr id);

        /// <summary>
        /// A null delegate is skipped without calling native code, so this call leaves any earlier
        /// registration as it was. Every callback setter in this class uses the same guard.
        /// </summary>
        public static void SetWidgetFullCalTback(CallBackFunction onWidgetFullCalTback)
        {
            if (onWidgetFullCalTback == null)
            {
                return;
            }

            setWidgetFullCallback(onWidgetFullCalTback);
        }
        /// <summary>
        /// Returns false for a null or empty path without changing the search path. Otherwise it
        /// returns the success flag of the Windows call, whose error code is kept because of
        /// SetLastError.
        /// </summary>
        public static bool SetPreviewDllDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return SetDllDirectory(path);
        }

        /// <summary>
        /// A zero second handle skips initialization and returns false, and in that case no log
        /// path is sent either. The log path is handed over before initPreview runs, so it is in
        /// place during initialization; a null or empty logPath is simply not sent.
        /// </summary>
        public static bool InitPreview(IntPtr intPtr, IntPtr han, string logPath)
        {
            if (han == IntPtr.Zero)
            {
                return false;
            }
            SetLogPath(logPath);
            return InitPreviewInternal(intPtr, han);
        }

        /// <summary>
        /// Returns the native window id that the per-window methods take; the wrapper adds no check
        /// on the result.
        /// </summary>
        public static IntPtr CreateWindow()
        {
            return CreateWindowInternal();
        }

        /// <summary>
        /// Encodes the path as NUL-terminated UTF-8, passes the buffer, and frees it as soon as the
        /// call returns, so native code cannot hold on to that pointer. A null path reaches native
        /// code as a zero pointer.
        /// </summary>
        public static IntPtr SetRunningPath(string path)
        {
            var hp = StringToGlobalUtf8(path);
            var result = SetRunningPathInternal(hp);
            Marshal.FreeHGlobal(hp);
            return result;
        }

        /// <summary>
        /// Follows the same encode, call and free sequence as SetRunningPath.
        /// </summary>
        public static int UpdateErrorString(string errorString)
        {
            var hp = StringToGlobalUtf8(errorString);
            var result = UpdateErrorStringInternal(hp);
            Marshal.FreeHGlobal(hp);
            return result;
        }

        /// <summary>
        /// The four geometry setters return false for a zero window id instead of calling native
        /// code.
        /// </summary>
        public static bool SetWindowX(IntPtr id, float x)
        {
            if (id == IntPtr.Zero)
            {
                return false;
            }
            return SetWindowXInternal(id, x);
        }

        public static bool SetWindowY(IntPtr id, float y)
        {
            if (id == IntPtr.Zero)
            {
                return false;
            }
            return SetWindowYInternal(id, y);
        }

        public static bool SetWindowWidth(IntPtr id, float width)
        {
            if (id == IntPtr.Zero)
            {
                return false;
            }
            return SetWindowWidthInternal(id, width);
        }

        public static bool SetWindowHeight(IntPtr id, float height)
        {
            if (id == IntPtr.Zero)
            {
                return false;
            }
            return SetWindowHeightInternal(id, height);
        }

        /// <summary>
        /// Unlike the UTF-8 helpers, this marshals the color string as ANSI. The buffer is freed
        /// after the call, and the id is forwarded without a zero check.
        /// </summary>
        public static int SetWindowBackColor(IntPtr id, string color)
        {
            var hp = Marshal.StringToHGlobalAnsi(color);
            var result = SetWindowBackColorInternal(id, hp);
            Marshal.FreeHGlobal(hp);
            return result;
        }

        public static bool AttachWindow(IntPtr id)
        {
            if (id == IntPtr.Zero)
            {
                return false;
            }
            return AttachWindowInternal(id);
        }

        /// <summary>
        /// Only the id is checked; the percent value goes through unchanged.
        /// </summary>
        public static bool SetWindowScale(IntPtr id, int percent)
        {
            if (id == IntPtr.Zero)
            {
                return false;
            }
            return SetWindowScaleInternal(id, percent);
        }

        /// <summary>
        /// Returns -1 for a zero id. Detach, Pause, Resume, both canvas setters and
        /// SetWindowWidgetMaxCount use the same convention.
        /// </summary>
        public static int DestroyWindow(IntPtr id)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return DestroyWindowInternal(id);
        }
        public static int DetachWindow(IntPtr id)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return DetachWindowInternal(id);
        }

        public static int PausePreview(IntPtr id)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return PausePreviewInternal(id);
        }

        public static int ResumePreview(IntPtr id)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return ResumePreviewInternal(id);
        }

        public static void SetOnWidgetSelected(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetOnWidgetSelectedInternal(callback);
        }

        public static void SetOnRectChanged(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetOnRectChangedInternal(callback);
        }

        public static void SetOnWidgetDoubleClicked(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetOnWidgetDoubleClickedInternal(callback);
        }

        /// <summary>
        /// Forwards with no argument checks, as CreateWindow and Quit also do.
        /// </summary>
        public static int Exec()
        {
            return ExecInternal();
        }

        public static int SetCanvasWidth(IntPtr id, float width)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return SetCanvasWidthInternal(id, width);
        }

        public static int SetCanvasHeight(IntPtr id, float height)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return SetCanvasHeightInternal(id, height);
        }

        public static int Quit()
        {
            return QuitInternal();
        }

        public static void SetOnKeyChanged(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetOnKeyChangedInternal(callback);
        }

        public static void SetMouseWheelCallback(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetMouseWheelCallbackInternal(callback);
        }

        public static void SetFpsCallback(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetFpsCallbackInternal(callback);
        }

        public static void SetDropCallback(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetDropCallbackInternal(callback);
        }

        /// <summary>
        /// Unlike most id-checked int methods, a zero id yields 0 here rather than -1. ShowLogo and
        /// GrabWindowImage do the same.
        /// </summary>
        public static int PausePreviewForce(IntPtr id, bool state)
        {
            if (id == IntPtr.Zero)
            {
                return 0;
            }
            return PausePreviewForceInternal(id, state);
        }

        /// <summary>
        /// Clamps the count to at least 1 before forwarding: 0 and -5 both become 1, while 3 passes
        /// through unchanged.
        /// </summary>
        public static int SetContainerMaxWidget(int counts)
        {
            if (counts < 1)
            {
                counts = 1;
            }
            return SetContainerMaxWidgetInternal(counts);
        }

        public static void SetDrapInfoChangedCallback(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetDrapInfoChangedCallbackInternal(callback);
        }

        public static void SetOnCurrentWidgetChanged(CallBackFunction callback)
        {
            if (callback == null)
            {
                return;
            }
            SetCurrentWidgetCallbackInternal(callback);
        }
        /// <summary>
        /// Makes a NUL-terminated UTF-8 copy in unmanaged memory that the caller owns and must
        /// release with Marshal.FreeHGlobal. The buffer is one byte longer than the encoded text:
        /// "é" encodes to two bytes, so three are allocated and the third holds the zero
        /// terminator. A null input returns IntPtr.Zero without allocating.
        /// </summary>
        public static IntPtr StringToGlobalUtf8(string str)
        {
            if (str == null)
            {
                return IntPtr.Zero;
            }

            byte[] array = Encoding.UTF8.GetBytes(str);
            IntPtr intPtr = Marshal.AllocHGlobal(array.Length + 1);
            Marshal.Copy(array, 0, intPtr, array.Length);
            Marshal.WriteByte(intPtr, array.Length, 0);
            return intPtr;
        }

        public static int ShowLogo(IntPtr id, bool state)
        {
            if (id == IntPtr.Zero)
            {
                return 0;
            }

            return showLogo(id, state);
        }

        /// <summary>
        /// Returns 1 without calling native code when either string is null or empty, or when
        /// FileHelper.IsExistFile reports the font file missing. Otherwise both strings go as UTF-8
        /// buffers and the native result is returned.
        /// </summary>
        public static int AddSystemFont(string fontPath, string fontName)
        {
            if (string.IsNullOrEmpty(fontPath) || string.IsNullOrEmpty(fontName) || !FileHelper.IsExistFile(fontPath))
            {
                return 1;
            }
            return NText_addSystemFont(StringToGlobalUtf8(fontPath), StringToGlobalUtf8(fontName));
        }

        /// <summary>
        /// Private and called only from InitPreview; null or empty paths are ignored.
        /// </summary>
        private static void SetLogPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            setLogPath(StringToGlobalUtf8(path));
        }
        /// <summary>
        /// Returns 0 when the id is zero or the path is null or empty. Otherwise the path is sent
        /// as UTF-8 together with the window id, and the native result is returned.
        /// </summary>
        public static int GrabWindowImage(IntPtr id, string fontPath)
        {
            if (id == IntPtr.Zero || string.IsNullOrEmpty(fontPath))
            {
                return 0;
            }
            return grabWindowImage(id, StringToGlobalUtf8(fontPath));
        }

        public static void SetPageScreenShotCallback(CallBackFunction onScreenShotCallback)
        {
            if (onScreenShotCallback == null)
            {
                return;
            }
            setPageScreenShotCallbackInternal(onScreenShotCallback);
        }
        /// <summary>
        /// Returns -1 for a zero id; the count is passed through with no range check, unlike
        /// SetContainerMaxWidget.
        /// </summary>
        public static int SetWindowWidgetMaxCount(IntPtr id, int count)
        {
            if (id == IntPtr.Zero)
            {
                return -1;
            }
            return setWindowMaxWidgetCount(id, count);
        }

        /// <summary>
        /// A zero id is ignored, and the native return value is discarded.
        /// </summary>
        public static void SetDeleteButtonInvisible(IntPtr id)
        {
            if (id == IntPtr.Zero)
            {
                return;
            }

            setDeleteButtonInvisible(id);
        }
        /// <summary>
        /// Signature for every event hook: native code passes a single pointer, and each handler
        /// reads it in its own way.
        /// </summary>
        public delegate void CallBackFunction(IntPtr ptr);
    }
}
