/*
 * Tests PretyXLS2007 by building workbooks through its API and reading the bytes back with NPOI's
 * XSSFWorkbook, so each assertion checks what a reader of the saved file would see. Most tests
 * start from WithSheet, which gives AddRow a current sheet named "S" to write into. The DataTable
 * tests start from a bare workbook, because AddSheets and AddShet make their own sheets. Every
 * check depends on the AsByteArray round trip keeping values, styles, merges, widths and cached
 * formula results.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using Cell = ManageExcel.PretyXLS2007.Cell;

namespace ManageExcel.Tests
{
    public class PretyXLS2007Tests
    {
        /// <summary>
        /// The Automatic colour index is what the tests pass for a cell with no colour. Cells built
        /// with it are expected to come back with FillPattern.NoFill and no border.
        /// </summary>
        private static readonly short Auto = IndexedColors.Automatic.Index;

        /// <summary>
        /// Each call serializes the workbook as it stands and parses it into a separate workbook,
        /// so later changes to excel do not show in an earlier result.
        /// </summary>
        private static XSSFWorkbook Read(PretyXLS2007 excel)
        {
            return new XSSFWorkbook(new MemoryStream(excel.AsByteArray()));
        }

        /// <summary>
        /// Names the sheet "S" so that SheetsFromCellListsStartAtTheirRows can look it up by name
        /// after more sheets are added.
        /// </summary>
        private static PretyXLS2007 WithSheet()
        {
            var excel = new PretyXLS2007();
            excel.CreatSingleShet("S");
            return excel;
        }

        [Fact]
        public void NewWorkbookHasCreatorAndSafeSheetName()
        {
            var excel = WithSheet();
            // The name holds characters that Excel forbids in sheet names. The test expects them
            // all stripped, leaving "abcdefgh" at index 1, after "S".
            excel.CreatSingleShet("a*b:c/d?e]f[g\\h");

            var wb = Read(excel);
            Assert.Equal("Exemplo-Sistemas", wb.GetProperties().CoreProperties.Creator);
            Assert.Equal("abcdefgh", wb.GetSheetAt(1).SheetName);
        }

        [Fact]
        public void AddRowAppendsStyledRows()
        {
            var excel = WithSheet();
            // The cell's own size of 14 is expected to win over the row's 10. This coloured cell
            // gets a solid fill and a thin border.
            excel.AddRow(new[] { new Cell("a", 1, IndexedColors.Yellow.Index, HorizontalAlignment.Center, 14, true) }, 10, 0);
            // No row number is given, so the row is appended as row index 1. The column argument 2
            // puts "b" in column C. The uncoloured cell takes the row size 12, no fill, no border
            // and its own "0.000" format.
            excel.AddRow(new[] { new Cell("b", 1, Auto, HorizontalAlignment.Right, "0.000") }, 12, 2);

            var sheet = Read(excel).GetSheetAt(0);
            var first = sheet.GetRow(0).GetCell(0);
            Assert.Equal("a", first.StringCellValue);
            Assert.Equal(IndexedColors.Yellow.Index, first.CellStyle.FillForegroundColor);
            Assert.Equal(FillPattern.SolidForeground, first.CellStyle.FillPattern);
            Assert.Equal(HorizontalAlignment.Center, first.CellStyle.Alignment);
            Assert.Equal(14, first.CellStyle.GetFont(sheet.Workbook).FontHeightInPoints);
            Assert.Equal(BorderStyle.Thin, first.CellStyle.BorderLeft);

            var second = sheet.GetRow(1).GetCell(2);
            Assert.Equal("b", second.StringCellValue);
            Assert.Equal(FillPattern.NoFill, second.CellStyle.FillPattern);
            Assert.Equal(12, second.CellStyle.GetFont(sheet.Workbook).FontHeightInPoints);
            Assert.Equal(BorderStyle.None, second.CellStyle.BorderLeft);
            Assert.Equal("0.000", second.CellStyle.GetDataFormatString());
        }

        [Fact]
        public void NumericTextIsStoredAsNumber()
        {
            var excel = WithSheet();
            // "42" and "3.5" are expected to be stored as numbers. "4x" does not parse as a
            // number, so it stays a string.
            excel.AddRow(new[] { new Cell("42", 1, Auto, HorizontalAlignment.Left), new Cell("3.5", 1, Auto, HorizontalAlignment.Left), new Cell("4x", 1, Auto, HorizontalAlignment.Left) }, 10, 0);

            var row = Read(excel).GetSheetAt(0).GetRow(0);
            Assert.Equal(CellType.Numeric, row.GetCell(0).CellType);
            Assert.Equal(42, row.GetCell(0).NumericCellValue);
            Assert.Equal(CellType.Numeric, row.GetCell(1).CellType);
            Assert.Equal(3.5, row.GetCell(1).NumericCellValue);
            Assert.Equal(CellType.String, row.GetCell(2).CellType);
        }

        [Fact]
        public void SpansMergeAndAdvanceTheColumn()
        {
            var excel = WithSheet();
            var tall = new Cell("tall", 1, Auto, HorizontalAlignment.Left);
            tall.SetRowSpan(2);
            // Layout traced from start column 1: "wide" spans 3 columns, giving B1:D1. "tall" then
            // lands at column index 4 with row span 2, giving E1:E2. "one" goes to F1 and adds no
            // merge, so there are exactly two regions.
            excel.AddRow(new[] { new Cell("wide", 3, Auto, HorizontalAlignment.Left), tall, new Cell("one", 1, Auto, HorizontalAlignment.Left) }, 10, 1);

            var sheet = Read(excel).GetSheetAt(0);
            Assert.Equal("tall", sheet.GetRow(0).GetCell(4).StringCellValue);
            Assert.Equal("B1:D1", sheet.GetMergedRegion(0).FormatAsString());
            Assert.Equal("E1:E2", sheet.GetMergedRegion(1).FormatAsString());
            Assert.Equal(2, sheet.NumMergedRegions);
        }

        [Fact]
        public void EqualCellsShareOneStyleAndEuroWinsOverDataFormat()
        {
            var excel = WithSheet();
            // The first two cells differ only in text, so they are expected to share one style
            // index rather than each getting a new style. The third sets the euro flag and also
            // passes "0.000", and the euro format is expected to win.
            excel.AddRow(new[]
            {
                new Cell("1", 1, Auto, HorizontalAlignment.Left),
                new Cell("2", 1, Auto, HorizontalAlignment.Left),
                new Cell("3", 1, Auto, HorizontalAlignment.Left, false, true, "0.000", false)
            }, 10, 0);

            var row = Read(excel).GetSheetAt(0).GetRow(0);
            Assert.Equal(row.GetCell(0).CellStyle.Index, row.GetCell(1).CellStyle.Index);
            Assert.NotEqual(row.GetCell(0).CellStyle.Index, row.GetCell(2).CellStyle.Index);
            Assert.Equal("#,##0.00\\ _€", row.GetCell(2).CellStyle.GetDataFormatString());
        }

        [Fact]
        public void WritesIntoChosenRows()
        {
            var excel = WithSheet();
            // The last argument picks row 3. The second call to the same row is expected to leave
            // "new" at A4, replacing "old".
            excel.AddRow(new[] { new Cell("old", 1, Auto, HorizontalAlignment.Left) }, 10, 0, 3);
            excel.AddRow(new[] { new Cell("new", 1, Auto, HorizontalAlignment.Left) }, 10, 0, 3);
            // Adds to row 3 at column 1 without clearing the "new" already in column 0.
            excel.AddCellsExistingRow(new[] { new Cell("added", 1, Auto, HorizontalAlignment.Left) }, 10, 1, 3);
            // This overload writes into a row object the caller made on excel.sheet. Span 2 from
            // column 1 gives B6:C6, the only merge in the test.
            excel.AddRow(excel.sheet.CreateRow(5), new[] { new Cell("held", 2, Auto, HorizontalAlignment.Left) }, 10, 1);

            var sheet = Read(excel).GetSheetAt(0);
            Assert.Equal("new", sheet.GetRow(3).GetCell(0).StringCellValue);
            Assert.Equal("added", sheet.GetRow(3).GetCell(1).StringCellValue);
            Assert.Equal("held", sheet.GetRow(5).GetCell(1).StringCellValue);
            Assert.Equal(1, sheet.NumMergedRegions);
            Assert.Equal("B6:C6", sheet.GetMergedRegion(0).FormatAsString());
        }

        [Fact]
        public void UnformattedRowKeepsTextAndMerges()
        {
            var excel = WithSheet();
            // The unformatted variant is expected to keep "42" as text and ignore the yellow
            // colour. It still merges the 2-column span into A1:B1.
            excel.AddRowSemFormatacao(new[] { new Cell("42", 2, IndexedColors.Yellow.Index, HorizontalAlignment.Center), new Cell("x", 1, Auto, HorizontalAlignment.Left) }, 10, 0);

            var sheet = Read(excel).GetSheetAt(0);
            var cell = sheet.GetRow(0).GetCell(0);
            Assert.Equal(CellType.String, cell.CellType);
            Assert.Equal(FillPattern.NoFill, cell.CellStyle.FillPattern);
            Assert.Equal("A1:B1", sheet.GetMergedRegion(0).FormatAsString());
            Assert.Equal(1, sheet.NumMergedRegions);
        }

        [Fact]
        public void FormulasAreEvaluated()
        {
            var excel = WithSheet();
            // The third cell's first flag marks its text as a formula.
            excel.AddRow(new[]
            {
                new Cell("2", 1, Auto, HorizontalAlignment.Left),
                new Cell("3.5", 1, Auto, HorizontalAlignment.Left),
                new Cell("A1+B1", 1, Auto, HorizontalAlignment.Left, true, false)
            }, 10, 0);
            // Evaluation stores the cached result 2 + 3.5 = 5.5 in the file, so the reader sees it
            // without recalculating.
            excel.EvaluateAllFormulaCells();

            var cell = Read(excel).GetSheetAt(0).GetRow(0).GetCell(2);
            Assert.Equal("A1+B1", cell.CellFormula);
            Assert.Equal(5.5, cell.NumericCellValue);
        }

        [Fact]
        public void SheetsFromCellListsStartAtTheirRows()
        {
            var excel = WithSheet();
            // One row is reused for four sheets. "x" spans A:B, so "y" lands at column index 2.
            var rows = new List<Cell[]> { new[] { new Cell("x", 2, Auto, HorizontalAlignment.Left), new Cell("y", 1, Auto, HorizontalAlignment.Left) } };
            excel.AddSheet(rows, "zero", 10, 0);
            // AddShet is expected to start at row 1, leaving row 0 absent, while AddSheet starts
            // at row 0 unless a start row such as 3 is given.
            excel.AddShet(rows, "one", 10, 0);
            excel.AddSheet(rows, "three", 10, 0, 3);
            // Places cells by span like AddSheet but is expected to create no merged region.
            excel.AddSheetNoFormat(rows, "plain", 10, 0);
            // Adding sheets is expected to leave "S" as the sheet that AddRow writes into.
            excel.AddRow(new[] { new Cell("kept", 1, Auto, HorizontalAlignment.Left) }, 10, 0);

            var wb = Read(excel);
            Assert.Equal("kept", wb.GetSheet("S").GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("y", wb.GetSheet("zero").GetRow(0).GetCell(2).StringCellValue);
            Assert.Equal(1, wb.GetSheet("zero").NumMergedRegions);
            Assert.Null(wb.GetSheet("one").GetRow(0));
            Assert.Equal("x", wb.GetSheet("one").GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("x", wb.GetSheet("three").GetRow(3).GetCell(0).StringCellValue);
            Assert.Equal("y", wb.GetSheet("plain").GetRow(0).GetCell(2).StringCellValue);
            Assert.Equal(0, wb.GetSheet("plain").NumMergedRegions);
        }

        /// <summary>
        /// The long header on column 0 makes it autosize wider than column 1. Column 1 is typed
        /// int, with values 1 to rows.
        /// </summary>
        private static DataTable Table(string name, int rows)
        {
            var dt = new DataTable(name);
            dt.Columns.Add("Nome comprido da coluna");
            dt.Columns.Add("N", typeof(int));
            for (var i = 1; i <= rows; i++)
                dt.Rows.Add("v" + i, i);
            return dt;
        }

        [Fact]
        public void DataTablesBecomeSheets()
        {
            var excel = new PretyXLS2007();
            // The two nameless tables are expected to become "Nova folha" and "Nova folha 2". The
            // int column comes back as the string "2", and data cells have no fill.
            excel.AddSheets(new List<DataTable> { Table("Clientes", 2), Table("", 1), Table("", 1) }, IndexedColors.Yellow.Index);

            var wb = Read(excel);
            var sheet = wb.GetSheet("Clientes");
            var header = sheet.GetRow(0).GetCell(0);
            Assert.Equal("Nome comprido da coluna", header.StringCellValue);
            Assert.Equal(IndexedColors.Yellow.Index, header.CellStyle.FillForegroundColor);
            Assert.Equal(CellType.String, sheet.GetRow(2).GetCell(1).CellType);
            Assert.Equal("2", sheet.GetRow(2).GetCell(1).StringCellValue);
            Assert.Equal(FillPattern.NoFill, sheet.GetRow(2).GetCell(0).CellStyle.FillPattern);
            Assert.True(sheet.GetColumnWidth(0) > sheet.GetColumnWidth(1));
            Assert.Equal("v1", wb.GetSheet("Nova folha").GetRow(1).GetCell(0).StringCellValue);
            Assert.NotNull(wb.GetSheet("Nova folha 2"));
        }

        [Fact]
        public void AlternateFillGoesOnEvenDataRowsOnly()
        {
            var excel = new PretyXLS2007();
            // Rows 1 to 4 hold data. Only the even row indices, 2 and 4, are expected to get the
            // red solid fill.
            excel.AddShet(Table("T", 4), IndexedColors.Yellow.Index, IndexedColors.Red.Index);

            var sheet = Read(excel).GetSheetAt(0);
            for (var r = 1; r <= 4; r++)
                Assert.Equal(r % 2 == 0 ? FillPattern.SolidForeground : FillPattern.NoFill, sheet.GetRow(r).GetCell(0).CellStyle.FillPattern);
            Assert.Equal(IndexedColors.Red.Index, sheet.GetRow(2).GetCell(0).CellStyle.FillForegroundColor);
        }

        [Fact]
        public void ColumnWidthsAreSetOrSized()
        {
            var excel = WithSheet();
            excel.AddRow(new[] { new Cell("um texto bastante comprido", 1, Auto, HorizontalAlignment.Left), new Cell("x", 1, Auto, HorizontalAlignment.Left) }, 10, 0);
            // AutoSizeColumns is expected to make column 0 wider than 8 characters, where widths
            // are in 1/256 of a character.
            excel.AutoSizeColumns();
            // A width set after autosizing is expected to stay exactly 5000.
            excel.SetColumnSize(1, 5000);

            var sheet = Read(excel).GetSheetAt(0);
            Assert.True(sheet.GetColumnWidth(0) > 8 * 256);
            Assert.Equal(5000, sheet.GetColumnWidth(1));
        }

        [Fact]
        public void AsStreamIsOpenAtTheStart()
        {
            var excel = WithSheet();
            excel.AddRow(new[] { new Cell("a", 1, Auto, HorizontalAlignment.Left) }, 10, 0);

            // The returned stream must already be rewound to position 0 so it can be read
            // directly, without seeking.
            using (var stream = excel.AsStream())
            {
                Assert.Equal(0, stream.Position);
                Assert.Equal("a", new XSSFWorkbook(stream).GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
            }
        }
    }
}
