/*
 * Tests the Utils helpers: FillExcel, which takes row values and template file bytes and returns
 * new workbook bytes, and LoadExcel, which opens workbooks by path or from a stream. Templates are
 * built in memory with NPOI and written out before being passed in.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace ManageExcel.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void FillExcelReplacesTheDataRowsUnderTheHeader()
        {
            // The template has a header row and three old data rows.
            var template = new XSSFWorkbook();
            var sheet = template.CreateSheet("Dados");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Nome");
            for (var r = 1; r <= 3; r++)
                sheet.CreateRow(r).CreateCell(0).SetCellValue("velho" + r);
            var file = new MemoryStream();
            template.Write(file);

            var rows = new List<List<object>> { new List<object> { "Ana", 7 }, new List<object> { "Rui", 2.5 } };
            // With two value rows, the header is expected to stay, rows 1 and 2 to be overwritten
            // and old row 3 to be removed, so LastRowNum is 2. Numbers stay numeric and are
            // centred.
            var result = new XSSFWorkbook(new MemoryStream(Utils.FillExcel(rows, new MemoryStream(file.ToArray())))).GetSheetAt(0);

            Assert.Equal("Nome", result.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("Ana", result.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal(7, result.GetRow(1).GetCell(1).NumericCellValue);
            Assert.Equal(HorizontalAlignment.Center, result.GetRow(1).GetCell(1).CellStyle.Alignment);
            Assert.Equal(2.5, result.GetRow(2).GetCell(1).NumericCellValue);
            Assert.Equal(2, result.LastRowNum);
            Assert.Equal(0, result.NumMergedRegions);
        }

        [Fact]
        public void LoadExcelReadsXlsAndXlsx()
        {
            // The .xls case goes through a temp file by path, while the .xlsx case is read from a
            // stream.
            var xls = Path.GetTempFileName();
            var old = new HSSFWorkbook();
            old.CreateSheet("velha").CreateRow(0).CreateCell(0).SetCellValue("xls");
            using (var file = File.Create(xls)) old.Write(file);

            var xlsx = new XSSFWorkbook();
            xlsx.CreateSheet("nova").CreateRow(0).CreateCell(0).SetCellValue("xlsx");
            var bytes = new MemoryStream();
            xlsx.Write(bytes);

            Assert.Equal("xls", Utils.LoadExcel(xls).GetSheet("velha").GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("xlsx", Utils.LoadExcel(new MemoryStream(bytes.ToArray())).GetSheet("nova").GetRow(0).GetCell(0).StringCellValue);
            File.Delete(xls);
        }

        [Fact]
        public void LoadExcelRejectsMissingPathAndEmptyStream()
        {
            // A missing path is expected to throw, while a null or empty stream is expected to
            // return null instead of throwing.
            Assert.Throws<FileNotFoundException>(() => Utils.LoadExcel(Path.Combine(Path.GetTempPath(), "nao-existe.xlsx")));
            Assert.Null(Utils.LoadExcel((Stream)null));
            Assert.Null(Utils.LoadExcel(new MemoryStream()));
        }
    }
}
