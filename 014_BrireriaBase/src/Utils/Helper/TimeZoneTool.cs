/*
 * Builds the lists of time zones a user can pick from, each with localized display names, and
 * answers daylight-saving and offset questions through NodaTime's tzdb provider. GetTimeZoneList
 * tries the unified source first. It takes UnifiedTimeZoneHelper.TimeZones when that already holds
 * entries, or else reads and sorts a JSON file. Only if that source gives nothing does it fall
 * back to one of two hard-coded lists, chosen by DeviceTimeZoneType, which GetDeviceTimeZoneType
 * derives from a platform string. The daylight-saving helpers turn their input into a NodaTime
 * Instant, find the ZoneInterval that covers it and read Savings or offsets from it; GetOffset
 * formats the current standard offset as text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using NodaTime.TimeZones;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;

namespace Brireria.Base.Utils.Helper;

/// <summary>
/// A static helper whose only fields are the two platform lists; it reads them but never changes
/// them. Every lookup goes through DateTimeZoneProviders.Tzdb, so the IDs passed in must be tzdb
/// IDs like the TimeZoneID values in the hard-coded lists. The methods treat an unknown ID in
/// different ways. FromUnixTimeMilliseconds and GetOffset log it and return a fallback value.
/// IsDaylightSavingTime throws ArgumentException. GetNowIsDst and GetDaylightSavingInfo let
/// NodaTime's DateTimeZoneNotFoundException reach the caller.
/// </summary>
public class TimeZoneTool {
    /// <summary>
    /// Chooses which hard-coded list GetTimeZoneList returns when the unified source is skipped or
    /// yields null. Android5 and Android11 are pinned to 0 and 1, while Win and QT get 2 and 3 by
    /// implicit numbering. Adding a member before Win would therefore shift the numbers of Win and
    /// QT for any code that stores or compares them as integers. Only Android5 selects the first
    /// list; Android11, Win and QT all receive the second one.
    /// </summary>
    public enum DeviceTimeZoneType { Android5 = 0, Android11 = 1, Win, QT}

    /// <summary>
    /// Platform strings that GetDeviceTimeZoneType maps to Android5. List.Contains compares strings
    /// with default equality, which is ordinal and case-sensitive. The entries mix upper- and
    /// lower-case spellings, so each one matches only in exactly the case written here; a value
    /// with other casing or extra spaces misses and is treated as Android11. The list is a static,
    /// mutable instance that all callers share. Nothing in this class modifies it after type
    /// initialization.
    /// </summary>
    static List<string> android51List = new List<string>() { "rk3368", "rk312x", "RK3288", "RK3399" };
    /// <summary>
    /// Platform strings that GetDeviceTimeZoneType checks after android51List, returning Android11
    /// for a match. Because android51List is checked first, a string added to both lists resolves
    /// to Android5. Matching follows the same exact, case-sensitive rule as the first list.
    /// </summary>
    static List<string> android11List = new List<string>() { "rk3328", "rk356x" };

    /// <summary>
    /// With isUnifiedTimeZoneV1 true, the unified source wins and timeZoneType is consulted only if
    /// that source yields null. With false or null, the hard-coded list for timeZoneType comes back
    /// directly. The cached path returns the UnifiedTimeZoneHelper.TimeZones object itself, so a
    /// caller that adds, removes or reorders items changes what later calls receive. The file path
    /// and both hard-coded paths build a new list on every call. A call with no arguments takes the
    /// unified path and uses Android11 as its fallback type.
    /// </summary>
    public static List<CustomeTimeZone> GetTimeZoneList(DeviceTimeZoneType timeZoneType =DeviceTimeZoneType.Android11, bool? isUnifiedTimeZoneV1 = true) {

        // isUnifiedTimeZoneV1 is a nullable bool, and comparing it with == true yields false for
        // null. A null therefore behaves exactly like false and skips straight to the hard-coded
        // lists. Only an explicit true, which is also the default, enters this branch.
        if (isUnifiedTimeZoneV1 == true) {

            // A non-empty cache is returned at once, and the JSON file is not opened. An empty
            // cache does not end the method; control falls through to read the file. This method
            // does not store the loaded list in UnifiedTimeZoneHelper.TimeZones. While that cache
            // stays empty, each call therefore reads, deserializes and sorts the file again.
            if (UnifiedTimeZoneHelper.TimeZones.Count != 0)
                return UnifiedTimeZoneHelper.TimeZones;

            // The path comes from Config.CommonFolderHelper.GetStartupPath, given the file name
            // UnifiedTimeZoneInfo.json and the folder name Config. File.ReadAllText throws when
            // the file or its folder is missing or cannot be read, for example
            // FileNotFoundException or DirectoryNotFoundException. Nothing here catches those
            // exceptions. They reach the caller, and the hard-coded lists are not used as a
            // fallback in that case.
            var str = File.ReadAllText(Config.CommonFolderHelper.GetStartupPath("UnifiedTimeZoneInfo.json", "Config"));

            // The whole JSON text becomes a list of CustomeTimeZone through the DeserializeObject
            // extension on string. Only a null result is handled below. An empty list passes the
            // null check and is returned as an empty list; it does not trigger the hard-coded
            // fallback.
            var list = str.DeserializeObject<List<CustomeTimeZone>>();

            // A null list leaves the unified branch and continues to the timeZoneType check. The
            // hard-coded list for that type then becomes the result, so the JSON source and the
            // built-in lists are never merged.
            if (list != null) {
                // Sorts ascending by the value UnifiedTimeZoneHelper.GetTimeZoneOffsetSeconds
                // returns for each entry's TimeZoneID. Enumerable.OrderBy computes each key once
                // per element and is a stable sort, so entries with equal keys keep their order
                // from the file. For example, two entries whose keys are both 28800 stay in file
                // order, after any entry whose key is -18000. ToList materializes a new list,
                // separate from the deserialized one.
                return list.OrderBy(x => UnifiedTimeZoneHelper.GetTimeZoneOffsetSeconds(x.TimeZoneID)).ToList();
            }
        }


        // Reached when isUnifiedTimeZoneV1 is not true, or when the unified file deserialized to
        // null. Only Android5 takes the first list. Every other enum value, including Win and QT,
        // goes to the else branch.
        if (timeZoneType == DeviceTimeZoneType.Android5) {
            // The first hard-coded list, built fresh on each call and returned in the literal
            // order written here. Nothing sorts it, so an entry's position below is its position
            // in the result. Offset and UTCOffset are fixed text, not computed from tzdb, so they
            // do not follow daylight saving; GetOffset can produce a current standard-offset
            // string instead. SupportDaylightTime is set to true only on some entries. Entries
            // that omit it keep whatever default CustomeTimeZone gives that property.
            return new List<CustomeTimeZone>() {
            new CustomeTimeZone {
                // Each entry pairs a tzdb ID in TimeZoneID with display text: Offset and UTCOffset
                // carry offset text with GMT and UTC prefixes, and ChineseName, JPName, ESName,
                // FRName and KRName carry the localized names. TimeZoneID is the value to pass to
                // the methods below, because they resolve it with DateTimeZoneProviders.Tzdb.
                // Several entries share the same offset text, such as the GMT-08:00 pair further
                // down. A selection should therefore be identified by TimeZoneID, not by its
                // offset string.
                TimeZoneID= "Pacific/Midway",
                ChineseName="中途岛",
                Offset= "GMT-11:00",
                UTCOffset = "UTC-11:00",
                JPName="ミッドウェー島",
                ESName = "Midway",
                FRName = "Midway",
                KRName = "미드웨이"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Honolulu",
                ChineseName = "檀香山",
                Offset = "GMT-10:00",
                UTCOffset = "UTC-10:00",
                JPName = "ホノルル",
                ESName = "Honolulu",
                FRName = "Honolulu",
                KRName = "호놀룰루"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Anchorage",
                SupportDaylightTime = true,
                ChineseName = "安克雷奇",
                Offset = "GMT-09:00",
                UTCOffset = "UTC-09:00",
                JPName = "アンカレッジ",
                ESName = "Anclaje",
                FRName = "Mouillage",
                 KRName = "앵커리지"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Los_Angeles",
                SupportDaylightTime = true,
                ChineseName = "洛杉矶/美国太平洋",
                Offset = "GMT-08:00",
                UTCOffset = "UTC-08:00",
                JPName = "ロサンゼルス/アメリカ太平洋",
                ESName = "Los Angeles / Pacífico de los EE.UU.",
                FRName = "Los Angeles / US Pacific",
                KRName = "로스 앤젤레스 / 태평양 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Tijuana",
                SupportDaylightTime = true,
                ChineseName = "提华纳/美国太平洋",
                Offset = "GMT-08:00",
                UTCOffset = "UTC-08:00",
                JPName = "ティフアナ/アメリカ太平洋",
                ESName = "Tijuana / Pacífico de los EE.UU.",
                FRName = "Tijuana / US Pacific",
                KRName = "티후아나 / 태평양 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Phoenix",
                ChineseName = "凤凰城美国山区",
                Offset = "GMT-07:00",
                UTCOffset = "UTC-07:00",
                JPName = "フェニックスアメリカ山岳部",
                ESName = "Phoenix Américan Mountains",
                FRName = "Phoenix Américan Mountains",
                KRName = "피닉스 / MST"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Chihuahua",
                SupportDaylightTime = true,
                ChineseName = "奇瓦瓦",
                Offset = "GMT-07:00",
                UTCOffset = "UTC-07:00",
                JPName = "チワワ",
                ESName = "Chihuahua",
                FRName = "Chihuahua",
                KRName = "치와와"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Denver",
                SupportDaylightTime = true,
                ChineseName = "丹佛/美国山区",
                Offset = "GMT-07:00",
                UTCOffset = "UTC-07:00",
                JPName = "デンバー/アメリカ山岳部",
                ESName = "Denver / montañas Américanas",
                FRName = "Denver / montagnes américaines",
                KRName = "덴버 / 미국"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Costa_Rica",
                ChineseName = "哥斯达黎加/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "コスタリカ/アメリカ中部",
                ESName = "Costa Rica / America Central",
                FRName = "Costa Rica / Amérique centrale",
                KRName = "코스타리카 / 미국"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Mexico_City",
                SupportDaylightTime = true,
                ChineseName = "墨西哥城/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "メキシコシティ/アメリカ中部",
                ESName = "Ciudad de México / America Central",
                FRName = "Mexico / Amérique centrale",
                KRName = "멕시코 시티 / 중부 표준시"

            },
            new CustomeTimeZone {
                TimeZoneID = "America/Regina",
                ChineseName = "里贾纳/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "レジャイナ/アメリカ中部",
                ESName = "Regina / America Central",
                FRName = "Regina / Amérique centrale",
                KRName = "레지나 / 중부 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Chicago",
                SupportDaylightTime = true,
                ChineseName = "芝加哥/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "シカゴ/アメリカ中部",
                ESName = "Chicago / America Central",
                FRName = "Chicago / Amérique centrale",
                KRName = "시카고 / 중부 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Bogota",
                ChineseName = "波哥大/哥伦比亚",
                Offset = "GMT-05:00",
                UTCOffset = "UTC-05:00",
                JPName = "ボゴタ/コロンビア",
                ESName = "Bogota / colombia",
                FRName = "Bogota / Colombie",
                KRName = "보고타 / 콜롬비아"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Caracas",
                ChineseName = "加拉加斯/委内瑞拉",
                Offset = "GMT-04:30",
                UTCOffset="UTC-04:30",
                JPName = "カラカス/ベネズエラ",
                ESName = "Caracas / Venezuela",
                FRName = "Caracas / Venezuela",
                KRName = "카라카스 / 베네수엘라"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/New_York",
                SupportDaylightTime = true,
                ChineseName = "纽约/美国东部",
                Offset = "GMT-05:00",
                UTCOffset = "UTC-05:00",
                JPName = "ニューヨーク/アメリカ東部",
                ESName = "Nueva York / Este de los Estados Unidos",
                FRName = "New York / Est des États-Unis",
                KRName = "뉴욕 / 미국"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Barbados",
                ChineseName = "巴巴多斯/大西洋",
                Offset = "GMT-04:00",
                UTCOffset = "UTC-04:00",
                JPName = "バルバドス/大西洋",
                ESName = "Barbados / Atlantic",
                FRName = "Barbade / Atlantique",
                KRName = "바베이도스 / 대서양"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Manaus",
                ChineseName = "马瑙斯/亚马逊",
                Offset = "GMT-04:00",
                UTCOffset = "UTC-04:00",
                JPName = "マナウス/アマゾン",
                ESName = "Manaus / Amazon",
                FRName = "Manaus / Amazon",
                KRName = "마나우스 / 아마존"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Halifax",
                ChineseName = "美洲/哈利法克斯",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "アメリカ州/ハリファックス",
                ESName = "América/Halifax",
                FRName = "Amérique/Halifax",
                KRName = "미주/핼리팩스"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Santiago",
                ChineseName = "圣地亚哥",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "サンディエゴ",
                ESName = "Santiago",
                FRName = "Santiago",
                KRName = "산티아고"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Sao_Paulo",
                SupportDaylightTime = true,
                ChineseName = "圣保罗",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "サンパウロ",
                ESName = "Sao paulo",
                FRName = "Sao paulo",
                KRName = "세인트 폴"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Buenos_Aires",
                ChineseName = "布宜诺斯艾利斯",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "ブエノスアイレス",
                ESName = "Buenos aires",
                FRName = "Buenos Aires",
                KRName = "부에노스 아이레스"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Godthab",
                SupportDaylightTime = true,
                ChineseName = "戈特霍布",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "ヌーク",
                ESName = "Godthab",
                FRName = "Godthab",
                KRName = "고트 호브"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Montevideo",
                SupportDaylightTime = true,
                ChineseName = "蒙得维的亚/乌拉圭",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "モンテビデオ/ウルグアイ",
                ESName = "Montevideo / Uruguay",
                FRName = "Montevideo / Uruguay",
                KRName = "몬테비데오 / 우루과이"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/St_Johns",
                SupportDaylightTime = true,
                ChineseName = "圣约翰/纽芬兰",
                Offset = "GMT-03:30",
                UTCOffset = "UTC-03:30",
                JPName = "セントジョン/ニューファンドランド",
                ESName = "San Juan / Terranova",
                FRName = "St. John / Terre Neuve",
                KRName = "세인트 존스 / 뉴 펀들 랜드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Atlantic/South_Georgia",
                ChineseName = "南乔治亚",
                Offset = "GMT-02:00",
                UTCOffset = "UTC-02:00",
                JPName = "サウスジョージア",
                ESName = "Georgia del sur",
                FRName = "Géorgie du Sud",
                KRName = "사우스 조지아"
            },
            new CustomeTimeZone {
                TimeZoneID = "Atlantic/Azores",
                SupportDaylightTime = true,
                ChineseName = "亚述尔群岛",
                Offset = "GMT-01:00",
                UTCOffset = "UTC-01:00",
                JPName = "アゾレス諸島",
                ESName = "Azores",
                FRName = "Azores",
                KRName = "아 조레스 제도"
            },
            new CustomeTimeZone {
                TimeZoneID = "Atlantic/Cape_Verde",
                ChineseName = "佛得角",
                Offset = "GMT-01:00",
                UTCOffset = "UTC-01:00",
                JPName = "カーボベルデ",
                ESName = "Cape Verde",
                FRName = "Cape Verde",
                KRName = "카보 베르데"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Casablanca",
                SupportDaylightTime = true,
                ChineseName = "卡萨布兰卡",
                Offset = "GMT+00:00",
                UTCOffset = "UTC+00:00",
                JPName = "カサブランカ",
                ESName = "Casablanca",
                FRName = "Casablanca",
                KRName = "카사 블랑카"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/London",
                SupportDaylightTime = true,
                ChineseName = "伦敦/格林尼治",
                Offset = "GMT+00:00",
                UTCOffset = "UTC+00:00",
                JPName = "ロンドン/グリニッジ",
                ESName = "Londres / Greenwich",
                FRName = "Londres / Greenwich",
                KRName = "런던 / 그리니치"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Amsterdam",
                SupportDaylightTime = true,
                ChineseName = "阿姆斯特丹/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "アムステルダム/中央ヨーロッパ",
                ESName = "Amsterdam / Europa Central",
                FRName = "Amsterdam / Europe centrale",
                KRName = "암스테르담 / 중부 유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Belgrade",
                SupportDaylightTime = true,
                ChineseName = "贝尔格莱德/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ベオグラード/中央ヨーロッパ",
                ESName = "Belgrado / Europa Central",
                FRName = "Belgrade / Europe centrale",
                KRName = "베오그라드 / 중부 유럽"

            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Brussels",
                SupportDaylightTime = true,
                ChineseName = "布鲁塞尔/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ブリュッセル/中央ヨーロッパ",
                ESName = "Bruselas / Europa Central",
                FRName = "Bruxelles / Europe centrale",
                KRName = "브뤼셀 / 중부 유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Sarajevo",
                SupportDaylightTime = true,
                ChineseName = "萨拉热窝/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "サラエヴォ/中央ヨーロッパ",
                ESName = "Sarajevo / Europa Central",
                FRName = "Sarajevo / Europe centrale",
                KRName = "사라예보 / 중부 유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Windhoek",
                SupportDaylightTime = true,
                ChineseName = "温得和克",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ウィントフック",
                ESName = "Windhoek",
                FRName = "Windhoek",
                KRName = "빈트 후크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Brazzaville",
                ChineseName = "布拉扎维/西部非洲",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ブラザヴィル/西アフリカ",
                ESName = "Brazzaville / África Occidental",
                FRName = "Brazzaville / Afrique de l'Ouest",
                KRName = "브라자빌 / 서 아프리카"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Amman",
                SupportDaylightTime = true,
                ChineseName = "安曼/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "アンマン/東ヨーロッパ",
                ESName = "Amman / Europa del Este",
                FRName = "Amman / Europe de l'Est",
                KRName = "암만 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Athens",
                SupportDaylightTime = true,
                ChineseName = "雅典/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "アテネ/東ヨーロッパ",
                ESName = "Atenas / Europa del Este",
                FRName = "Athènes / Europe de l'Est",
                KRName = "아테네 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Beirut",
                SupportDaylightTime = true,
                ChineseName = "贝鲁特/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "ベイルート/東ヨーロッパ",
                ESName = "Beirut / Europa del Este",
                FRName = "Beyrouth / Europe de l'Est",
                KRName = "베이루트 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Cairo",
                SupportDaylightTime = true,
                ChineseName = "开罗/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "カイロ/東ヨーロッパ",
                ESName = "El Cairo / Europa del Este",
                FRName = "Le Caire / Europe de l'Est",
                KRName = "카이로 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Helsinki",
                SupportDaylightTime = true,
                ChineseName = "赫尔辛基/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "ヘルシンキ/東ヨーロッパ",
                ESName = "Helsinki / Europa del Este",
                FRName = "Helsinki / Europe de l'Est",
                KRName = "헬싱키 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Jerusalem",
                SupportDaylightTime = true,
                ChineseName = "耶路撒冷/以色列",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "エルサレム/イスラエル",
                ESName = "Jerusalem / Israel",
                FRName = "Jérusalem / Israël",
                KRName = "예루살렘 / 이스라엘"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Harare",
                ChineseName = "哈拉雷/中部非洲",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "ハラレ/中部アフリカ",
                ESName = "Harare / Africa Central",
                FRName = "Harare / Afrique centrale",
                KRName = "하라레 / 중앙 아프리카"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Minsk",
                ChineseName = "明斯克",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "ミンスク",
                ESName = "Minsk",
                FRName = "Minsk",
                KRName = "민스크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Baghdad",
                ChineseName = "巴格达",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "バグダード",
                ESName = "Bagdad",
                FRName = "Bagdad",
                KRName = "바그다드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Moscow",
                ChineseName = "莫斯科",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "モスクワ",
                ESName = "Moscú",
                FRName = "Moscou",
                KRName = "모스크바"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kuwait",
                ChineseName = "科威特",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "クウェート",
                ESName = "Kuwait",
                FRName = "Koweït",
                KRName = "쿠웨이트"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Nairobi",
                ChineseName = "内罗毕/东部非洲",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "ナイロビ/東アフリカ",
                ESName = "Nairobi / Africa del Este",
                FRName = "Nairobi / Afrique de l'Est",
                KRName = "나이로비 / 동 아프리카"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Tehran",
                SupportDaylightTime = true,
                ChineseName = "德黑兰/伊朗",
                Offset = "GMT+03:30",
                UTCOffset = "UTC+03:30",
                JPName = "テヘラン/イラン",
                ESName = "Teherán / Irán",
                FRName = "Téhéran / Iran",
                KRName = "테헤란 /이란"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Baku",
                SupportDaylightTime = true,
                ChineseName = "巴库",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "バクー",
                ESName = "Bakú",
                FRName = "Bakou",
                KRName = "바쿠"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Tbilisi",
                ChineseName = "第比利斯",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "トビリシ",
                ESName = "Tbilisi",
                FRName = "Tbilissi",
                KRName = "트빌리시"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yerevan",
                ChineseName = "埃里温",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "エレバン",
                ESName = "Yerevan",
                FRName = "Erevan",
                KRName = "예 레반"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Dubai",
                ChineseName = "迪拜",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "ドバイ",
                ESName = "Dubai",
                FRName = "Dubai",
                KRName = "두바이"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kabul",
                ChineseName = "喀布尔/阿富汗",
                Offset = "GMT+04:30",
                UTCOffset = "UTC+04:30",
                JPName = "カーブル/アフガニスタン",
                ESName = "Kabul / Afganistán",
                FRName = "Kaboul / Afghanistan",
                KRName = "카불 / 아프가니스탄"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Karachi",
                ChineseName = "卡拉奇",
                Offset = "GMT+05:00",
                UTCOffset = "UTC+05:00",
                JPName = "カラチ",
                ESName = "Karachi",
                FRName = "Karachi",
                KRName = "카라치"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Oral",
                ChineseName = "乌拉尔",
                Offset = "GMT+05:00",
                UTCOffset = "UTC+05:00",
                JPName = "ウラル",
                ESName = "Ural",
                FRName = "Ural",
                KRName = "경구"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yekaterinburg",
                ChineseName = "叶卡捷林堡",
                Offset = "GMT+05:00",
                UTCOffset ="UTC+05:00",
                JPName = "エカテリンブルク",
                ESName = "Ekaterimburgo",
                FRName = "Iekaterinbourg",
                KRName = "예 카테 린 부르크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Calcutta",
                ChineseName = "加尔各答",
                Offset = "GMT+05:30",
                UTCOffset = "UTC+05:30",
                JPName = "コルカタ",
                ESName = "Calcuta",
                FRName = "Kolkata",
                KRName = "캘커타"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Colombo",
                ChineseName = "科伦坡",
                Offset = "GMT+05:30",
                UTCOffset = "UTC+05:30",
                JPName = "コロンボ",
                ESName = "Colombo",
                FRName = "Colombo",
                KRName = "콜롬보"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Katmandu",
                ChineseName = "加德满都/尼泊尔",
                Offset = "GMT+05:45",
                UTCOffset = "UTC+05:45",
                JPName = "カトマンズ/ネパール",
                ESName = "Katmandú / Nepal",
                FRName = "Katmandou / Népal",
                KRName = "카트만두 / 네팔"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Almaty",
                ChineseName = "阿拉木图",
                Offset = "GMT+06:00",
                UTCOffset = "UTC+06:00",
                JPName = "アルマトイ",
                ESName = "Almaty",
                FRName = "Almaty",
                KRName = "알마티"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Rangoon",
                ChineseName = "仰光/缅甸",
                Offset = "GMT+06:30",
                UTCOffset = "UTC+06:30",
                JPName = "ヤンゴン/ミャンマー",
                ESName = "Yangon / Myanmar",
                FRName = "Yangon / Myanmar",
                KRName = "양곤 / 미얀마"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Krasnoyarsk",
                ChineseName = "克拉斯诺亚尔斯克",
                Offset = "GMT+07:00",
                UTCOffset = "UTC+07:00",
                JPName = "クラスノヤルスク",
                ESName = "Krasnoyarsk",
                FRName = "Krasnoyarsk",
                KRName = "크라스 노야 르 스크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Bangkok",
                ChineseName = "曼谷",
                Offset = "GMT+07:00",
                UTCOffset = "UTC+07:00",
                JPName = "バンコク",
                ESName = "Bangkok",
                FRName = "Bangkok",
                KRName = "방콕"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Jakarta",
                ChineseName = "亚洲/雅加达",
                Offset = "GMT+07:00",
                UTCOffset = "UTC+07:00",
                JPName = "アジア/ジャカルタ",
                ESName = "Asia/Jakarta",
                FRName = "Asie/Jakarta",
                KRName = "아시아/쟈카르타"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Shanghai",
                ChineseName = "北京/中国",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "北京/中国",
                ESName = "Beijing / china",
                FRName = "Pékin / Chine",
                KRName = "베이징 / 중국"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Hong_Kong",
                ChineseName = "香港/中国",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "香港/中国",
                ESName = "Hong Kong / China",
                FRName = "Hong Kong / Chine",
                KRName = "홍콩 / 중국"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Irkutsk",
                ChineseName = "伊尔库茨克",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "イルクーツク",
                ESName = "Irkutsk",
                FRName = "Irkoutsk",
                KRName = "이르쿠츠크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kuala_Lumpur",
                ChineseName = "吉隆坡",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "クアラルンプール",
                ESName = "Kuala Lumpur",
                FRName = "Kuala Lumpur",
                KRName = "쿠알라 룸푸르"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Perth",
                ChineseName = "佩思",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "パース",
                ESName = "Perth",
                FRName = "Perth",
                KRName = "퍼스"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Taipei",
                ChineseName = "台北时间",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "台北時間",
                ESName = "Hora de taipei",
                FRName = "Heure de Taipei",
                KRName = "타이페이 시간"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Seoul",
                ChineseName = "首尔",
                Offset = "GMT+09:00",
                UTCOffset = "UTC+09:00",
                JPName = "ソウル",
                ESName = "Seúl",
                FRName = "Séoul",
                KRName = "서울"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Tokyo",
                ChineseName = "东京/日本",
                Offset = "GMT+09:00",
                UTCOffset = "UTC+09:00",
                JPName = "東京/日本",
                ESName = "Tokio / japon",
                FRName = "Tokyo / Japon",
                KRName = "도쿄 / 일본"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yakutsk",
                ChineseName = "雅库茨克",
                Offset = "GMT+09:00",
                UTCOffset = "UTC+09:00",
                JPName = "ヤクーツク",
                ESName = "Yakutsk",
                FRName = "Yakutsk",
                KRName = "야쿠 츠크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Darwin",
                ChineseName = "达尔文",
                Offset = "GMT+09:30",
                UTCOffset = "UTC+09:30",
                JPName = "ダーウィン",
                ESName = "Darwin",
                FRName = "Darwin",
                KRName = "다윈"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Brisbane",
                ChineseName = "布里斯班",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "ブリスベン",
                ESName = "Brisbane",
                FRName = "Brisbane",
                KRName = "브리즈번"
            },
            new CustomeTimeZone
            {
                TimeZoneID = "Pacific/Guam",
                ChineseName = "关岛",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "グアム",
                ESName = "Guam",
                FRName = "Guam",
                KRName = "괌"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Magadan",
                ChineseName = "马加丹",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "マガダン",
                ESName = "Magadan",
                FRName = "Magadan",
                KRName = "마가 단"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Adelaide",
                SupportDaylightTime = true,
                ChineseName = "阿德莱德",
                Offset = "GMT+09:30",
                UTCOffset = "UTC+09:30",
                JPName = "アデレード",
                ESName = "Adelaide",
                FRName = "Adelaide",
                KRName = "애들레이드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Hobart",
                SupportDaylightTime = true,
                ChineseName = "霍巴特",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "ホバート",
                ESName = "Hobart",
                FRName = "Hobart",
                KRName = "호바트"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Sydney",
                SupportDaylightTime = true,
                ChineseName = "悉尼",
                Offset = "GMT+11:00",
                UTCOffset = "UTC+11:00",
                JPName = "シドニー",
                ESName = "Sydney",
                FRName = "Sydney",
                KRName = "시드니"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Vladivostok",
                ChineseName = "符拉迪沃斯托克/海参崴",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "ウラジオストク",
                ESName = "Vladivostok / Vladivostok",
                FRName = "Vladivostok / Vladivostok",
                KRName = "블라디보스토크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Fiji",
                SupportDaylightTime = true,
                ChineseName = "斐济",
                Offset = "GMT+12:00",
                UTCOffset = "UTC+12:00",
                JPName = "フィジー",
                ESName = "Fiji",
                FRName = "Fiji",
                KRName = "피지"
            },

            new CustomeTimeZone {
                TimeZoneID = "Pacific/Majuro",
                ChineseName = "马朱罗",
                Offset = "GMT+12:00",
                UTCOffset = "UTC+12:00",
                JPName = "マジュロ",
                ESName = "Majuro",
                FRName = "Majuro",
                KRName = "마주로"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Tongatapu",
                ChineseName = "东加塔布",
                Offset = "GMT+13:00",
                UTCOffset = "UTC+13:00",
                JPName = "トンガタプ島",
                ESName = "Este Gatab",
                FRName = "Est Gatab",
                KRName = "통가 타푸"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Auckland",
                SupportDaylightTime = true,
                ChineseName = "奥克兰",
                Offset = "GMT+12:00",
                UTCOffset = "UTC+12:00",
                JPName = "オークランド",
                ESName = "Auckland",
                FRName = "Auckland",
                KRName = "오클랜드"
            }
        };
        } else {
            // The second hard-coded list serves Android11, Win and QT, which includes the default
            // parameter value whenever the unified branch falls through. Like the first list, it
            // is rebuilt on every call and keeps its literal order. It uses Asia/Kolkata,
            // Asia/Kathmandu, Asia/Yangon and America/Argentina/Buenos_Aires where the first list
            // has Asia/Calcutta, Asia/Katmandu, Asia/Rangoon and America/Buenos_Aires. It also
            // adds America/Recife, Etc/UTC, Europe/Madrid, Europe/Istanbul and Pacific/Noumea,
            // which the first list lacks. A TimeZoneID saved from one list is therefore not
            // guaranteed to appear in the other.
            return new List<CustomeTimeZone>() {
            new CustomeTimeZone {
                // These entries are separate literals from those in the first list, even where
                // every field matches. A change to a zone that appears in both lists, such as
                // Pacific/Midway, has to be made twice to keep the two lists consistent. The
                // fields mean the same as in the first list.
                TimeZoneID= "Pacific/Midway",
                ChineseName="中途岛",
                Offset= "GMT-11:00",
                UTCOffset = "UTC-11:00",
                JPName="ミッドウェー島",
                ESName = "Midway",
                FRName = "Midway",
                KRName = "미드웨이"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Honolulu",
                ChineseName = "檀香山",
                Offset = "GMT-10:00",
                UTCOffset = "UTC-10:00",
                JPName = "ホノルル",
                ESName = "Honolulu",
                FRName = "Honolulu",
                KRName = "호놀룰루"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Anchorage",
                SupportDaylightTime = true,
                ChineseName = "安克雷奇",
                Offset = "GMT-09:00",
                UTCOffset = "UTC-09:00",
                JPName = "アンカレッジ",
                ESName = "Anclaje",
                FRName = "Mouillage",
                 KRName = "앵커리지"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Los_Angeles",
                SupportDaylightTime = true,
                ChineseName = "洛杉矶/美国太平洋",
                Offset = "GMT-08:00",
                UTCOffset = "UTC-08:00",
                JPName = "ロサンゼルス/アメリカ太平洋",
                ESName = "Los Angeles / Pacífico de los EE.UU.",
                FRName = "Los Angeles / US Pacific",
                KRName = "로스 앤젤레스 / 태평양 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Tijuana",
                SupportDaylightTime = true,
                ChineseName = "提华纳/美国太平洋",
                Offset = "GMT-08:00",
                UTCOffset = "UTC-08:00",
                JPName = "ティフアナ/アメリカ太平洋",
                ESName = "Tijuana / Pacífico de los EE.UU.",
                FRName = "Tijuana / US Pacific",
                KRName = "티후아나 / 태평양 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Phoenix",
                ChineseName = "凤凰城美国山区",
                Offset = "GMT-07:00",
                UTCOffset = "UTC-07:00",
                JPName = "フェニックスアメリカ山岳部",
                ESName = "Phoenix Américan Mountains",
                FRName = "Phoenix Américan Mountains",
                KRName = "피닉스 / MST"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Chihuahua",
                SupportDaylightTime = true,
                ChineseName = "奇瓦瓦",
                Offset = "GMT-07:00",
                UTCOffset = "UTC-07:00",
                JPName = "チワワ",
                ESName = "Chihuahua",
                FRName = "Chihuahua",
                KRName = "치와와"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Denver",
                SupportDaylightTime = true,
                ChineseName = "丹佛/美国山区",
                Offset = "GMT-07:00",
                UTCOffset = "UTC-07:00",
                JPName = "デンバー/アメリカ山岳部",
                ESName = "Denver / montañas Américanas",
                FRName = "Denver / montagnes américaines",
                KRName = "덴버 / 미국"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Costa_Rica",
                ChineseName = "哥斯达黎加/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "コスタリカ/アメリカ中部",
                ESName = "Costa Rica / America Central",
                FRName = "Costa Rica / Amérique centrale",
                KRName = "코스타리카 / 미국"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Mexico_City",
                SupportDaylightTime = true,
                ChineseName = "墨西哥城/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "メキシコシティ/アメリカ中部",
                ESName = "Ciudad de México / America Central",
                FRName = "Mexico / Amérique centrale",
                KRName = "멕시코 시티 / 중부 표준시"

            },
            new CustomeTimeZone {
                TimeZoneID = "America/Regina",
                ChineseName = "里贾纳/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "レジャイナ/アメリカ中部",
                ESName = "Regina / America Central",
                FRName = "Regina / Amérique centrale",
                KRName = "레지나 / 중부 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Chicago",
                SupportDaylightTime = true,
                ChineseName = "芝加哥/美国中部",
                Offset = "GMT-06:00",
                UTCOffset = "UTC-06:00",
                JPName = "シカゴ/アメリカ中部",
                ESName = "Chicago / America Central",
                FRName = "Chicago / Amérique centrale",
                KRName = "시카고 / 중부 표준시"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Bogota",
                ChineseName = "波哥大/哥伦比亚",
                Offset = "GMT-05:00",
                UTCOffset = "UTC-05:00",
                JPName = "ボゴタ/コロンビア",
                ESName = "Bogota / colombia",
                FRName = "Bogota / Colombie",
                KRName = "보고타 / 콜롬비아"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/New_York",
                SupportDaylightTime = true,
                ChineseName = "纽约/美国东部",
                Offset = "GMT-05:00",
                UTCOffset = "UTC-05:00",
                JPName = "ニューヨーク/アメリカ東部",
                ESName = "Nueva York / Este de los Estados Unidos",
                FRName = "New York / Est des États-Unis",
                KRName = "뉴욕 / 미국"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Caracas",
                ChineseName = "加拉加斯/委内瑞拉",
                Offset = "GMT-04:30",
                UTCOffset = "UTC-04:30",
                JPName = "カラカス/ベネズエラ",
                ESName = "Caracas / Venezuela",
                FRName = "Caracas / Venezuela",
                KRName = "카라카스 / 베네수엘라"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Barbados",
                ChineseName = "巴巴多斯/大西洋",
                Offset = "GMT-04:00",
                UTCOffset = "UTC-04:00",
                JPName = "バルバドス/大西洋",
                ESName = "Barbados / Atlantic",
                FRName = "Barbade / Atlantique",
                KRName = "바베이도스 / 대서양"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Manaus",
                ChineseName = "马瑙斯/亚马逊",
                Offset = "GMT-04:00",
                UTCOffset = "UTC-04:00",
                JPName = "マナウス/アマゾン",
                ESName = "Manaus / Amazon",
                FRName = "Manaus / Amazon",
                KRName = "마나우스 / 아마존"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Halifax",
                ChineseName = "美洲/哈利法克斯 ",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "アメリカ州/ハリファックス",
                ESName = "América/Halifax",
                FRName = "Amérique/Halifax",
                KRName = "미주/핼리팩스"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Santiago",
                ChineseName = "圣地亚哥",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "サンディエゴ",
                ESName = "Santiago",
                FRName = "Santiago",
                KRName = "산티아고"
            },
             new CustomeTimeZone {
                TimeZoneID = "America/Recife",
                ChineseName = "美洲/累西腓",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "アメリカ州/レシフェ",
                ESName = "America/Recife",
                FRName = "Amérique/Recife",
                KRName = "미국/헤시피"
            },


             new CustomeTimeZone {
                TimeZoneID = "America/Sao_Paulo",
                SupportDaylightTime = true,
                ChineseName = "圣保罗",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "サンパウロ",
                ESName = "Sao paulo",
                FRName = "Sao paulo",
                KRName = "세인트 폴"
            },
             new CustomeTimeZone {
                TimeZoneID = "America/Argentina/Buenos_Aires",
                ChineseName = "美洲/阿根廷/布宜诺斯艾利斯",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "アメリカ州/アルゼンチン/ブエノスアイレス",
                ESName = "América/Argentina/Buenos Aires",
                FRName = "Amérique/Argentine/Buenos Aires",
                KRName = "미주/아르헨티나/부에노스아이레스"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Godthab",
                SupportDaylightTime = true,
                ChineseName = "戈特霍布",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "ヌーク",
                ESName = "Godthab",
                FRName = "Godthab",
                KRName = "고트 호브"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/Montevideo",
                SupportDaylightTime = true,
                ChineseName = "蒙得维的亚/乌拉圭",
                Offset = "GMT-03:00",
                UTCOffset = "UTC-03:00",
                JPName = "モンテビデオ/ウルグアイ",
                ESName = "Montevideo / Uruguay",
                FRName = "Montevideo / Uruguay",
                KRName = "몬테비데오 / 우루과이"
            },
            new CustomeTimeZone {
                TimeZoneID = "America/St_Johns",
                SupportDaylightTime = true,
                ChineseName = "圣约翰/纽芬兰",
                Offset = "GMT-03:30",
                UTCOffset = "UTC-03:30",
                JPName = "セントジョン/ニューファンドランド",
                ESName = "San Juan / Terranova",
                FRName = "St. John / Terre Neuve",
                KRName = "세인트 존스 / 뉴 펀들 랜드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Atlantic/South_Georgia",
                ChineseName = "南乔治亚",
                Offset = "GMT-02:00",
                UTCOffset = "UTC-02:00",
                JPName = "サウスジョージア",
                ESName = "Georgia del sur",
                FRName = "Géorgie du Sud",
                KRName = "사우스 조지아"
            },
            new CustomeTimeZone {
                TimeZoneID = "Atlantic/Azores",
                SupportDaylightTime = true,
                ChineseName = "亚述尔群岛",
                Offset = "GMT-01:00",
                UTCOffset = "UTC-01:00",
                JPName = "アゾレス諸島",
                ESName = "Azores",
                FRName = "Azores",
                KRName = "아 조레스 제도"
            },
            new CustomeTimeZone {
                TimeZoneID = "Atlantic/Cape_Verde",
                ChineseName = "佛得角",
                Offset = "GMT-01:00",
                UTCOffset = "UTC-01:00",
                JPName = "カーボベルデ",
                ESName = "Cape Verde",
                FRName = "Cape Verde",
                KRName = "카보 베르데"
            },
            new CustomeTimeZone {
                TimeZoneID = "Etc/UTC",
                ChineseName = "Etc/UTC",
                Offset = "GMT+00:00",
                UTCOffset = "UTC+00:00",
                JPName = "Etc/UTC",
                ESName = "Etc/UTC",
                FRName = "Etc/UTC",
                KRName = "Etc/UTC"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/London",
                SupportDaylightTime = true,
                ChineseName = "伦敦/格林尼治",
                Offset = "GMT+00:00",
                UTCOffset = "UTC+00:00",
                JPName = "ロンドン/グリニッジ",
                ESName = "Londres / Greenwich",
                FRName = "Londres / Greenwich",
                KRName = "런던 / 그리니치"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Casablanca",
                SupportDaylightTime = true,
                ChineseName = "卡萨布兰卡",
                Offset = "GMT+00:00",
                UTCOffset = "UTC+00:00",
                JPName = "カサブランカ",
                ESName = "Casablanca",
                FRName = "Casablanca",
                KRName = "카사 블랑카"
            },

            new CustomeTimeZone {
                TimeZoneID = "Europe/Amsterdam",
                SupportDaylightTime = true,
                ChineseName = "阿姆斯特丹/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "アムステルダム/中央ヨーロッパ",
                ESName = "Amsterdam / Europa Central",
                FRName = "Amsterdam / Europe centrale",
                KRName = "암스테르담 / 중부 유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Belgrade",
                SupportDaylightTime = true,
                ChineseName = "贝尔格莱德/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ベオグラード/中央ヨーロッパ",
                ESName = "Belgrado / Europa Central",
                FRName = "Belgrade / Europe centrale",
                KRName = "베오그라드 / 중부 유럽"

            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Brussels",
                SupportDaylightTime = true,
                ChineseName = "布鲁塞尔/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ブリュッセル/中央ヨーロッパ",
                ESName = "Bruselas / Europa Central",
                FRName = "Bruxelles / Europe centrale",
                KRName = "브뤼셀 / 중부 유럽"
            },
             new CustomeTimeZone {
                TimeZoneID = "Europe/Madrid",
                SupportDaylightTime = true,
                ChineseName = "欧洲/马德里",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ヨーロッパ/マドリード",
                ESName = "Europa/Madrid",
                FRName = "Europe/Madrid",
                KRName = "유럽/마드리드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Sarajevo",
                SupportDaylightTime = true,
                ChineseName = "萨拉热窝/中欧",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "サラエヴォ/中央ヨーロッパ",
                ESName = "Sarajevo / Europa Central",
                FRName = "Sarajevo / Europe centrale",
                KRName = "사라예보 / 중부 유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Windhoek",
                SupportDaylightTime = true,
                ChineseName = "温得和克",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ウィントフック",
                ESName = "Windhoek",
                FRName = "Windhoek",
                KRName = "빈트 후크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Brazzaville",
                ChineseName = "布拉扎维/西部非洲",
                Offset = "GMT+01:00",
                UTCOffset = "UTC+01:00",
                JPName = "ブラザヴィル/西アフリカ",
                ESName = "Brazzaville / África Occidental",
                FRName = "Brazzaville / Afrique de l'Ouest",
                KRName = "브라자빌 / 서 아프리카"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Amman",
                SupportDaylightTime = true,
                ChineseName = "安曼/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "アンマン/東ヨーロッパ",
                ESName = "Amman / Europa del Este",
                FRName = "Amman / Europe de l'Est",
                KRName = "암만 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Athens",
                SupportDaylightTime = true,
                ChineseName = "雅典/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "アテネ/東ヨーロッパ",
                ESName = "Atenas / Europa del Este",
                FRName = "Athènes / Europe de l'Est",
                KRName = "아테네 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Beirut",
                SupportDaylightTime = true,
                ChineseName = "贝鲁特/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "ベイルート/東ヨーロッパ",
                ESName = "Beirut / Europa del Este",
                FRName = "Beyrouth / Europe de l'Est",
                KRName = "베이루트 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Cairo",
                SupportDaylightTime = true,
                ChineseName = "开罗/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "カイロ/東ヨーロッパ",
                ESName = "El Cairo / Europa del Este",
                FRName = "Le Caire / Europe de l'Est",
                KRName = "카이로 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Helsinki",
                SupportDaylightTime = true,
                ChineseName = "赫尔辛基/东欧",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "ヘルシンキ/東ヨーロッパ",
                ESName = "Helsinki / Europa del Este",
                FRName = "Helsinki / Europe de l'Est",
                KRName = "헬싱키 / 동유럽"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Jerusalem",
                SupportDaylightTime = true,
                ChineseName = "耶路撒冷/以色列",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "エルサレム/イスラエル",
                ESName = "Jerusalem / Israel",
                FRName = "Jérusalem / Israël",
                KRName = "예루살렘 / 이스라엘"
            },
             new CustomeTimeZone {
                TimeZoneID = "Africa/Harare",
                ChineseName = "哈拉雷/中部非洲",
                Offset = "GMT+02:00",
                UTCOffset = "UTC+02:00",
                JPName = "ハラレ/中部アフリカ",
                ESName = "Harare / Africa Central",
                FRName = "Harare / Afrique centrale",
                KRName = "하라레 / 중앙 아프리카"
            },
             new CustomeTimeZone {
                TimeZoneID = "Europe/Istanbul",
                SupportDaylightTime = true,
                ChineseName = "欧洲/伊斯坦布尔",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "ヨーロッパ/イスタンブール",
                ESName = "Europa/Estambul",
                FRName = "Europe/Istanbul",
                KRName = "유럽/이스탐불"
            },


            new CustomeTimeZone {
                TimeZoneID = "Europe/Minsk",
                ChineseName = "明斯克",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "ミンスク",
                ESName = "Minsk",
                FRName = "Minsk",
                KRName = "민스크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Baghdad",
                ChineseName = "巴格达",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "バグダード",
                ESName = "Bagdad",
                FRName = "Bagdad",
                KRName = "바그다드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Europe/Moscow",
                ChineseName = "莫斯科",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "モスクワ",
                ESName = "Moscú",
                FRName = "Moscou",
                KRName = "모스크바"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kuwait",
                ChineseName = "科威特",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "クウェート",
                ESName = "Kuwait",
                FRName = "Koweït",
                KRName = "쿠웨이트"
            },
            new CustomeTimeZone {
                TimeZoneID = "Africa/Nairobi",
                ChineseName = "内罗毕/东部非洲",
                Offset = "GMT+03:00",
                UTCOffset = "UTC+03:00",
                JPName = "ナイロビ/東アフリカ",
                ESName = "Nairobi / Africa del Este",
                FRName = "Nairobi / Afrique de l'Est",
                KRName = "나이로비 / 동 아프리카"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Tehran",
                SupportDaylightTime = true,
                ChineseName = "德黑兰/伊朗",
                Offset = "GMT+03:30",
                UTCOffset = "UTC+03:30",
                JPName = "テヘラン/イラン",
                ESName = "Teherán / Irán",
                FRName = "Téhéran / Iran",
                KRName = "테헤란 /이란"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Baku",
                SupportDaylightTime = true,
                ChineseName = "巴库",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "バクー",
                ESName = "Bakú",
                FRName = "Bakou",
                KRName = "바쿠"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Tbilisi",
                ChineseName = "第比利斯",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "トビリシ",
                ESName = "Tbilisi",
                FRName = "Tbilissi",
                KRName = "트빌리시"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yerevan",
                ChineseName = "埃里温",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "エレバン",
                ESName = "Yerevan",
                FRName = "Erevan",
                KRName = "예 레반"
            },
             new CustomeTimeZone {
                TimeZoneID = "Asia/Dubai",
                ChineseName = "迪拜",
                Offset = "GMT+04:00",
                UTCOffset = "UTC+04:00",
                JPName = "ドバイ",
                ESName = "Dubai",
                FRName = "Dubai",
                KRName = "두바이"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kabul",
                ChineseName = "喀布尔/阿富汗",
                Offset = "GMT+04:30",
                UTCOffset = "UTC+04:30",
                JPName = "カーブル/アフガニスタン",
                ESName = "Kabul / Afganistán",
                FRName = "Kaboul / Afghanistan",
                KRName = "카불 / 아프가니스탄"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Karachi",
                ChineseName = "卡拉奇",
                Offset = "GMT+05:00",
                UTCOffset = "UTC+05:00",
                JPName = "カラチ",
                ESName = "Karachi",
                FRName = "Karachi",
                KRName = "카라치"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Oral",
                ChineseName = "乌拉尔",
                Offset = "GMT+05:00",
                UTCOffset = "UTC+05:00",
                JPName = "ウラル",
                ESName = "Ural",
                FRName = "Ural",
                KRName = "경구"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yekaterinburg",
                ChineseName = "叶卡捷林堡",
                Offset = "GMT+05:00",
                UTCOffset ="UTC+05:00",
                JPName = "エカテリンブルク",
                ESName = "Ekaterimburgo",
                FRName = "Iekaterinbourg",
                KRName = "예 카테 린 부르크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kolkata",
                ChineseName = "亚洲/加尔各答",
                Offset = "GMT+05:30",
                UTCOffset = "UTC+05:30",
                JPName = "アジア/コルカタ",
                ESName = "Asia/Kolkata",
                FRName = "Asie/Kolkata",
                KRName = "아시아/캘커타"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Colombo",
                ChineseName = "科伦坡",
                Offset = "GMT+05:30",
                UTCOffset = "UTC+05:30",
                JPName = "コロンボ",
                ESName = "Colombo",
                FRName = "Colombo",
                KRName = "콜롬보"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kathmandu",
                ChineseName = "亚洲/加德满都",
                Offset = "GMT+05:45",
                UTCOffset = "UTC+05:45",
                JPName = "アジア／カトマンズ",
                ESName = "Asia/Katmandú",
                FRName = "Asie/Kathmandu",
                KRName = "아시아/까뜨만두"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Almaty",
                ChineseName = "阿拉木图",
                Offset = "GMT+06:00",
                UTCOffset = "UTC+06:00",
                JPName = "アルマトイ",
                ESName = "Almaty",
                FRName = "Almaty",
                KRName = "알마티"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yangon",
                ChineseName = "亚洲/仰光",
                Offset = "GMT+06:30",
                UTCOffset = "UTC+06:30",
                JPName = "アジア/ヤンゴン",
                ESName = "Asia/Yangón",
                FRName = "Asie/Yangon",
                KRName = "아시아/양곤"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Krasnoyarsk",
                ChineseName = "克拉斯诺亚尔斯克",
                Offset = "GMT+07:00",
                UTCOffset = "UTC+07:00",
                JPName = "クラスノヤルスク",
                ESName = "Krasnoyarsk",
                FRName = "Krasnoyarsk",
                KRName = "크라스 노야 르 스크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Bangkok",
                ChineseName = "曼谷",
                Offset = "GMT+07:00",
                UTCOffset = "UTC+07:00",
                JPName = "バンコク",
                ESName = "Bangkok",
                FRName = "Bangkok",
                KRName = "방콕"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Jakarta",
                ChineseName = "亚洲/雅加达",
                Offset = "GMT+07:00",
                UTCOffset = "UTC+07:00",
                JPName = "アジア/ジャカルタ",
                ESName = "Asia/Jakarta",
                FRName = "Asie/Jakarta",
                KRName = "아시아/쟈카르타"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Shanghai",
                ChineseName = "北京/中国",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "北京/中国",
                ESName = "Beijing / china",
                FRName = "Pékin / Chine",
                KRName = "베이징 / 중국"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Hong_Kong",
                ChineseName = "香港/中国",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "香港/中国",
                ESName = "Hong Kong / China",
                FRName = "Hong Kong / Chine",
                KRName = "홍콩 / 중국"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Irkutsk",
                ChineseName = "伊尔库茨克",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "イルクーツク",
                ESName = "Irkutsk",
                FRName = "Irkoutsk",
                KRName = "이르쿠츠크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Kuala_Lumpur",
                ChineseName = "吉隆坡",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "クアラルンプール",
                ESName = "Kuala Lumpur",
                FRName = "Kuala Lumpur",
                KRName = "쿠알라 룸푸르"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Perth",
                ChineseName = "佩思",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "パース",
                ESName = "Perth",
                FRName = "Perth",
                KRName = "퍼스"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Taipei",
                ChineseName = "台北时间",
                Offset = "GMT+08:00",
                UTCOffset = "UTC+08:00",
                JPName = "台北時間",
                ESName = "Hora de taipei",
                FRName = "Heure de Taipei",
                KRName = "타이페이 시간"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Seoul",
                ChineseName = "首尔",
                Offset = "GMT+09:00",
                UTCOffset = "UTC+09:00",
                JPName = "ソウル",
                ESName = "Seúl",
                FRName = "Séoul",
                KRName = "서울"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Tokyo",
                ChineseName = "东京/日本",
                Offset = "GMT+09:00",
                UTCOffset = "UTC+09:00",
                JPName = "東京/日本",
                ESName = "Tokio / japon",
                FRName = "Tokyo / Japon",
                KRName = "도쿄 / 일본"
            },
            new CustomeTimeZone {
                TimeZoneID = "Asia/Yakutsk",
                ChineseName = "雅库茨克",
                Offset = "GMT+09:00",
                UTCOffset = "UTC+09:00",
                JPName = "ヤクーツク",
                ESName = "Yakutsk",
                FRName = "Yakutsk",
                KRName = "야쿠 츠크"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Darwin",
                ChineseName = "达尔文",
                Offset = "GMT+09:30",
                UTCOffset = "UTC+09:30",
                JPName = "ダーウィン",
                ESName = "Darwin",
                FRName = "Darwin",
                KRName = "다윈"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Brisbane",
                ChineseName = "布里斯班",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "ブリスベン",
                ESName = "Brisbane",
                FRName = "Brisbane",
                KRName = "브리즈번"
            },
             new CustomeTimeZone
            {
                TimeZoneID = "Australia/Adelaide",
                SupportDaylightTime = true,
                ChineseName = "阿德莱德",
                Offset = "GMT+09:30",
                UTCOffset = "UTC+09:30",
                JPName = "アデレード",
                ESName = "Adelaide",
                FRName = "Adelaide",
                KRName = "애들레이드"
            },
           
            new CustomeTimeZone {
                TimeZoneID = "Asia/Vladivostok",
                ChineseName = "符拉迪沃斯托克/海参崴",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "ウラジオストク",
                ESName = "Vladivostok / Vladivostok",
                FRName = "Vladivostok / Vladivostok",
                KRName = "블라디보스토크"
            },

           
            new CustomeTimeZone
            {
                TimeZoneID = "Pacific/Guam",
                ChineseName = "关岛",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "グアム",
                ESName = "Guam",
                FRName = "Guam",
                KRName = "괌"
            },
           

            new CustomeTimeZone {
                TimeZoneID = "Australia/Hobart",
                SupportDaylightTime = true,
                ChineseName = "霍巴特",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "ホバート",
                ESName = "Hobart",
                FRName = "Hobart",
                KRName = "호바트"
            },
            new CustomeTimeZone {
                TimeZoneID = "Australia/Sydney",
                SupportDaylightTime = true,
                ChineseName = "悉尼",
                Offset = "GMT+11:00",
                UTCOffset = "UTC+11:00",
                JPName = "シドニー",
                ESName = "Sydney",
                FRName = "Sydney",
                KRName = "시드니"
            },

             new CustomeTimeZone {
                TimeZoneID = "Asia/Magadan",
                ChineseName = "马加丹",
                Offset = "GMT+10:00",
                UTCOffset = "UTC+10:00",
                JPName = "マガダン",
                ESName = "Magadan",
                FRName = "Magadan",
                KRName = "마가 단"
            },
             new CustomeTimeZone {
                TimeZoneID = "Pacific/Noumea",
                ChineseName = "太平洋/努美阿",
                Offset = "GMT+11:00",
                UTCOffset = "UTC+11:00",
                JPName = "太平洋／ヌメア",
                ESName = "Pacífico/Noumea",
                FRName = "Pacifique/Nouméa",
                KRName = "태평양/누메아"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Fiji",
                SupportDaylightTime = true,
                ChineseName = "斐济",
                Offset = "GMT+12:00",
                UTCOffset = "UTC+12:00",
                JPName = "フィジー",
                ESName = "Fiji",
                FRName = "Fiji",
                KRName = "피지"
            },

            new CustomeTimeZone {
                TimeZoneID = "Pacific/Majuro",
                ChineseName = "马朱罗",
                Offset = "GMT+12:00",
                UTCOffset = "UTC+12:00",
                JPName = "マジュロ",
                ESName = "Majuro",
                FRName = "Majuro",
                KRName = "마주로"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Auckland",
                SupportDaylightTime = true,
                ChineseName = "奥克兰",
                Offset = "GMT+12:00",
                UTCOffset = "UTC+13:00",
                JPName = "オークランド",
                ESName = "Auckland",
                FRName = "Auckland",
                KRName = "오클랜드"
            },
            new CustomeTimeZone {
                TimeZoneID = "Pacific/Tongatapu",
                ChineseName = "东加塔布",
                Offset = "GMT+13:00",
                UTCOffset = "UTC+13:00",
                JPName = "トンガタプ島",
                ESName = "Este Gatab",
                FRName = "Est Gatab",
                KRName = "통가 타푸"
            },

        };
        }


    }



    /// <summary>
    /// Reports whether the named zone is observing daylight saving at the moment of the call. The
    /// Tzdb indexer throws DateTimeZoneNotFoundException for an unknown ID, and this method does
    /// not catch it. FromUnixTimeMilliseconds, given the same unknown ID, logs it and returns false
    /// instead.
    /// </summary>
    public static bool GetNowIsDst(string timeZoneId) {
        // The tzdb provider also resolves the alias IDs that the tz database links to canonical
        // zones. Asia/Calcutta from the first list and Asia/Kolkata from the second list therefore
        // both find a zone here.
        var timeZone = DateTimeZoneProviders.Tzdb[timeZoneId];
        // The instant comes from SystemClock.Instance, the real clock, so the answer depends on
        // when the call runs and cannot be pinned to a fixed moment. To ask about a specific
        // moment, use IsDaylightSavingTime with a DateTime or FromUnixTimeMilliseconds with a
        // timestamp.
        var now = SystemClock.Instance.GetCurrentInstant();
        // The ZoneInterval is the span between two offset transitions that contains the instant.
        // Its Savings equals the wall offset minus the standard offset. For America/New_York in
        // summer, the wall offset is -04:00 and the standard offset -05:00, so Savings is +01:00
        // and the result is true. In winter both offsets are -05:00, Savings is zero and the
        // result is false. A zone with no current saving rules, such as Asia/Shanghai, gives
        // false.
        var zoneInterval = timeZone.GetZoneInterval(now);

        // 判断当前是否处于夏令时状态
        return zoneInterval.Savings != Offset.Zero;
    }



    /// <summary>
    /// Despite its name, this method returns a bool: whether the moment given as Unix milliseconds
    /// falls in daylight saving in the named zone. The timestamp counts milliseconds from the Unix
    /// epoch in UTC, so 0 is the epoch itself and negative values are earlier instants. A value in
    /// seconds passed by mistake is read as milliseconds. For example, 1,700,000,000 then lands
    /// about 19.7 days after the epoch.
    /// </summary>
    public static bool FromUnixTimeMilliseconds(long timestamp, string timeZoneId) {
        // Instant.FromUnixTimeMilliseconds throws ArgumentOutOfRangeException for values beyond
        // the range an Instant can hold. That exception is not caught here, so it reaches the
        // caller instead of producing false.
        var instant = Instant.FromUnixTimeMilliseconds(timestamp);
        // GetZoneOrNull returns null for an ID the tzdb provider does not know, where the indexer
        // used in GetNowIsDst would throw.
        var timeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(timeZoneId);


        // For an unknown ID the method reports false, the same value as a valid zone in standard
        // time. Callers cannot tell a bad ID from a standard-time answer by the result alone; only
        // the debug log shows the difference.
        if (timeZone == null) {
            // The failing ID is appended to the debug message so the bad value can be found in the
            // log.
            NLogHelper.LogDebug("获取时区失败:" + timeZoneId);
            return false;
        }

        // InZone pairs the instant with the zone to give a ZonedDateTime. No gap or overlap
        // handling is needed here, because one instant maps to exactly one local time in any zone.
        var zone = instant.InZone(timeZone);

        // ZonedDateTime.IsDaylightSavingTime checks whether the Savings of the zone interval at
        // that instant is non-zero. This is the same test that GetNowIsDst and
        // IsDaylightSavingTime make by hand. For example, a timestamp of 0 with Asia/Tokyo gives
        // false, because that zone has no saving at that instant.
        return zone.IsDaylightSavingTime();
    }
    /// <summary>
    /// 判断给定的日期时间在指定时区是否处于夏令时。
    /// </summary>
    /// <param name="dateTime">日期时间（可以是 Unspecified、Utc 或 Local 类型）</param>
    /// <param name="timeZoneId">IANA 时区 ID（如 "America/New_York"）</param>
    /// <returns>如果是夏令时返回 true，否则返回 false</returns>
    /// <exception cref="ArgumentException">无效的时区 ID</exception>
    public static bool IsDaylightSavingTime(DateTime dateTime, string timeZoneId) {
        // The DateTime's Kind decides how it becomes an instant. A Utc value is used directly, a
        // Local value is read as wall time in the machine's default zone, and an Unspecified value
        // is read as wall time in the target zone with the lenient resolver. For an Unspecified
        // value in America/New_York, 02:30 on the spring-forward night does not exist, so it
        // shifts forward by the one-hour gap to 03:30. On the fall-back night, 01:30 occurs twice,
        // and the earlier occurrence is taken. Both cases therefore return true.
        try {
            // 获取目标时区信息
            var zone = DateTimeZoneProviders.Tzdb[timeZoneId];

            // 根据输入类型转换为 NodaTime.Instant
            Instant instant = dateTime.Kind switch {
                DateTimeKind.Utc => Instant.FromDateTimeUtc(dateTime),
                DateTimeKind.Local => ConvertLocalToInstant(dateTime),
                _ => ConvertUnspecifiedToInstant(dateTime, zone)
            };

            // 获取该时间点的本地化时区信息
            var zoneInterval = zone.GetZoneInterval(instant);

            // 检查是否处于夏令时（Savings 不为 0 表示夏令时）
            return zoneInterval.Savings != Offset.Zero;
        } catch (DateTimeZoneNotFoundException) {
            // Only an unknown ID from the Tzdb indexer is turned into ArgumentException, with the
            // ID in the message. Callers here catch ArgumentException, while GetNowIsDst and
            // GetDaylightSavingInfo surface DateTimeZoneNotFoundException directly. Other
            // exceptions pass through unchanged. A Local DateTime that falls in a gap or overlap
            // of the machine's zone makes InZoneStrictly throw SkippedTimeException or
            // AmbiguousTimeException, and these reach the caller.
            throw new ArgumentException($"无效的时区ID: {timeZoneId}");
        }
    }
    // 将本地时间转换为 NodaTime.Instant
    private static Instant ConvertLocalToInstant(DateTime localDateTime) {
        // 使用系统默认时区进行转换
        var systemZone = DateTimeZoneProviders.Bcl.GetSystemDefault();

        // 转换为 LocalDateTime 后应用时区
        return LocalDateTime.FromDateTime(localDateTime)
            .InZoneStrictly(systemZone)
            .ToInstant();
    }

    // 处理 Unspecified 类型，视为目标时区的本地时间
    private static Instant ConvertUnspecifiedToInstant(
        DateTime dateTime,
        DateTimeZone targetZone)
        => LocalDateTime.FromDateTime(dateTime)
            .InZone(targetZone, Resolvers.LenientResolver)
            .ToInstant();


    /// <summary>
    /// 获取指定时间点的夏令时详细信息。
    /// </summary>
    /// <param name="dateTime">日期时间（支持 Utc/Local/Unspecified）</param>
    /// <param name="timeZoneId">IANA 时区 ID</param>
    /// <returns>夏令时信息 DTO</returns>
    public static DaylightSavingInfo GetDaylightSavingInfo(DateTime dateTime, string timeZoneId) {
        // The Tzdb indexer sits outside any try, so an unknown ID escapes as
        // DateTimeZoneNotFoundException rather than ArgumentException. The input becomes an
        // instant through ConvertToInstant, which uses the same Kind dispatch as
        // IsDaylightSavingTime. A Local value is read in the machine's zone, not the target zone.
        // For example, a Local 12:00 on a machine at UTC+08:00 is 04:00 UTC, and its interval is
        // looked up for that instant. For a zone whose interval has no start or end, such as
        // Etc/UTC, NodaTime's ZoneInterval.Start and End throw InvalidOperationException.
        var zone = DateTimeZoneProviders.Tzdb[timeZoneId];

        // 转换输入时间为 NodaTime.Instant
        var instant = ConvertToInstant(dateTime, zone);

        // 获取该时间点的时区规则
        var interval = zone.GetZoneInterval(instant);

        // 提取夏令时详细信息
        return new DaylightSavingInfo(
            IsDst: interval.Savings != Offset.Zero,
            Name: interval.Name,
            Start: interval.Start.InZone(zone).ToDateTimeUnspecified(),
            End: interval.End.InZone(zone).ToDateTimeUnspecified(),
            StandardOffset: interval.StandardOffset,
            TotalOffset: interval.WallOffset
        );
    }

    // 统一时间转换逻辑
    private static Instant ConvertToInstant(DateTime dateTime, DateTimeZone zone)
        => dateTime.Kind switch {
            DateTimeKind.Utc => Instant.FromDateTimeUtc(dateTime),
            DateTimeKind.Local => ConvertLocalToInstant(dateTime),
            _ => ConvertUnspecifiedToInstant(dateTime, zone)
        };

    /// <summary>
    /// Holds the result of GetDaylightSavingInfo. IsDst is true when Savings is non-zero, and Name
    /// is the interval's name from tzdb. Start and End are the interval bounds as wall times in the
    /// zone, with Kind Unspecified. TotalOffset is the wall offset, which equals StandardOffset
    /// plus the saving. For America/New_York in summer, StandardOffset is -05:00 and TotalOffset is
    /// -04:00. Start reads 03:00. End is exclusive and is rendered with the next interval's offset,
    /// so it reads 01:00, although that instant was 02:00 daylight time. As a positional record, it
    /// compares by value.
    /// </summary>
    public record DaylightSavingInfo(
        bool IsDst,
        string Name,
        DateTime Start,
        DateTime End,
        Offset StandardOffset,
        Offset TotalOffset
    );

    /// <summary>
    /// Builds offset text such as "GMT+08:00" from the zone's standard offset at the current
    /// moment, with prefix placed in front. The standard offset leaves daylight saving out.
    /// America/New_York with prefix "UTC" therefore gives "UTC-05:00" in summer as well as winter,
    /// matching the fixed style of the Offset and UTCOffset fields. The offset actually on the
    /// clocks is the interval's WallOffset, which this method does not use. oldOffset matters only
    /// when the ID cannot be resolved.
    /// </summary>
    public static string GetOffset(string timeZoneId, string prefix, string oldOffset) {

        // GetZoneOrNull keeps an unknown ID from throwing, so the method can fall back instead of
        // failing.
        var zone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(timeZoneId);

        // Without a zone, the caller's oldOffset comes back unchanged, so the existing text stays
        // in place rather than becoming empty. The ID goes to the debug log first.
        if (zone == null) {
            NLogHelper.LogDebug("获取时区失败:" + timeZoneId);
            return oldOffset;
        }
        // The real clock is read here, so the standard offset in force now is the one returned.
        // For a zone whose standard offset changed during its history, only the current value
        // appears.
        var now = SystemClock.Instance.GetCurrentInstant();
        // The interval containing now supplies the offsets. Only its StandardOffset is used below;
        // its Savings and WallOffset are ignored.
        var zoneInterval = zone.GetZoneInterval(now);

        // StandardOffset excludes any saving. For Europe/London it stays +00:00 in summer, when
        // WallOffset would be +01:00. Zones with half- or quarter-hour offsets keep their minutes:
        // Asia/Kathmandu gives +05:45 and America/St_Johns gives -03:30.
        var currentOffset = zoneInterval.StandardOffset;

        // In NodaTime offset patterns, HH is the hour part padded to two digits and mm the minute
        // part. Combined with the sign specifier added below, they give text such as "+05:45" or
        // "-11:00".
        var format = "HH:mm";
        // The leading + in the pattern makes NodaTime always print a sign: + for zero or positive
        // offsets and - for negative ones. Etc/UTC with prefix "GMT" therefore gives "GMT+00:00",
        // and Pacific/Midway gives "GMT-11:00". A null format provider makes NodaTime use the
        // current culture's formatting information.
        return prefix + currentOffset.ToString(@"+" + format, null);
    }

    /// <summary>
    /// Maps a platform string to the DeviceTimeZoneType that GetTimeZoneList uses when it falls
    /// back to a hard-coded list. The result is Android5 only for an exact, case-sensitive match in
    /// android51List. Any other input yields Android11, whether it is in android11List or in
    /// neither list. Win and QT are never returned here.
    /// </summary>
    public static DeviceTimeZoneType GetDeviceTimeZoneType(string plateform) {
        // Checked first, so a string present in both lists resolves to Android5.
        // List<string>.Contains accepts a null argument and simply finds no match, so a null
        // plateform does not throw here.
        if (android51List.Contains(plateform)) {
            return DeviceTimeZoneType.Android5;
        }
        // Uses the same ordinal, case-sensitive Contains, so only the exact spellings stored in
        // android11List match here.
        if (android11List.Contains(plateform)) {
            return DeviceTimeZoneType.Android11;
        }

        // Any platform string found in neither list, including null, ends here as Android11.
        // Passed to GetTimeZoneList, that value selects the second hard-coded list, which
        // therefore serves every unrecognized platform.
        return DeviceTimeZoneType.Android11;

    }

}
