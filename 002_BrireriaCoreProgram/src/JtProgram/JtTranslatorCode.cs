namespace Brireria.Core.Program.JtProgram;

/// <summary>
/// 交通节目翻译错误描码
/// </summary>
public enum JtTranslatorCode
{
    /// <summary>
    /// 成功
    /// </summary>
    Success,

    /// <summary>
    /// 页持续时长为￥
    /// </summary>
    PageDurationIsNull,

    /// <summary>
    /// 不是播放列表数据
    /// </summary>
    IsNotPlayListData,

    /// <summary>
    /// 不是页面数据
    /// </summary>
    IsNotPageData,

    /// <summary>
    /// 原始数据源为空
    /// </summary>
    OriginalDataSourceIsNull,

    /// <summary>
    /// 不是素材数据
    /// </summary>
    IsNotWidgetData,

    /// <summary>
    /// 容器状态错误
    /// </summary>
    WidgetContainerError,

    /// <summary>
    /// 执行次数为空
    /// </summary>
    RepeatCountIsNull,

    /// <summary>
    /// 层级关系错误
    /// </summary>
    LayoutError,

    /// <summary>
    /// 数据为空
    /// </summary>
    DataSourceIsNull
}
