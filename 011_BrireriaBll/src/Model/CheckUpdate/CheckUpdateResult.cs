/*
 * Data model for an update-check response read from JSON, plus the logic that decides whether the
 * described release should be offered. HasNewVersion compares the numeric version code inside
 * AnnexesDescription with the running app's code. IsUpdateAvailable adds a check of the minimum OS
 * version. UGDescription picks release notes for the current app language.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;

namespace Brireria.Bll.Model.CheckUpdate
{
    public class CheckUpdateResult
    {
        [JsonProperty("productType")]
        public string ProductType { get; set; }
        [JsonProperty("productModel")]
        public string ProductModel { get; set; }
        [JsonProperty("productVersion")]
        public string ProductVersion { get; set; }
        [JsonProperty("upgradeDescription")]
        public UGDescription UpgradeDescription { get; set; }
        [JsonProperty("md5")]
        public string Md5 { get; set; }
        [JsonProperty("size")]
        public string Size { get; set; }
        [JsonProperty("downloadAddress")]
        public string DownloadAddress { get; set; }
        [JsonProperty("annexesDescription")]
        public AnnexesDescription AnnexesDescription { get; set; }

        /// <summary>
        /// 该版本是否为最新版本
        /// </summary>
        /// <param name="currentVersionCode"></param>
        /// <returns></returns>
        public bool HasNewVersion(long? currentVersionCode)
        {
            // Without annex data there is no version code to compare, so the release is never
            // reported as newer.
            if (AnnexesDescription == null)
            {
                return false;
            }
            // A missing or non-positive caller value falls back to the app's own configured
            // version code; for example, null with a configured code of 104 compares against 104.
            currentVersionCode = (currentVersionCode == null || currentVersionCode <=0) ? CommonAppConfig.VersionCode : currentVersionCode;
            // The string code is parsed as a 64-bit integer: "105" against 104 gives true and
            // "104" gives false. A null string becomes 0, and a non-numeric one throws
            // FormatException.
            return Convert.ToInt64(AnnexesDescription.VersionCode) > currentVersionCode;
        }
        public static int ErrorCodeConfigNull = 1;

        /// <summary>
        /// 判断该版本是否可以更新
        /// </summary>
        /// <param name="currentVersionCode">该程序的版本号码</param>
        /// <returns></returns>
        public bool IsUpdateAvailable(long? currentVersionCode = null)
        {
            // The && short-circuits, so MinOsVer is read only after HasNewVersion has confirmed
            // AnnexesDescription is not null.
            return this.HasNewVersion(currentVersionCode) &&
                   SystemVersionHelper.MeetsMinOsVersion(AnnexesDescription.MinOsVer);
        }



    }
    public class UGDescription
    {
        [JsonProperty("zh")]
        public string ZhDesc { get; set; }
        [JsonProperty("en")]
        public string EnDesc { get; set; }
        [JsonProperty("jp")]
        public string JpDesc { get; set; }
        [JsonProperty("es")]
        public string EsDesc { get; set; }
        [JsonProperty("kp")]
        public string KpDesc { get; set; }
        [JsonProperty("fr")]
        public string FrDesc { get; set; }


        public string GetDescriptionString()
        {
            string descriptionString = "";
            // The Korean language case reads the "kp" field. English and any language not listed
            // fall through to the English text, which is null when absent from the JSON.
            switch (CommonAppConfig.AppCurrentLanguage)
            {
                case LanguageType.ZH:
                    descriptionString = ZhDesc;
                    break;
                case LanguageType.JP:
                    descriptionString = JpDesc;
                    break;
                case LanguageType.ES:
                    descriptionString = EsDesc;
                    break;
                case LanguageType.KO:

                    descriptionString = KpDesc;
                    break;
                case LanguageType.FR:
                    descriptionString = FrDesc;
                    break;
                default:
                    //英文
                    descriptionString = EnDesc;
                    break;

            }

            return descriptionString;
        }

    }
    public class AnnexesDescription
    {
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("version")]
        public string VersionName { get; set; }
        [JsonProperty("versionCode")]
        public string VersionCode { get; set; }
        /// <summary>
        /// 改版本支持的最小系统版本号
        /// </summary>
        [JsonProperty("minOsVer")]
        public string MinOsVer { get; set; }
    }

    public class UpdateConfig
    {
        [JsonProperty("updateUrl")]
        public string UpdateUrl { get; set; }
        [JsonProperty("checkCycle")]
        public int? CheckCycle { get; set; }
    }
}
