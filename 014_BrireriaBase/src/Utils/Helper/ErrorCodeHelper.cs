/*
 * Turns numeric or text error codes from upgrade checks and from the player into display strings
 * fetched by key from ResourceDictionaryManager. Each method is one switch on the exact code text
 * or number. Many upgrade codes share a key and append a colon plus the code, which keeps the code
 * visible in the shared message. Codes that match no case fall back differently in each method:
 * the upgrade method tries substring rules and then the request value, the pre-check method
 * returns an empty string, and the player method returns a fixed literal.
 */
using System;
using System.Linq;

namespace Brireria.Base.Utils.Helper
{
    public static class ErrorCodeHelper
    {

        /// <summary>
        /// 升级自检时和升级时的错误码转换
        /// </summary>
        public static string UpgradeCheckErrorCodeConversion(int request, string str = "")
        {
            // Matching on str is exact and case-sensitive, and request is read only when no case
            // or substring rule matches. A null str goes to default, where str.Contains throws
            // NullReferenceException.
            switch (str)
            {
                // 1003 and 1022 map to the same key here, but in UpgradeFCheckErrorCodeConversion
                // 1003 maps to a different one.
                case "1003":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip11");
                case "1004":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip10") + ":1004";
                case "1005":
                    // Codes that share TX_UpgradeTip8 keep their code as a suffix, e.g. 1010 gives
                    // that text followed by :1010. By contrast, 1003, 1009, 1013, 1019, 1020 and
                    // 1022 return the bare text.
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1005";
                case "1009":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip5");
                case "1010":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1010";
                case "1011":
                    // 1011 is returned as the plain code text, with no resource lookup.
                    return "1011";
                case "1012":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1012";
                case "1013":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip13");
                case "1014":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1014";
                case "1015":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1015";
                case "1016":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1016";
                case "1017":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip8") + ":1017";
                case "1018":
                    // 1018 uses the same key as 1009 but, unlike it, appends its code.
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip5") + ":1018";
                case "1019":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip12");
                case "1020":
                    // 1020 uses the network error key rather than an upgrade tip key.
                    return ResourceDictionaryManager.GetResource("Error_NetWork");
                case "1022":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip11");
                // The listed codes from 1 through 61, other than 60, share TX_UpgradeTip7 and
                // append the code, e.g. "6" gives that text plus :6. Unlisted ones such as "2"
                // fall to default.
                case "1":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":1";
                case "4":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":4";
                case "5":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":5";
                case "6":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":6";
                case "7":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":7";
                case "8":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":8";
                case "9":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":9";
                case "10":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":10";
                case "11":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":11";
                case "12":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":12";
                case "51":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":51";
                case "52":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":52";
                // 60 is the only code in this group that returns its text without a suffix.
                case "60":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip6");
                case "61":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip7") + ":61";
                // Whole-message texts are matched verbatim, so any difference in wording or case
                // falls through to the substring rules below.
                case "app version is invalid":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text4");
                case "os version is invalid":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text4");
                case "no description in package":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text1");
                case "only can be one FPGA package":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text2");
                case "not supported product":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text2");
                case "not supported platform":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text2");
                case "no package":
                    return ResourceDictionaryManager.GetResource("UploadFail_Text1");
                default:
                    // These checks match the phrase anywhere in str, so surrounding text is
                    // accepted. The lower-or-same check runs first, so a message containing both
                    // phrases gets UploadFail_Text3.
                    if (str.Contains("is lower or same current"))
                    {
                        return ResourceDictionaryManager.GetResource("UploadFail_Text3");
                    }
                    if (str.Contains("not supported package type:"))
                    {
                        return ResourceDictionaryManager.GetResource("UploadFail_Text2");
                    }
                    // Only at this point does request decide the result: -2 gives the NotFtp text,
                    // and any value other than -2 or -1 returns str unchanged, e.g. request 0 with
                    // str "1021" returns "1021".
                    switch (request)
                    {
                        case -2:
                            return ResourceDictionaryManager.GetResource("NotFtp");
                        case -1:
                            // -1 yields an empty string even when str holds text that matched no
                            // rule.
                            return "";
                        default:
                            return str;
                    }
            }
        }

        /// <summary>
        /// 升级前自检时的错误码转换
        /// </summary>
        public static string UpgradeFCheckErrorCodeConversion(int re, string str = "")
        {
            // Only the six listed codes give text, three of them (1001, 1002, 1006) sharing
            // TX_UpgradeTip1, and no code is appended. Any other str, including the default empty
            // one, returns an empty string. A null str also ends in an empty string, because no
            // Contains call is made here.
            switch (str)
            {
                case "1001":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip1");
                case "1002":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip1");
                case "1003":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip2");
                case "1006":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip1");
                case "1007":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip3");
                case "1008":
                    return ResourceDictionaryManager.GetResource("TX_UpgradeTip4");
                default:
                    return "";
            }
        }

        /// <summary>
        /// 播放端初始错误码;
        /// </summary>
        public static string getCheckErrorOriginal(int i)
        {
            string errorMessage;
            // The listed negatives map to PlayErrorInfo plus the code's absolute value, e.g. -7
            // reads PlayErrorInfo7. -17 to -19 are not listed and fall to default.
            switch (i)
            {
                case -1:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo1");
                    break;
                case -2:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo2");
                    break;
                case -3:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo3");
                    break;
                case -4:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo4");
                    break;
                case -5:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo5");
                    break;
                case -6:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo6");
                    break;
                case -7:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo7");
                    break;
                case -8:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo8");
                    break;
                case -9:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo9");
                    break;
                case -10:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo10");
                    break;
                case -11:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo11");
                    break;
                case -12:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo12");
                    break;
                case -13:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo13");
                    break;
                case -14:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo14");
                    break;
                case -15:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo15");
                    break;
                case -16:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo16");
                    break;
                case -20:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo20");
                    break;
                case -21:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo21");
                    break;
                case -22:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo22");
                    break;
                case -23:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo23");
                    break;
                case -24:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo24");
                    break;
                case -25:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo25");
                    break;
                case -26:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo26");
                    break;
                // 512 is the only positive code with its own text.
                case 512:
                    errorMessage = ResourceDictionaryManager.GetResource("PlayErrorInfo512");
                    break;
                default:
                    // Unmatched codes, including 0, get a fixed literal instead of a looked-up
                    // resource, so this text does not change with the loaded dictionary.
                    errorMessage = "无效的错误码";
                    break;
            }

            return errorMessage;
        }
    }
}
