/*
 * Wraps a native media library as a lazily created, process-wide singleton. The first access to
 * Instance runs the private constructor, which reads the media metadata path from configuration,
 * resolves a log location and initializes the native controller. Parse, rule-check, transcode and
 * cancel each encode a string as UTF-8 bytes and hand it, with a caller-supplied callback, to the
 * matching native entry point, returning its integer result. Because the constructor is private,
 * these calls are only reachable through Instance, so initialization always comes first.
 */
using Brireria.Base.Log;
using Brireria.Base.Overspec;
using Brireria.Core.CommonConfig.Helper;

using System;
using System.Runtime.InteropServices;
using System.Text;

using static Config.CommonFolderHelper;

namespace Brireria.Base.Overspec
{
    /// <summary>
    /// 媒体规检服务CBB代理类
    /// </summary>
    public class CbbOfSpecMedia
    {
        // 使用 Lazy<T> 确保单例线程安全
        private static readonly Lazy<CbbOfSpecMedia> lazy =
            new Lazy<CbbOfSpecMedia>(() => new CbbOfSpecMedia());

        /// <summary>
        /// Lazy&lt;T&gt; defaults to ExecutionAndPublication, so the constructor runs at most once
        /// even under concurrent first access; if it throws, the exception is cached and rethrown
        /// on every later access.
        /// </summary>
        public static CbbOfSpecMedia Instance => lazy.Value;

        private CbbOfSpecMedia()
        {
            try
            {
                // cbb初始化需要设置媒体规检依赖的元数据路径和cbb日志路径
                string srcMetadatePath = ConfigFileHelper.GetConfigJson<string>(Core.CommonConfig.Helper.ConfigFileType.MediaMetadata)!;
                string cbbRootDir = Config.CommonFolderHelper.GetLogFilesPath("cBBLog.txt","cBBLog");
                // A null metadata path is replaced by an empty string, so StringToGlobalUtf8
                // returns a real one-byte buffer holding only the terminator instead of
                // IntPtr.Zero.
                nInitCBBCtrl(srcMetadatePath ?? "", cbbRootDir);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 初始化CBB控制器。
        /// </summary>
        /// <param name="srcMetadata">源元数据。</param>
        /// <param name="cbbRootDir">CBB根目录路径。</param>
        /// <returns>返回初始化状态码。</returns>
        private int nInitCBBCtrl(string srcMetadata, string cbbRootDir)
        {
            NLogHelper.LogInfo(LogModuleType.Overspec, $"CbbOfSpecMedia nInitCBBCtrl {srcMetadata} {cbbRootDir}");
            // The metadata path goes as a null-terminated unmanaged buffer, while the root
            // directory goes as a managed byte array that the runtime marshals.
            IntPtr ptr = StringToGlobalUtf8(srcMetadata);
            return CbbWrapper.nInitCBBCtrl(ptr, Encoding.UTF8.GetBytes(cbbRootDir));
        }
        /// <summary>
        /// 将字符串转换为UTF-8编码并分配全局内存
        /// </summary>
        /// <param name="str">要转换的字符串</param>
        /// <returns>指向分配内存的指针，调用者负责释放</returns>
        public static IntPtr StringToGlobalUtf8(string str)
        {
            // On null no memory is allocated; otherwise the buffer is one byte longer than the
            // UTF-8 bytes, for example "ab" takes 3 bytes with the last set to 0, and is released
            // with Marshal.FreeHGlobal.
            if (str == null)
            {
                return IntPtr.Zero;
            }

            // 将字符串转换为UTF-8编码的字节数组
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(str);

            // 分配全局内存：字节数组长度 + 1（用于存储末尾的空字符）
            IntPtr ptr = Marshal.AllocHGlobal(utf8Bytes.Length + 1);

            // 复制数据到分配的内存
            Marshal.Copy(utf8Bytes, 0, ptr, utf8Bytes.Length);

            // 在数组末尾写入空字符
            Marshal.WriteByte(ptr, utf8Bytes.Length, 0);

            return ptr;
        }

        /// <summary>
        /// 解析媒体文件
        /// </summary>
        /// <param name="filePath">文件绝对路径</param>
        /// <param name="callback">数据返回的回调函数</param>
        public int nGetSpecMediaInfoParseExp(string filePath, ExportCbbCallback callback)
        {
         // The delegate must stay referenced by the caller while native code may still invoke it,
         // or the garbage collector can reclaim it.
         return    CbbWrapper.nGetSpecMediaInfoParseExp(Encoding.UTF8.GetBytes(filePath), callback);
        }

        /// <summary>
        /// 媒体文件规检
        /// </summary>
        /// <param name="programInfo">规检节目信息</param>
        /// <param name="callback">数据返回的回调函数</param>
        public int nOverSpecProgramRulingExp(string programInfo, ExportCbbCallback callback)
        {
            return CbbWrapper.nOverSpecProgramRulingExp(Encoding.UTF8.GetBytes(programInfo), callback);
        }

        /// <summary>
        /// 媒体文件转码
        /// </summary>
        /// <param name="transcodeInfo">转码信息</param>
        /// <param name="callback">数据返回的回调函数</param>
        public int nSpecMediaTranscodingExp(string transcodeInfo, ExportCbbCallback callback)
        {
            return CbbWrapper.nSpecMediaTranscodingExp(Encoding.UTF8.GetBytes(transcodeInfo), callback);
        }

        /// <summary>
        /// 媒体文件转码取消
        /// </summary>
        /// <param name="cancelMediaTranscodingInfo">取消转码信息</param>
        /// <param name="callback">数据返回的回调函数</param>
        public int nCancelMediaTranscoding(bool cancelMediaTranscodingInfo, ExportCbbCallback callback)
        {
       
            return CbbWrapper.nCancelMediaTranscodingExp(Encoding.UTF8.GetBytes("{\"isCcancelTranscod\":true}"), callback);
        }


    }
}
