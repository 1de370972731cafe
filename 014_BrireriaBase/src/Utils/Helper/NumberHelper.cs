/*
 * Returns an integer built from four bytes of the system cryptographic generator and folded into a
 * range.
 */
using System.Security.Cryptography;

namespace Brireria.Base.Utils.Helper;

/// <summary>
/// Number帮助类
/// </summary>
public static class NumberHelper
{
    /// <summary>
    /// 获取安全随机数
    /// </summary>
    /// <param name="minValue"></param>
    /// <param name="maxValue"></param>
    /// <returns></returns>
    public static int GenerateSecureRandomNumber(int minValue, int maxValue)
    {
        using var rng = RandomNumberGenerator.Create();
        if (maxValue == minValue)
        {
            return minValue;
        }

        var intAr = new byte[4];
        rng.GetBytes(intAr);
        // When maxValue exceeds minValue, the remainder's absolute value lies in 0 to max-min-1,
        // so 10 and 13 give 10, 11 or 12.
        return Math.Abs(BitConverter.ToInt32(intAr, 0) % (maxValue - minValue)) + minValue;
    }
}
