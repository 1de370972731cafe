using System;

using System.Runtime.InteropServices;


namespace Brireria.Base.Overspec
{
    /// <summary>
    /// Native code calls this with a result code and a pointer to the message text; the pointer is
    /// only read inside the callback, not kept.
    /// </summary>
    public delegate void ExportCbbCallback(int code,IntPtr message);
    /// <summary>
    /// Apart from nInitCBBCtrl, which uses the platform default calling convention, every entry
    /// point here is declared Cdecl. All of them take UTF-8 byte arrays. The CharSet setting has no
    /// effect on byte arrays. The caller must keep each callback delegate referenced while native
    /// code may still call it, because a delegate that has been garbage-collected leaves native
    /// code with a dangling function pointer.
    /// </summary>
    public static class CbbWrapper
    {
        /// <summary>
        /// 初始化CBB控制器。
        /// </summary>
        /// <param name="srcMetadata">源元数据。</param>
        /// <param name="cbbRootDir">CBB根目录路径。</param>
        /// <returns>返回初始化状态码。</returns>
        [DllImport("cbbofspecmedia.dll")]
        public static extern int nInitCBBCtrl(
            IntPtr srcMetadata,      // 源元数据
            byte[] cbbRootDir);    // CBB根目录
    
        /// <summary>
        /// 解析媒体文件
        /// </summary>
        /// <param name="filePath">文件绝对路径</param>
        /// <param name="callback">读取到媒体文件数据信息返回的回调函数</param>
        /// <returns>操作结果码</returns>
        [DllImport("cbbofspecmedia.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int nGetSpecMediaInfoParseExp(
            byte[] filePath,                      //文件路径
            ExportCbbCallback callback);           // 返回解析内容

        /// <summary>
        /// 媒体文件规检
        /// </summary>
        /// <param name="programInfo">规检节目信息</param>
        /// <param name="callback">数据返回的回调函数</param>
        /// <returns>操作结果码</returns>
        [DllImport("cbbofspecmedia.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int nOverSpecProgramRulingExp(
            byte[] programInfo,                      //规检节目信息
            ExportCbbCallback callback);            // 返回规检结果

        /// <summary>
        /// 媒体文件转码
        /// </summary>
        /// <param name="transcodeInfo">转码信息</param>
        /// <param name="callback">数据返回的回调函数</param>
        /// <returns>操作结果码</returns>
        [DllImport("cbbofspecmedia.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int nSpecMediaTranscodingExp(
            byte[] transcodeInfo,   //转码信息
            ExportCbbCallback callback);                                                                  //转码回调

        /// <summary>
        /// 媒体文件转码取消
        /// </summary>
        /// <param name="cancelMediaTranscodingInfo">取消转码信息</param>
        /// <param name="callback">数据返回的回调函数</param>
        /// <returns>操作结果码</returns>
        [DllImport("cbbofspecmedia.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int nCancelMediaTranscodingExp(
            byte[] cancelMediaTranscodingInfo,        //取消转码信息
            ExportCbbCallback callback);                            // 返回取消转码结果




    }
}
