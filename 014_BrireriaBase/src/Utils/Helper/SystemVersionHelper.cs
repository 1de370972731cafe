/*
 * Checks whether the running Windows version meets a three-part minimum such as "10.0.22621".
 * MeetsMinOsVersion parses the minimum and lets the size of its third part decide whether the
 * current build number or the registry ReleaseId is read. It then compares major, minor and third
 * part in that order. Current values come from HKLM registry values, with Environment.OSVersion as
 * fallback when the key or a value is missing or the read fails.
 */
using System;
using Microsoft.Win32;

namespace Brireria.Base.Utils.Helper;

public static class SystemVersionHelper
{
    /// <summary>
    /// 判断当前系统版本是否大于或等于最小 OS 要求（格式：主版本.次版本.第三段）
    /// 第三段比较方式：10000+ 比 CurrentBuildNumber，否则比 ReleaseId
    /// </summary>
    /// <param name="minOsVer">最小系统版本，格式如 "10.0.22621"（3 段）</param>
    /// <returns>当前系统版本 >= minOsVer 时返回 true，否则返回 false；minOsVer 为空或解析失败时返回 true，未读到系统版本时返回 false</returns>
    public static bool MeetsMinOsVersion(string minOsVer)
    {
        if (string.IsNullOrWhiteSpace(minOsVer))
        {
            return true;
        }

        if (!TryParseOsVersion(minOsVer, out int minMajor, out int minMinor, out int minThird))
        {
            return true;
        }

        // Third parts of 10000 or more are treated as build numbers: "10.0.22621" compares against
        // CurrentBuildNumber, while "10.0.2004" compares against ReleaseId.
        bool compareByBuildNumber = minThird >= 10000;
        if (!TryGetCurrentOsVersion(compareByBuildNumber, out int curMajor, out int curMinor, out int curThird))
        {
            // An unreadable current version fails the check, whereas an unparsable minimum passes
            // it.
            return false;
        }

        int cmp = CompareOsVersion(curMajor, curMinor, curThird, minMajor, minMinor, minThird);
        return cmp >= 0;
    }

    /// <summary>
    /// 按 3 段版本比较（主版本 → 次版本 → 第三段）
    /// </summary>
    /// <returns>正数表示 a 大于 b，0 表示相等，负数表示 a 小于 b</returns>
    private static int CompareOsVersion(int aMajor, int aMinor, int aThird, int bMajor, int bMinor, int bThird)
    {
        if (aMajor != bMajor)
        {
            return aMajor.CompareTo(bMajor);
        }

        if (aMinor != bMinor)
        {
            return aMinor.CompareTo(bMinor);
        }

        return aThird.CompareTo(bThird);
    }

    private static bool TryParseOsVersion(string minOsVer, out int major, out int minor, out int third)
    {
        major = minor = third = 0;
        string[] parts = minOsVer.Split('.');
        // Exactly three parts are required: "10.0" or "10.0.22621.1" fails here, and
        // MeetsMinOsVersion then treats the requirement as met.
        if (parts.Length != 3)
        {
            return false;
        }

        return int.TryParse(parts[0], out major) && int.TryParse(parts[1], out minor) && int.TryParse(parts[2], out third);
    }

    /// <summary>
    /// 读取当前系统版本，格式 major.minor.N；N 按 compareByBuildNumber 为 CurrentBuildNumber 或 ReleaseId
    /// </summary>
    private static bool TryGetCurrentOsVersion(bool compareByBuildNumber, out int major, out int minor, out int third)
    {
        major = minor = third = 0;
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(OsVersionRegistryPath))
            {
                if (key == null)
                {
                    return TryGetCurrentOsVersionFromEnvironment(compareByBuildNumber, out major, out minor, out third);
                }

                // Each registry value falls back separately to the matching Environment.OSVersion
                // component when it is absent or not an integer.
                major = ReadIntRegistryValue(key, "CurrentMajorVersionNumber") ?? Environment.OSVersion.Version.Major;
                minor = ReadIntRegistryValue(key, "CurrentMinorVersionNumber") ?? Environment.OSVersion.Version.Minor;
                if (compareByBuildNumber)
                {
                    third = ReadIntRegistryValue(key, "CurrentBuildNumber") ?? Environment.OSVersion.Version.Build;
                    return true;
                }

                var releaseId = key.GetValue("ReleaseId")?.ToString();
                // ReleaseId has no Environment counterpart, so a missing or non-numeric value
                // fails the whole read.
                if (string.IsNullOrEmpty(releaseId) || !int.TryParse(releaseId, out third))
                {
                    return false;
                }

                return true;
            }
        }
        catch
        {
            return TryGetCurrentOsVersionFromEnvironment(compareByBuildNumber, out major, out minor, out third);
        }
    }

    /// <summary>
    /// Only build-number comparisons can succeed here: the values are still filled in, but false is
    /// returned when ReleaseId would be needed.
    /// </summary>
    private static bool TryGetCurrentOsVersionFromEnvironment(bool compareByBuildNumber, out int major, out int minor, out int third)
    {
        Version v = Environment.OSVersion.Version;
        major = v.Major;
        minor = v.Minor;
        third = v.Build;
        return compareByBuildNumber;
    }

    /// <summary>
    /// Accepts an integer value directly or a string that parses as int; any other type or an
    /// absent value yields null.
    /// </summary>
    private static int? ReadIntRegistryValue(RegistryKey key, string name)
    {
        object value = key.GetValue(name);
        if (value is int i)
        {
            return i;
        }

        if (value is string s && int.TryParse(s, out int parsed))
        {
            return parsed;
        }

        return null;
    }

    private const string OsVersionRegistryPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
}
