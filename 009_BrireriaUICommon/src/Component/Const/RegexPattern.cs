namespace Brireria.UI.Common.Component.Const;

/// <summary>
/// 所有用到正则表达式的地方都应该用该类，便于维护
/// </summary>
public static class RegexPattern
{
    /// <summary>
    /// 功能卡名称1~128个字符，可输入最后一个字符为中文、大小写字母、数字、"-"的由所有（除%*/:\\;"',和换行符和空格外）的可见字符组成的字符串；非简体和繁体的中文（比如生僻类汉字），本地可以正常生成带非简体和繁体的中文的功能卡文件；但是导入时会提示文件无效。
    /// </summary>
    public const string FunctionCardeNamePattern = @"^[\p{L}\d ~`!@#$%^&\(\)_\-+=]{1,128}$";
    /// <summary>
    /// 1 to 64 letters, digits or combining marks plus the listed symbols and space. The characters
    /// * % / : are rejected.
    /// </summary>
    public const string CommonNamePattern = @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$";
    /// <summary>
    /// Same as CommonNamePattern except that "$" is not allowed.
    /// </summary>
    public const string EnvironmentalMonitoringNamePattern = @"^[\p{L}\p{N}\p{M} ~!@#^&\-_+=.]{1,64}$";
    /// <summary>
    /// 不支持emoji表情, 至少8个长度,数字，英文和符号:字母需要大小写分别验证，字母必须存在，其他:~!@#$%^&*_-+.=，密钥 空格 全角 emoji
    /// </summary>
    public const string CommonPassWordPattern = @"^(?=.*[A-Za-z])(?=.*\d)(?=.*[~!@#$%^&*\-_+=])[A-Za-z\d~!@#$%^&*\-_+=]{8,24}$";
    /// <summary>
    /// 不包含任何字符的任意组合正则表达式
    /// </summary>
    public const string CharactersAllowed = @"^[a-zA-Z0-9~!@#$%^&*_\-+=]*$";
    /// <summary>
    /// 墙体云域名正则 http://192.168.1.1
    /// </summary>
    public const string ServerAddressPattern = @"^(https?:\/\/)?(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(:\d{1,5})?$|^(https?:\/\/)?(?=.{1,256}$)(?:[a-zA-Z0-9-]+\.)+[a-zA-Z]{2,}(:\d{1,5})?$";
    /// <summary>
    /// 至少8个长度
    /// </summary>
    public const string LengthBetween8And24 = @"^.{8,24}$";
    /// <summary>
    /// 输入字符可以是：~!@#$%^&*- _+= 字母 数字
    /// </summary>
    public const string CharactersAllowed2 = @"^[a-zA-Z0-9~!@#$%^&*\-_+=]+$";
    /// <summary>
    /// 长度在3到64个字符之间
    /// </summary>
    public const string LengthBetween3And64 = @"^.{3,64}$";
    /// <summary>
    /// 长度在1到64个字符之间
    /// </summary>
    public const string LengthBetween1And64 = @"^.{1,64}$";
    /// <summary>
    /// 不支持emoji表情
    /// </summary>
    public const string NameNotSupportEmojisPattern = @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]+$";
    /// <summary>
    /// 环境监测名称
    /// </summary>
    public const string EnvironmentalMonitoringNameSupportPattern = @"^[\p{L}\p{N}\p{M} ~!@#^&\-_+=.]+$";
    /// <summary>
    /// 长度在8到64个字符之间
    /// </summary>
    public const string LengthBetween8And64 = @"^.{8,64}$";
    /// <summary>
    /// 设备名称 长度1~128
    /// </summary>
    public const string DeviceNameLengthPattern = @"^.{1,128}$";
    /// <summary>
    /// 设备名称 可输入任意字符，按如下规则返回提示：
    /// 支持中文、大小写字母、数字、~!@#$^&-_+=.和空格，超出范围的内容提示"包含无效字符"；
    /// </summary>
    public const string DeviceNameCharPattern = @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]+$";
    /// <summary>
    /// 用户名（英文字母开头，包含英文字母、数字和下划线）
    /// </summary>
    public const string UserNameCharPattern = @"^[a-zA-Z][a-zA-Z0-9_]+$";
    /// <summary>
    /// 输入框键盘输入判断（ASCII码0x20至0x7E）
    /// </summary>
    public const string InputCharPattern = @"[^\u0020-\u007E]";
    /// <summary>
    /// 长度为 6 的任意字符
    /// </summary>
    public const string Length6 = @"^.{6}$";
    /// <summary>
    /// 匹配任意由标点符号和/或符号组成的字符串，没有限制条件
    /// </summary>
    public const string PureSymbol = @"^[\p{P}\p{S}]+$";

    /// <summary>
    /// Range 一 to 龥 covers the common CJK ideographs, so rarer characters outside it fail.
    /// </summary>
    public const string REGEX_1_64_STR = @"^[一-龥a-zA-Z]{1,64}$";
    /// <summary>
    /// Allows an empty string, unlike REGEX_1_32_ALPHANUMERIC and the 1 to 64 pattern above.
    /// </summary>
    public const string REGEX_0_64_STR = @"^[一-龥a-zA-Z]{0,64}$";

    public const string REGEX_1_32_ALPHANUMERIC = @"^[a-zA-Z0-9]{1,32}$";

    /// <summary>
    /// Only length is checked here. WeatherNamePattern2 checks the characters, so both must pass.
    /// </summary>
    public const string WeatherNamePattern1 = @"^.{2,64}$";
    /// <summary>
    /// Inside a character class "-_" reads as a range from "-" to "_", which includes digits,
    /// uppercase letters and several symbols. Example: "A:B" matches.
    /// </summary>
    public const string WeatherNamePattern2 = @"^[\p{L}\p{N}-_]+$";

    /// <summary>
    /// Ip校验
    /// </summary>
    public const string IpPattern = @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";

    /// <summary>
    /// IP和域名验证
    /// </summary>
    public const string IpOrDomainPattern =
        @"^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$|^(?=.{1,253})(?!-)[A-Za-z0-9-]{1,63}(?<!-)(\.[A-Za-z]{2,})+$";
    /// <summary>
    /// 英文或数字长度在1~64字范围
    /// </summary>
    public const string patternCheck = "^[a-zA-Z0-9]{1,64}$";
}
