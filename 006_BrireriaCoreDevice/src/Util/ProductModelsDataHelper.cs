/*
 * Loads the product model list from ProductModels.json in the startup Config folder, caches it in
 * a static list, and filters it into the models shown in the UI. GetProductModelDataList gets the
 * data from GetProductModelsDataList, then keeps only entries whose SmallModelName appears in a
 * hard-coded display list for the chosen language. ProductModelData holds one model's
 * specification as strings, with placeholder defaults for fields the JSON omits.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;
using System.IO;

namespace Brireria.Core.Device.Util
{
    /// <summary>
    /// 产品型号数据helper
    /// </summary>
    public static class ProductModelsDataHelper
    {
        /// <summary>
        /// Resolved once when the class is first used; the file itself is read only on a load
        /// attempt, not here.
        /// </summary>
        private static readonly string ProductModelsPath = CommonFolderHelper.GetStartupPath("ProductModels.json", "Config");
        /// <summary>
        /// A cache shared by all callers. An empty list means not yet loaded, so the file is read
        /// again on the next call.
        /// </summary>
        private static List<ProductModelData> _productModelSpecificationDataList = new List<ProductModelData>();

        /// <summary>
        /// 数据锁
        /// </summary>
        private static readonly object _dataLock = new object();

        /// <summary>
        /// 获取界面上用于显示的型号列表
        /// </summary>
        public static List<ProductModelData> GetProductModelDataList(bool isZh = true)
        {
            // The two branches hold different model sets. The non-Chinese list has TB10Plus and
            // TB20Plus, which the Chinese list lacks, and omits several others; for example, TB40
            // appears only when isZh is true.
            List<string> displayProductModelList = new List<string>();
            if (isZh)
            {
                displayProductModelList = new List<string>
                {
                    "JT50Plus",
                    "JT200",
                    "TB10",
                    "TB20",
                    "TB30",
                    "TB40",
                    "TB50",
                    "TB60",
                    "LCB4K",
                    "TCC160",
                    "TU15",
                    "TU15Pro",
                    "TU20",
                    "TU20Pro",
                    "TU40Pro",
                    "TU4K",
                    "TU4KPro"
                };
            }
            else
            {
                displayProductModelList = new List<string>
                {
                    "TB10Plus",
                    "TB20Plus",
                    "TB30",
                    "TB50",
                    "TB60",
                    "LCB4K",
                    "TCC160",
                    "TU15Pro",
                    "TU20Pro",
                    "TU4KPro"
                };
            }

            // The order follows the JSON file, not the display list. Names in the display list
            // with no matching entry are simply absent.
            return GetProductModelsDataList().Where(x => displayProductModelList.Contains(x.SmallModelName)).ToList();
        }

        /// <summary>
        /// 获取产品型号
        /// </summary>
        public static List<ProductModelData> GetProductModelsDataList()
        {
            //判断json是否为空,为空或者对象为空字符串；直接获取
            if (_productModelSpecificationDataList == null || _productModelSpecificationDataList.Count == 0)
            {
                // If the file is missing, the empty string deserializes to null. The cache is then
                // set to an empty list, and the file is checked again on the next call.
                string json = "";
                if (File.Exists(ProductModelsPath))
                {
                    using (FileStream fileStream = new FileStream(ProductModelsPath, FileMode.Open, FileAccess.Read))
                    {
                        StreamReader streamReader = new StreamReader(fileStream);
                        json = streamReader.ReadToEnd();
                        streamReader.Close();
                    }
                }

                lock (_dataLock)
                {
                    _productModelSpecificationDataList = JsonConvert.DeserializeObject<List<ProductModelData>>(json) ?? new List<ProductModelData>();
                }
            }

            // This null check is only a fallback: the field starts non-null and every assignment
            // applies ?? with a new list.
            return _productModelSpecificationDataList ?? new List<ProductModelData>();
        }
    }

    /// <summary>
    /// 产品型号数据
    /// </summary>
    public class ProductModelData
    {
        /// <summary>
        /// 小型号(展示型号)
        /// </summary>
        public string SmallModelName { get; set; } = "-";
        /// <summary>
        /// 终端型号
        /// </summary>
        public string TerminalName { get; set; } = "-";
        /// <summary>
        /// 型号
        /// </summary>
        public string ModelName { get; set; } = "-";
        /// <summary>
        /// 产品型号名称
        /// </summary>
        public string ProductName { get; set; } = "-";
        /// <summary>
        /// 圆角半径
        /// </summary>
        public string Radius { get; set; } = "-";
        /// <summary>
        /// 灰度等级
        /// </summary>
        public string GrayLevel { get; set; } = "-";
        /// <summary>
        /// 最大宽度
        /// </summary>
        public string MaxWidth { get; set; } = "0";
        /// <summary>
        /// 最大宽度V2
        /// </summary>
        public string MaxWidthV2 { get; set; } = "0";
        /// <summary>
        /// 最大高度
        /// </summary>
        public string MaxHeight { get; set; } = "0";
        /// <summary>
        /// 通信距离
        /// </summary>
        public string Communication { get; set; } = "-";
        /// <summary>
        /// 内存容量
        /// </summary>
        public string Capacity { get; set; } = "-";

        public override string ToString()
        {
            // Returns ModelName, which defaults to "-" when the JSON omits it.
            return this.ModelName.ToString();
        }
    }
}
