using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace ManageExcel.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void LoadExcelReadsXlsAndXlsx()
        {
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
            Assert.Throws<FileNotFoundException>(() => Utils.LoadExcel(Path.Combine(Path.GetTempPath(), "nao-existe.xlsx")));
            Assert.Null(Utils.LoadExcel((Stream)null));
            Assert.Null(Utils.LoadExcel(new MemoryStream()));
        }
    }
}
