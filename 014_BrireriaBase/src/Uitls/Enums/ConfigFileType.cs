namespace Brireria.Base.Uitls.Enums;

/// <summary>
/// Byte-backed, so values must stay within 0–255; DefaultConfigFile is 0, the default of an unset
/// field.
/// </summary>
public enum ConfigFileType : byte
{
    /// <summary>
    /// 一般的配置文件
    /// </summary>
    DefaultConfigFile
}
