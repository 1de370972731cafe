/*
 * Loads per-product version and feature-support data from ProductVersionAndSupport.json via
 * FileManager.ObjectFromFileByBase64 and caches it in a static dictionary. The second overload
 * resolves one entry by trying the product name, then the mode name, then the "Def" entry. The
 * mode name may be rewritten before lookup for some product families.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;

namespace Brireria.Core.Device.Util
{
    /// <summary>
    /// 产品型号数据helper
    /// </summary>
    public static class ProductVersionAndSupportDataHelper
    {
        private static readonly string ProductModelsPath = CommonFolderHelper.GetStartupPath("ProductVersionAndSupport.json", "Config");
        private static Dictionary<string, ProductInfoData> _productInfoDataDic = new Dictionary<string, ProductInfoData>();

        public static object dataLock = new object();

        /// <summary>
        /// 获取产品支持型号对应的版本和配置
        /// </summary>
        public static Dictionary<string, ProductInfoData> GetProductInfoData()
        {
            //判断json是否为空,为空或者对象为空字符串；直接获取
            if (_productInfoDataDic == null || _productInfoDataDic.Count == 0)
            {
                lock (dataLock)
                {
                    // A failed or empty read gives an empty dictionary. That keeps the cache
                    // empty, so the next call reads the file again.
                    _productInfoDataDic = FileManager.ObjectFromFileByBase64<Dictionary<string, ProductInfoData>>(ProductModelsPath) ?? new Dictionary<string, ProductInfoData>();
                }
            }

            return _productInfoDataDic;
        }

        /// <summary>
        /// 获取产品支持型号对应的版本和配置
        /// </summary>
        public static ProductInfoData GetProductInfoData(string modeName, string productName)
        {
            // Product names starting with TU4 or TV4, in any case, use the mode key TU40. For
            // example, productName "TU4KPro" with modeName "TU4K" is tried as "TU4KPro" first,
            // then "TU40".
            if (productName.StartsWith("TU4", StringComparison.OrdinalIgnoreCase) || productName.StartsWith("TV4", StringComparison.OrdinalIgnoreCase))
            {
                //处理TU40的特殊情况
                modeName = "TU40";
            }
            //判断json是否为空,为空或者对象为空字符串；直接获取
            var productInfoDataDic = GetProductInfoData();
            // GetProductInfoData never returns null, so this is only a guard.
            productInfoDataDic ??= new Dictionary<string, ProductInfoData>();

            ProductInfoData productInfoData = null;
            if (productInfoDataDic.ContainsKey(productName))
            {
                productInfoData = productInfoDataDic[productName];
            }

            if (productInfoData == null)
            {
                if (productInfoDataDic.ContainsKey(modeName))
                {
                    productInfoData = productInfoDataDic[modeName];
                }
            }

            // The file must contain a "Def" key. The indexer throws KeyNotFoundException when
            // neither name matched and no default exists, including when the cache is empty.
            if (productInfoData == null)
            {
                //默认值
                productInfoData = productInfoDataDic["Def"];
            }

            return productInfoData;
        }
    }

    /// <summary>
    /// 产品型号数据
    /// </summary>
    public class ProductInfoData
    {
        /// <summary>
        /// 版本信息
        /// </summary>
        [JsonProperty("version")]
        public FirmwareVersionInfo Version { get; set; }
        /// <summary>
        /// 功能支持
        /// </summary>
        [JsonProperty("supportConfig")]
        public SupportedFunctionConfig SupportConfig { get; set; }
    }

}
