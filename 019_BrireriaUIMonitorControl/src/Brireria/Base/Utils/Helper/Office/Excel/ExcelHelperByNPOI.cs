using System.ComponentModel;
using System.IO;
using System.Reflection;
using NPOI.XSSF.UserModel;

namespace Brireria.Base.Utils.Helper.Office.Excel
{
    /// <summary>
    /// 基于 NPOI 的 Excel 导出
    /// </summary>
    public static class ExcelHelperByNPOI
    {
        /// <summary>
        /// 导出为 xlsx：首行为表头（属性的 Description 作为语言资源键查找，无 Description 时用属性名），之后每项一行
        /// </summary>
        /// <param name="items">数据</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="sheetName">工作表名称，为空时用 Sheet1</param>
        public static void ExportXlsx<T>(IEnumerable<T> items, string filePath, string sheetName)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet(string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName);
            var header = sheet.CreateRow(0);
            for (int i = 0; i < properties.Length; i++)
            {
                var description = properties[i].GetCustomAttribute<DescriptionAttribute>()?.Description;
                header.CreateCell(i).SetCellValue(description == null ? properties[i].Name : ResourceDictionaryManager.GetResource(description));
            }

            int rowIndex = 1;
            foreach (var item in items)
            {
                var row = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < properties.Length; i++)
                {
                    row.CreateCell(i).SetCellValue(properties[i].GetValue(item)?.ToString() ?? string.Empty);
                }
            }

            using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            workbook.Write(stream);
        }
    }
}
