/*
 * Builds .xlsx workbooks with NPOI from lists of Cell descriptions or DataTables, then exports
 * them as bytes or a stream. The row writers place each Cell left to right from a start column and
 * advance by its column span. They add merged regions for spans above one and turn text that
 * parses as an integer or double into a numeric value. Styles come from GetCellStyte, which caches
 * one ICellStyle per combination of font size, fill, alignment, borders and number format. The
 * row, column-size and autosize methods act on the sheet field, so it must be set by the workbook
 * constructor or CreatSingleShet first; the AddSheet and AddShet methods create and fill their own
 * new sheets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using MilaLia.Core;
using MilaLia.Core.Extensions;
using NPOI;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;

namespace ManageExcel
{
    public class PretyXLS2007
    {
        /// <summary>
        /// Starts as an empty workbook and is replaced by the caller's workbook in the second
        /// constructor; every sheet, style and font created here belongs to it.
        /// </summary>
        private XSSFWorkbook workbook = new XSSFWorkbook();
        /// <summary>
        /// Searched by GetCellStyte so that cells with identical formatting share one ICellStyle,
        /// instead of each adding a new style and font to the workbook.
        /// </summary>
        private List<MyCellStyles> UsedStyles = new List<MyCellStyles>();
        /// <summary>
        /// Target of AddRow, AddCellsExistingRow, AddRowSemFormatacao, SetColumnSize and
        /// AutoSizeColumns; it stays null after the parameterless constructor until CreatSingleShet
        /// runs.
        /// </summary>
        public ISheet sheet;
        HSSFPalette palette;

        public PretyXLS2007()
        {
            // The creator is written into the workbook's core document properties, which are saved
            // with the file.
            POIXMLProperties xmlProperties = workbook.GetProperties();
            xmlProperties.CoreProperties.Creator = "Exemplo-Sistemas";
            HSSFWorkbook hw = new HSSFWorkbook();
            palette = hw.GetCustomPalette();
            SetColorsPalete();
        }

        public PretyXLS2007(XSSFWorkbook wb)
        {
            // Wraps a workbook the caller already loaded and targets its first sheet, so rows can
            // be written into an existing template.
            workbook = wb;
            sheet = workbook.GetSheetAt(0);
            HSSFWorkbook hw = new HSSFWorkbook();
            palette = hw.GetCustomPalette();
            SetColorsPalete();
        }

        public void CreatSingleShet(string shetName)
        {
            // The new sheet becomes the target of later row calls; sheets made earlier stay in the
            // workbook.
            sheet = workbook.CreateSheet(ToSafeSheetName(shetName));
        }

        private static string ToSafeSheetName(string originalName)
        {
            // Excel rejects these characters in sheet names; they are passed with the original
            // name to RemovePieces.
            var safeStringArray = new[] {'*', ':', '/', '?', ']', '[', '\\'};
            return  originalName.RemovePieces(safeStringArray);
        }


        public void AddRow(IRow row, Cell[] celulas, int fontSize, int collbegin)
        {
            // Column of the next cell; it starts at collbegin and moves right by each cell's
            // CollSpan.
            int celCounter = collbegin;

            foreach (Cell celula in celulas)
            {
                ICell cell = row.CreateCell(celCounter);
                cell.SetCellValue(celula.Value);
                // A Cell FontSize of 0 means no size was set, so the fontSize argument is used;
                // the style comes from the cache or is added to it.
                cell.CellStyle = GetCellStyte(celula.FontSize == 0 ? fontSize : celula.FontSize, celula.ColorIndex, celula.CellAlign, celula.CellVerticalAlign, celula.EuroCurrencyFormat, celula.ShowBorders, celula.DataFormat);
                // Formula cells take their formula text from Value; a formula such as SUM(A1:A3)
                // does not parse as a number, so the numeric step below leaves it a formula.
                if (celula.IsFormula)
                {
                    cell.SetCellType(CellType.Formula);
                    cell.SetCellFormula(celula.Value);
                }
                int i = 0; double x = 0;
                // Text that parses as int is stored as a number, e.g. "42" becomes 42; double is
                // tried only when int fails, e.g. "3.5" with the current culture's decimal
                // separator, and the number replaces the text set above.
                bool isInt = int.TryParse(celula.Value, out i);
               bool isDouble = false;
                if (!isInt) isDouble = double.TryParse(celula.Value, out x);
                if (isInt) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(i); }
                if (isDouble) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(x); }
                if (celula.CollSpan > 1 || celula.RowSpan > 1)
                {
                    // A merge is added only when a span covers more than one cell, so CollSpan 3
                    // at column 2 on row 5 merges columns 2 to 4 of row 5 only.
                    sheet.AddMergedRegion(new CellRangeAddress(row.RowNum, row.RowNum + (celula.RowSpan > 1 ? celula.RowSpan - 1 : 0), celCounter, celCounter + (celula.CollSpan > 1 ? celula.CollSpan - 1 : 0)));
                }
                // A CollSpan of 3 moves the next cell three columns right, past the merged area; a
                // CollSpan of 0 leaves the counter in place, so the next cell is created at the
                // same column.
                celCounter = celCounter + celula.CollSpan;
            }
        }

        public void AddRow(Cell[] celulas, int fontSize, int collbegin)
        {
            // LastRowNum is 0 both for an empty sheet and for one holding only row 0, so
            // PhysicalNumberOfRows tells them apart: an empty sheet gives row 0, a sheet with rows
            // 0 to 4 gives row 5.
            int rownum = sheet.PhysicalNumberOfRows > 0 ? sheet.LastRowNum + 1 : 0;
            IRow row = sheet.CreateRow(rownum);

            int celCounter = collbegin;

            foreach (Cell celula in celulas)
            {
                ICell cell = row.CreateCell(celCounter);
                cell.SetCellValue(celula.Value);
                cell.CellStyle = GetCellStyte(celula.FontSize == 0 ? fontSize : celula.FontSize, celula.ColorIndex, celula.CellAlign, celula.CellVerticalAlign, celula.EuroCurrencyFormat, celula.ShowBorders, celula.DataFormat);
                if (celula.IsFormula)
                {
                    cell.SetCellType(CellType.Formula);
                    cell.SetCellFormula(celula.Value);
                }
                int i = 0; double x = 0;
                bool isInt = int.TryParse(celula.Value, out i);
               bool isDouble = false;
                if (!isInt) isDouble = double.TryParse(celula.Value, out x);
                if (isInt) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(i); }
                if (isDouble) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(x); }
                if (celula.CollSpan > 1 || celula.RowSpan > 1)
                {
                    // Row spans merge downward from the new row, e.g. RowSpan 2 and CollSpan 2 at
                    // column 0 of row 5 cover rows 5 to 6 and columns 0 to 1; the rows below are
                    // not created here.
                    sheet.AddMergedRegion(new CellRangeAddress(rownum, rownum + (celula.RowSpan > 1 ? celula.RowSpan - 1 : 0), celCounter, celCounter + (celula.CollSpan > 1 ? celula.CollSpan - 1 : 0)));
                }
                celCounter = celCounter + celula.CollSpan;
            }
        }

        /// <summary>
        /// Writes at the row index the caller gives instead of appending, so callers such as
        /// Utils.FillExcel choose where each row goes.
        /// </summary>
        public void AddRow(Cell[] celulas, int fontSize, int collbegin, int rowIndex)
        {
            IRow row = sheet.CreateRow(rowIndex);

            int celCounter = collbegin;

            foreach (Cell celula in celulas)
            {
                ICell cell = row.CreateCell(celCounter);
                cell.SetCellValue(celula.Value);
                cell.CellStyle = GetCellStyte(celula.FontSize == 0 ? fontSize : celula.FontSize, celula.ColorIndex, celula.CellAlign, celula.CellVerticalAlign, celula.EuroCurrencyFormat, celula.ShowBorders, celula.DataFormat);
                if (celula.IsFormula)
                {
                    cell.SetCellType(CellType.Formula);
                    cell.SetCellFormula(celula.Value);
                }
                int i = 0; double x = 0;
                bool isInt = int.TryParse(celula.Value, out i);
               bool isDouble = false;
                if (!isInt) isDouble = double.TryParse(celula.Value, out x);
                if (isInt) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(i); }
                if (isDouble) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(x); }
                if (celula.CollSpan > 1 || celula.RowSpan > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + (celula.RowSpan > 1 ? celula.RowSpan - 1 : 0), celCounter, celCounter + (celula.CollSpan > 1 ? celula.CollSpan - 1 : 0)));
                }
                celCounter = celCounter + celula.CollSpan;
            }
        }



        public void AddCellsExistingRow(Cell[] celulas, int fontSize, int collbegin, int rowIndex)
        {
            // The row must already exist: GetRow returns null for a row never created, and
            // CreateCell on null throws. New cells go in from collbegin beside the ones already
            // there.
            IRow row = sheet.GetRow(rowIndex);

            int celCounter = collbegin;

            foreach (Cell celula in celulas)
            {
                ICell cell = row.CreateCell(celCounter);
                cell.SetCellValue(celula.Value);
                cell.CellStyle = GetCellStyte(celula.FontSize == 0 ? fontSize : celula.FontSize, celula.ColorIndex, celula.CellAlign, celula.CellVerticalAlign, celula.EuroCurrencyFormat, celula.ShowBorders, celula.DataFormat);
                if (celula.IsFormula)
                {
                    cell.SetCellType(CellType.Formula);
                    cell.SetCellFormula(celula.Value);
                }
                int i = 0; double x = 0;
                bool isInt = int.TryParse(celula.Value, out i);
               bool isDouble = false;
                if (!isInt) isDouble = double.TryParse(celula.Value, out x);
                if (isInt) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(i); }
                if (isDouble) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(x); }
                if (celula.CollSpan > 1 || celula.RowSpan > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + (celula.RowSpan > 1 ? celula.RowSpan - 1 : 0), celCounter, celCounter + (celula.CollSpan > 1 ? celula.CollSpan - 1 : 0)));
                }
                celCounter = celCounter + celula.CollSpan;
            }
        }

        /// <summary>
        /// Same appending and merging as AddRow, but no style is set and values stay text, with no
        /// formula or numeric conversion, so "42" is stored as a string.
        /// </summary>
        public void AddRowSemFormatacao(Cell[] celulas, int fontSize, int collbegin)
        {
            int rownum = sheet.PhysicalNumberOfRows > 0 ? sheet.LastRowNum + 1 : 0;
            IRow row = sheet.CreateRow(rownum);

            int celCounter = collbegin;

            foreach (Cell celula in celulas)
            {
                ICell cell = row.CreateCell(celCounter);
                cell.SetCellValue(celula.Value);
                if (celula.CollSpan > 1 || celula.RowSpan > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(rownum, rownum + (celula.RowSpan > 1 ? celula.RowSpan - 1 : 0), celCounter, celCounter + (celula.CollSpan > 1 ? celula.CollSpan - 1 : 0)));
                }
                celCounter = celCounter + celula.CollSpan;
            }
        }

        public void EvaluateAllFormulaCells()
        {
            // Computes and stores the result of each formula cell in the workbook, so readers that
            // show cached values see results rather than blanks.
            XSSFFormulaEvaluator.EvaluateAllFormulaCells(workbook);
        }
        
        /// <summary>
        /// Differs from AddSheet only by starting at row 1, which leaves row 0 of the new sheet
        /// empty.
        /// </summary>
        public void AddShet(List<Cell[]> celulas, string shetName, int fontSize, int collbegin)
        {
            AddSheet(celulas, shetName, fontSize, collbegin, 1);
        }
            
        public void AddSheet(List<Cell[]> celulas, string shetName, int fontSize, int collbegin)
        {
            AddSheet(celulas, shetName, fontSize, collbegin, 0);
        }

        /// <summary>
        /// Writes each Cell array as one row from startRowIndex down, e.g. three arrays with
        /// startRowIndex 1 fill rows 1 to 3.
        /// </summary>
        public void AddSheet(List<Cell[]> celulas, string shetName, int fontSize, int collbegin, int startRowIndex)
        {
            // This local variable hides the field, so the sheet field keeps its earlier value and
            // later AddRow calls do not write to this sheet.
            ISheet sheet = workbook.CreateSheet(ToSafeSheetName(shetName));

            int rownum = startRowIndex;
            foreach (Cell[] casa in celulas)
            {
                IRow row = sheet.CreateRow(rownum);

                int celCounter = collbegin;

                foreach (Cell celula in casa)
                {
                    ICell cell = row.CreateCell(celCounter);
                    cell.SetCellValue(celula.Value);
                    cell.CellStyle = GetCellStyte(celula.FontSize == 0 ? fontSize : celula.FontSize, celula.ColorIndex, celula.CellAlign, celula.CellVerticalAlign, celula.EuroCurrencyFormat, celula.ShowBorders, celula.DataFormat);
                    if (celula.IsFormula)
                    {
                        cell.SetCellType(CellType.Formula);
                        cell.SetCellFormula(celula.Value);
                    }
                    int i = 0; double x = 0;
                    bool isInt = int.TryParse(celula.Value, out i);
                   bool isDouble = false;
                    if (!isInt) isDouble = double.TryParse(celula.Value, out x);
                    if (isInt) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(i); }
                    if (isDouble) { cell.SetCellType(CellType.Numeric); cell.SetCellValue(x); }
                    if (celula.CollSpan > 1 || celula.RowSpan > 1)
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(rownum, rownum + (celula.RowSpan > 1 ? celula.RowSpan - 1 : 0), celCounter, celCounter + (celula.CollSpan > 1 ? celula.CollSpan - 1 : 0)));
                    }
                    celCounter = celCounter + celula.CollSpan;
                }
                // The row index moves by one per Cell array whatever the spans are, so a RowSpan
                // of 2 merges into the row that the next array also writes.
                rownum++;
            }
        }

        public void AddSheetNoFormat(List<Cell[]> celulas, string shetName, int fontSize, int collbegin)
        {
            ISheet sheet = workbook.CreateSheet(ToSafeSheetName(shetName));

            // On a newly created sheet LastRowNum is 0, so writing starts at row 0; values stay
            // text with no style, merge or numeric conversion, but CollSpan still moves the
            // column.
            int rownum = sheet.LastRowNum;
            foreach (Cell[] casa in celulas)
            {
                IRow row = sheet.CreateRow(rownum);

                int celCounter = collbegin;

                foreach (Cell celula in casa)
                {
                    ICell cell = row.CreateCell(celCounter);
                    cell.SetCellValue(celula.Value);
                    celCounter = celCounter + celula.CollSpan;
                }
                rownum++;
            }
        }

        /// <summary>
        /// Adds one sheet per DataTable in list order; alternate row colouring stays off unless
        /// requested.
        /// </summary>
        public void AddSheets(List<DataTable> dts, short headerRowColorIndex = HSSFColor.Grey25Percent.Index, short alternateRowColorIndex = HSSFColor.White.Index, bool withAltColor = false) {
            foreach (var dt in dts)
                AddShet(dt, headerRowColorIndex, alternateRowColorIndex, withAltColor);
        }

        public void AddShet(DataTable dt, short headerRowColorIndex, short alternateRowColorIndex, bool withAltColor= true) {
             // Tables without a name get "Nova folha", numbered from 2 while that name is taken.
             string sheetName = string.IsNullOrWhiteSpace(dt.TableName) ? "Nova folha" : dt.TableName;
             for (int n = 2; string.IsNullOrWhiteSpace(dt.TableName) && workbook.GetSheet(sheetName) != null; n++)
                 sheetName = "Nova folha " + n;
             AddShet(dt, headerRowColorIndex, alternateRowColorIndex, sheetName, withAltColor);
        }

        public void AddShet(DataTable dt, short headerRowColorIndex, short alternateRowColorIndex, string sheetName, bool withAltColor= true)
        {
            // Rows are centred on the printed page, and gridlines are both shown on screen and
            // printed.
            ISheet sheet = workbook.CreateSheet(ToSafeSheetName(sheetName));
            sheet.HorizontallyCenter = true;
            sheet.VerticallyCenter = true;
            sheet.DisplayGridlines = true;
            sheet.IsPrintGridlines = true;


            int colCount = dt.Columns.Count;
            // Two styles shared by all cells of this sheet: one solid fill in the header colour
            // and one in the alternate colour.
            ICellStyle cellStyleEvenHeader = workbook.CreateCellStyle();
            cellStyleEvenHeader.FillForegroundColor = headerRowColorIndex;
            cellStyleEvenHeader.FillPattern = FillPattern.SolidForeground;


            ICellStyle cellStyleAlternate = workbook.CreateCellStyle();
            cellStyleAlternate.FillForegroundColor = alternateRowColorIndex;
            cellStyleAlternate.FillPattern = FillPattern.SolidForeground;

            // Row 0 holds the column names; data rows follow from row 1 in table order.
            IRow headerRow = sheet.CreateRow(0);
            for (var i = 0; i < colCount; i++)
            {
                ICell cell = headerRow.CreateCell(i);
                cell.SetCellValue(dt.Columns[i].ColumnName);
                cell.CellStyle = cellStyleEvenHeader;
            }

            int rowCounter = 1;
            foreach (DataRow dr in dt.Rows)
            {
                // Each data row goes under the last row written, so the first DataRow lands in row
                // 1 under the header.
                IRow row = sheet.CreateRow(sheet.LastRowNum + 1);
                // rowCounter is 1 for the first data row, so the alternate style goes on the 2nd,
                // 4th, ... data rows (sheet rows 2, 4, ...); other data cells get no style.
                var rest = rowCounter % 2;
                for (var i = 0; i < colCount; i++)
                {
                    ICell cell = row.CreateCell(i);

                    // Every value is written as text through ToString, so numbers and dates are
                    // not numeric in the sheet, and a DBNull becomes an empty string.
                    cell.SetCellValue(dr[i].ToString());
                    if (withAltColor && rest == 0)
                    {
                        cell.CellStyle = cellStyleAlternate;
                    }
                }
                rowCounter++;
            }
            // Widths are fitted after all rows exist, so each column fits its longest header or
            // value.
            for (var i = 0; i < colCount; i++)
                sheet.AutoSizeColumn(i);
        }

        /// <summary>
        /// Assigns RGB values to a set of indexed colour slots in palette.
        /// </summary>
        private void SetColorsPalete()
        {
            palette.SetColorAtIndex(IndexedColors.Pink.Index, 255, 153, 153); // standard bold
            palette.SetColorAtIndex(IndexedColors.Blue.Index, 102, 178, 255); // standard ok

            palette.SetColorAtIndex(IndexedColors.Violet.Index, 204, 153, 255); 
            palette.SetColorAtIndex(IndexedColors.Green.Index, 153, 255, 153);     //  standard error
            palette.SetColorAtIndex(IndexedColors.White.Index, 255, 255, 255);

            palette.SetColorAtIndex(IndexedColors.BlueGrey.Index, 128, 128, 128);
            palette.SetColorAtIndex(IndexedColors.Yellow.Index, 255, 255, 0); //alert

            palette.SetColorAtIndex(IndexedColors.Red.Index, 255, 51, 51);

            palette.SetColorAtIndex(IndexedColors.Orange.Index, 204, 102, 0);
            palette.SetColorAtIndex(IndexedColors.SeaGreen.Index, 204, 255, 204);
            palette.SetColorAtIndex(IndexedColors.Indigo.Index, 153, 76, 0);

            palette.SetColorAtIndex(IndexedColors.LightGreen.Index, 204, 226, 198); // LIGHT - cabecalho importação caixa
            palette.SetColorAtIndex(IndexedColors.LightBlue.Index, 235, 240, 243); // LIGHT - cabecalho importação debito
        }

        private ICellStyle GetCellStyte(int fontSize, short npoiIndex, HorizontalAlignment ha, bool euroCurrencyFormat, bool withBorders, string dataFormat)
        {
            return GetCellStyte(fontSize, npoiIndex, ha, VerticalAlignment.Bottom,  euroCurrencyFormat, withBorders, dataFormat);
        }

        /// <summary>
        /// Reuses a cached style whose seven settings all match; a new style and font are made only
        /// when none matches. Null and empty dataFormat are separate keys, though both leave the
        /// format unset.
        /// </summary>
        private ICellStyle GetCellStyte(int fontSize, short npoiIndex, HorizontalAlignment ha, VerticalAlignment va, bool euroCurrencyFormat, bool withBorders, string dataFormat)
        {
            MyCellStyles cs = UsedStyles.FirstOrDefault(s => s.FontSize == fontSize && s.ColorIndex == npoiIndex && s.HAlignment == ha && s.VAlignment == va && s.euroCurrencyFormat == euroCurrencyFormat && s.withBorders == withBorders && s.dataFormat == dataFormat);
            if (cs == null)
            {
                ICellStyle cellStyle = workbook.CreateCellStyle();

                // The Automatic index means no fill; any other index becomes a solid fill in that
                // colour.
                if (IndexedColors.Automatic.Index != npoiIndex)
                {
                    cellStyle.FillForegroundColor = npoiIndex;
                    cellStyle.FillPattern = FillPattern.SolidForeground;
                }

                if (withBorders)
                {
                    cellStyle.BorderBottom = BorderStyle.Thin;
                    cellStyle.BorderTop = BorderStyle.Thin;
                    cellStyle.BorderRight = BorderStyle.Thin;
                    cellStyle.BorderLeft = BorderStyle.Thin;
                }

                // The euro format takes precedence: dataFormat is used only when
                // euroCurrencyFormat is false.
                if (euroCurrencyFormat)
                    cellStyle.DataFormat = workbook.CreateDataFormat().GetFormat("#,##0.00\\ _€");
                else if (!string.IsNullOrWhiteSpace(dataFormat))
                    cellStyle.DataFormat = workbook.CreateDataFormat().GetFormat(dataFormat);

                cellStyle.Alignment = ha;
                cellStyle.VerticalAlignment = va;
                IFont Font1 = workbook.CreateFont();
                // The size is cast to short points, so a fontSize of 11 gives an 11-point font.
                Font1.FontHeightInPoints = (short)fontSize;
                cellStyle.SetFont(Font1);

                // Stored with all its settings, so the next request for the same combination
                // returns this same style object.
                UsedStyles.Add(new MyCellStyles() { ColorIndex = npoiIndex, HAlignment = ha, VAlignment = va, FontSize = fontSize, Style = cellStyle, euroCurrencyFormat = euroCurrencyFormat, withBorders = withBorders, dataFormat = dataFormat });

                return cellStyle;
            }
            else
                return cs.Style;
        }

        public byte[] AsByteArray()
        {
            byte[] bytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                workbook.Write(memoryStream);
                // MemoryStream.ToArray still returns the written data after Close, so the bytes
                // can be taken after closing.
                memoryStream.Close();
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        public Stream AsStream()
        {
            // AllowClose stays false during Write, so the stream is still open for the Flush and
            // Seek that follow.
            var memoryStream = new NpoiMemoryStream();
            memoryStream.AllowClose = false;
            workbook.Write(memoryStream);
            memoryStream.Flush();
            // Rewinding to position 0 lets the caller read the workbook from its start.
            memoryStream.Seek(0, SeekOrigin.Begin);

            // Enable the MemoryStream to close.
            memoryStream.AllowClose = true;
            return memoryStream;
        }

        /// <summary>
        /// colWidth is in 1/256ths of a character width, as POI column widths are, so 5120 is about
        /// 20 characters.
        /// </summary>
        public  void SetColumnSize(int col_index, int colWidth) {
              sheet.SetColumnWidth(col_index, colWidth);
        }

        public void AutoSizeColumns() {
            int maxColumnNumber = 0;

            // LastCellNum is one past the last cell index, so a row with cells in columns 0 to 4
            // gives 5; rows that were never created come back null and are skipped.
            for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
            {
                IRow currentRow = sheet.GetRow(i);
                if (currentRow != null && currentRow.LastCellNum > maxColumnNumber)
                    maxColumnNumber = currentRow.LastCellNum;
            }

            for (int i = 0; i < maxColumnNumber; i++)
            {
                // Passing true makes merged cells count when measuring the width.
                sheet.AutoSizeColumn(i, true);
            }
        }
        /// <summary>
        /// A cache entry: the settings that define a style, plus the ICellStyle made for them.
        /// </summary>
        private class MyCellStyles
        {
            public int FontSize { get; set; }
            public short ColorIndex { get; set; }
            public VerticalAlignment VAlignment { get; set; }
            public HorizontalAlignment HAlignment { get; set; }
            public ICellStyle Style { get; set; }
            public bool euroCurrencyFormat { get; set; }
            public bool withBorders { get; set; }
            public string dataFormat { get; set; }
        }

        
        /// <summary>
        /// Describes one cell before it is written: text or formula, the columns and rows it
        /// covers, fill colour, alignment, font size and number format.
        /// </summary>
        public class Cell
        {
            public int CollSpan { get; set; } //6 mean 6 merged cells in a row.
            /// <summary>
            /// Set only through SetRowSpan; its default of 0 and a value of 1 both add no vertical
            /// merge.
            /// </summary>
            public int RowSpan { get; set; }


            public string Value { get; set; }

            public  short ColorIndex { get; set; }

            public HorizontalAlignment CellAlign { get; set; }

            public VerticalAlignment CellVerticalAlign { get; set; }

            /// <summary>
            /// 0 means not set, so the row writers use their fontSize argument instead.
            /// </summary>
            public int FontSize { get; set; }

            public bool EuroCurrencyFormat { get; set; }

            public  bool IsFormula { get; set; }
            public bool ShowBorders { get; set; }

            public string DataFormat { get; set; }
       

            /// <summary>
            /// Full constructor that the shorter ones chain to; FontSize stays 0 unless a size is
            /// passed, and RowSpan stays 0.
            /// </summary>
            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, bool isFormula, bool euroCurrencyFormat, string dataFormat, bool showBorders)
            {
                IsFormula = isFormula;
                CollSpan = collSpan;
                Value = val;
                ColorIndex = colorIndex;
                CellAlign = cellAlign;
                EuroCurrencyFormat = euroCurrencyFormat;
                DataFormat = dataFormat;
                ShowBorders = showBorders;
            }

            /// <summary>
            /// Uses an empty data format and no borders.
            /// </summary>
            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, bool isFormula, bool euroCurrencyFormat):this(val, collSpan, colorIndex, cellAlign, isFormula, euroCurrencyFormat, "", false)
            {
            }

            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, int fontSize, string dataFormat):this(val, collSpan, colorIndex, cellAlign, false, false, dataFormat, false)
            {
                FontSize = fontSize;
            }
            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, int fontSize) : this(val, collSpan, colorIndex, cellAlign, fontSize,"")
            {
            }
            /// <summary>
            /// Chains to the font size and borders overload with size 0 and no borders, so the
            /// row's font size applies.
            /// </summary>
            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign) : this(val, collSpan, colorIndex, cellAlign, 0, false)
            {
            }

            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, string dataFormat) : this(val, collSpan, colorIndex, cellAlign, false, false, dataFormat, false)
            {

            }

            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, int fontSize, bool showBorders) : this(val, collSpan, colorIndex, cellAlign, fontSize, "")
            {
                ShowBorders = showBorders;
            }

            public Cell(string val, int collSpan, short colorIndex, HorizontalAlignment cellAlign, VerticalAlignment cellVerticalAlign, int fontSize, bool showBorders) : this(val, collSpan, colorIndex, cellAlign, fontSize, "")
            {
                ShowBorders = showBorders;
                CellVerticalAlign = cellVerticalAlign;
            }

            /// <summary>
            /// Rows are counted from the cell's own row, so 3 merges it with the two rows below.
            /// </summary>
            public void SetRowSpan(int rSpan)
            {
                RowSpan = rSpan;
            }
        }



    }
}
