/*
 * Normalizes loosely formatted strings: it pads dotted IPv4-style text to four segments, compares
 * and reformats dotted version strings, and lowercases a leading character. The methods share no
 * state. FormatSystemVersion uses the private FormatVersionSegment to turn digit runs into dotted
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class StringHelper
{
    public static string FixIPAddressEmptySegments(string ipAddress)
    {
        if (string.IsNullOrWhiteSpace(ipAddress))
        {
            return ipAddress;
        }

        // 按点拆分并去掉首尾空格，保证每一段都只有格式上的空白
        string[] rawSegments = ipAddress.Split('.', StringSplitOptions.None);
        List<string> segments = new List<string>();

        for (int i = 0; i < rawSegments.Length; i++)
        {
            string segment = rawSegments[i].Trim();

            // 将空字符串或仅包含空白的段替换为 "0"
            if (string.IsNullOrEmpty(segment))
            {
                segments.Add("0");
            }
            else
            {
                segments.Add(segment);
            }
        }

        // 若段数不足 4，则在末尾补充 "0"，保证 IPv4 格式
        while (segments.Count < 4)
        {
            // This only pads: input with more than four segments keeps them all, and non-numeric
            // segments pass through unchanged.
            segments.Add("0");
        }

        // 重新拼接为完整 IP 地址
        return string.Join(".", segments);
    }

    public static bool IsVersionGreater(this string version1, string version2)
    {
        if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
        {
            NLogHelper.LogError($"Invalid version version1={version1} version2={version2}");
            return false;
        }
        
        string[] ver1 = version1.Split('.');
        string[] ver2 = version2.Split('.');
        if (ver1.Length < 3 || ver2.Length < 3)
        {
            NLogHelper.LogError($"Invalid version version1={version1} version2={version2}");
            return false;
        }

        for (int i = 0; i < 3; i++)
        {
            int v1 = int.Parse(ver1[i]);
            int v2 = int.Parse(ver2[i]);
            if (v1 > v2)
            {
                return true;
            }
            if (v1 < v2)
            {
                return false;
            }
        }

        return true;
    }

    public static string FormatSystemVersion(string systemVersion)
    {
        if (string.IsNullOrEmpty(systemVersion))
        {
            return systemVersion;
        }

        // 如果原始字符串不包含"CN",直接返回原始值
        if (!systemVersion.Contains("CN"))
        {
            return systemVersion;
        }

        try
        {
            // 拆分出"CN"前面和后面的部分
            var parts = systemVersion.Split(new[] { "CN" }, StringSplitOptions.None);
            var beforeCN = parts[0];  // "V1.19.0.0"
            var afterCN = parts.Length > 1 ? parts[1] : string.Empty; // "20207112323171616"

            var beforeParts = beforeCN.Split('V'); // ["", "1.19.0.0"]
            var lastPart = beforeParts.LastOrDefault() ?? string.Empty; // "1.19.0.0"

            // 从afterCN中取前4个字符
            var version = afterCN.Length >= 4 ? afterCN.Substring(0, 4) : afterCN;

            // 格式化版本段并拼接
            var formattedVersion = FormatVersionSegment(lastPart) + "." + version;

            // 如果包含"CTM",添加CTM部分
            if (systemVersion.Contains("CTM"))
            {
                // Takes the text after the last "CTM" occurrence and reformats it in two-character
                // chunks; an empty result adds nothing.
                var afterCTM = systemVersion.Split(new[] { "CTM" }, StringSplitOptions.None).LastOrDefault() ?? string.Empty;
                var ctmVersion = FormatVersionSegment(afterCTM);
                if (!string.IsNullOrEmpty(ctmVersion))
                {
                    formattedVersion += ".CTM" + ctmVersion.TrimEnd('.');
                }
            }

            return formattedVersion;
        }
        catch (Exception)
        {
            // Any exception while reshaping returns the input unchanged, so callers get a string
            // back rather than an exception.
            return systemVersion;
        }
    }
    
    /// <summary>
    /// Reads the input two characters at a time (the last chunk may be one character), keeps the
    /// chunks that int.TryParse accepts and joins their values with dots. So "011902" becomes
    /// "1.19.2" and leading zeros drop; chunks that fail to parse are skipped without notice.
    /// </summary>
    private static string FormatVersionSegment(string version)
    {
        if (string.IsNullOrEmpty(version))
        {
            return string.Empty;
        }

        var result = new System.Text.StringBuilder();
        for (int i = 0; i < version.Length; i += 2)
        {
            var segment = version.Substring(i, Math.Min(2, version.Length - i));
            if (int.TryParse(segment, out int value))
            {
                result.Append($"{value}.");
            }
        }

        return result.ToString().TrimEnd('.');
    }

    public static string FirstCharToLower(this string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }
        // char.ToLower uses the current culture; the rest of the string is kept as is.
        return char.ToLower(input[0]) + input.Substring(1);
    }
}
