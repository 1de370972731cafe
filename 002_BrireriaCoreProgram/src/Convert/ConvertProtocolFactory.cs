/*
 * Maps each ProtocolType value to a new converter instance. Any other value, such as an
 * out-of-range cast, throws NotImplementedException.
 */
namespace Brireria.Core.Program.Convert;

public static class ConvertProtocolFactory
{
    public static BaseConvertProtocol CreateProtocolConvert(ProtocolType type)
    {
        switch (type)
        {
            case ProtocolType.Normal:
                return new ConvertNormalProtocol();
            case ProtocolType.JT:
                return new ConvertJTProtocol();
            default:
                throw new NotImplementedException("Protocol type not implemented");
        }
    }
}
