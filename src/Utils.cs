/*
 * Helpers that load workbooks with NPOI and refill an existing .xlsx template. FillExcel keeps row
 * 0 of the first sheet and removes the rows below it. It writes each inner list as a row from row
 * 1 through PretyXLS2007 and returns the file's bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ManageExcel
{
    public static class Utils
    {
        public static byte[] FillExcel(List<List<object>> info, Stream file)
        {
            var xssWb = new XSSFWorkbook(file);
            var printer = new PretyXLS2007(xssWb);

            // Starts at 1 so row 0, the template header, is kept.
            for (var r = 1; r <= printer.sheet.LastRowNum; r++)
            {

                var row = printer.sheet.GetRow(r);
                if (row != null) printer.sheet.RemoveRow(row);
            }

            var index = 1;

            foreach (var list in info)
            {
                var listCells = new List<ManageExcel.PretyXLS2007.Cell>();
                    //reset every row the cell list

                foreach (var obj in list)
                {
                    // Each object must be non-null for ToString; every cell spans one column and
                    // has no fill, because GetCellStyte skips the fill for the Automatic index.
                    listCells.Add(new ManageExcel.PretyXLS2007.Cell(obj.ToString(), 1, IndexedColors.Automatic.Index,
                        HorizontalAlignment.Center));
                }
                // The index is given explicitly so data starts at row 1 under the header, at
                // column 0 with font size 10.
                printer.AddRow(listCells.ToArray(), 10, 0, index);
                index++;
            }

            return printer.AsByteArray();
        }

        public static IWorkbook LoadExcel(string excelPath)
        {
            if (!File.Exists(excelPath))
            {
                throw new System.IO.FileNotFoundException();
            }
            using (FileStream file = File.OpenRead(excelPath))
            {
                return WorkbookFactory.Create(file);
            }
        }

        public static IWorkbook LoadExcel(Stream stream)
        {
            // A null or empty stream returns null instead of throwing; reading Length needs a
            // seekable stream.
            if (stream == null || stream.Length <= 0)
            {
                return null;
            }
            // The caller's stream is disposed once the workbook is read, so it cannot be reused.
            using (stream)
            {
                return WorkbookFactory.Create(stream);
            }
        }
    }
}
