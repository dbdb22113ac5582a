// 替身：ExcelExport 导出库。询问文件名后在后台线程把表格写成 .xlsx（经 MiniExcel）。
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using MiniExcelLibs;

namespace ExcelExport
{
    public static class ExcelHelper
    {
        public static readonly XlsxWriter xlxs = new XlsxWriter();
    }

    public class XlsxWriter
    {
        /// <summary>
        /// 选择保存位置，后台写入；取消时不写
        /// </summary>
        public Task SaveFileAsyn(DataTable table)
        {
            string fileName;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Excel文件|*.xlsx";
                dialog.FileName = (string.IsNullOrEmpty(table.TableName) ? "导出" : table.TableName) + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx";
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return Task.CompletedTask;
                }
                fileName = dialog.FileName;
            }
            return Task.Run(() => MiniExcel.SaveAs(fileName, table, overwriteFile: true));
        }
    }
}
