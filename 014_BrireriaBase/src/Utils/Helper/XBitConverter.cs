/*
 * Byte-level helpers: little-endian writes of short and int values into a caller's buffer,
 * lower-case hex formatting, byte-to-sbyte conversion, packing of three fields into one int, and
 * Json.NET wrappers.
 */
using Newtonsoft.Json;
using System.Text;

namespace Brireria.Base.Utils.Helper;

public static class XBitConverter
{
    public static char[] hexDigits = new char[16]
    {
        '0',
        '1',
        '2',
        '3',
        '4',
        '5',
        '6',
        '7',
        '8',
        '9',
        'a',
        'b',
        'c',
        'd',
        'e',
        'f'
    };

    /// <summary>
    /// Lowest byte first: value 0x1234 puts 0x34 at offset and 0x12 at offset + 1. The buffer needs
    /// two bytes from offset.
    /// </summary>
    public static void ShortToBytes(byte[] buffer, int offset, short value)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
    }

    public static void ByteToBytes(byte[] buffer, int offset, byte value)
    {
        buffer[offset] = value;
    }

    /// <summary>
    /// Four bytes, lowest first: 0x01020304 writes 04 03 02 01.
    /// </summary>
    public static void IntToBytes(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
    }

    /// <summary>
    /// High nibble first, in lower case: 0xAB gives "ab".
    /// </summary>
    public static string ToHexString(byte b)
    {
        var stringBuilder = new StringBuilder(2);
        stringBuilder.Append(hexDigits[(b & 0xF0) >> 4]);
        stringBuilder.Append(hexDigits[b & 0xF]);
        return stringBuilder.ToString();
    }

    public static string DataContractJsonSerialize<T>(T jsonObject)
    {
        try
        {
            var str = JsonConvert.SerializeObject(jsonObject);
            var utf8Bytes = Encoding.UTF8.GetBytes(str);
            return Encoding.UTF8.GetString(utf8Bytes);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static T DataContractJsonDeserialize<T>(string json)
    {
        try
        {
            // Only text that starts with "{" and ends with "}" is parsed. Arrays, padded text and
            // empty text return default(T), and null throws.
            if (!json.EndsWith("}") || !json.StartsWith("{"))
            {
                return default(T);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            string utf8Str = Encoding.UTF8.GetString(bytes);

            return JsonConvert.DeserializeObject<T>(utf8Str);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static sbyte[] BytesToSBytes(byte[] buffer, int offset, int count)
    {
        // Returns null for a null or empty buffer, or for a count outside 1..buffer.Length. Bytes
        // above 127 wrap, so 200 becomes -56.
        if (buffer == null || buffer.Length == 0 || count <= 0 || count > buffer.Length)
        {
            return null;
        }
        var signedBytes = new sbyte[count];
        for (var i = 0; i < count; i++)
        {
            var b = buffer[i + offset];
            if (b > 127)
            {
                signedBytes[i] = (sbyte)(b - 256);
            }
            else
            {
                signedBytes[i] = (sbyte)b;
            }
        }
        return signedBytes;
    }

    /// <summary>
    /// Puts action in bits 0-7, type in bits 8-15 and param in bits 16-31. For example, param 1,
    /// type 2 and action 3 give 0x00010203 = 66051. param passes through ushort, so a negative
    /// value keeps its 16-bit pattern.
    /// </summary>
    public static int JointArgument(short param, byte type, byte action)
    {
        return ((255 & action) | ((255 & type) << 8) | ((ushort)param << 16));
    }

}
