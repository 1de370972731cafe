
namespace Brireria.Core.Program.JtProgram;

/// <summary>
/// 接口定义转译器
/// </summary>
public interface IJtTranslator
{
    /// <summary>
    /// 转换协议
    /// </summary>
    string ToTrafficProtocol();

    /// <summary>
    /// 转换模型
    /// </summary>
    JtTranslatorCode ToTrafficModel<T>(T translateData);
}
