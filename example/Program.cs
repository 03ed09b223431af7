using System.Collections.Generic;
using System.Data;
using System.IO;
using ManageExcel;
using NPOI.SS.UserModel;

// Writes a small workbook to the path given: a styled sheet with a merged title, a number and a
// formula, then a sheet made from a DataTable.
var excel = new PretyXLS2007();
excel.CreatSingleShet("Vendas");
excel.AddRow(new[] { new PretyXLS2007.Cell("Vendas do mês", 2, IndexedColors.LightGreen.Index, HorizontalAlignment.Center, 14, true) }, 10, 0);
excel.AddRow(new[] { new PretyXLS2007.Cell("Maçãs", 1, IndexedColors.Automatic.Index, HorizontalAlignment.Left), new PretyXLS2007.Cell("12", 1, IndexedColors.Automatic.Index, HorizontalAlignment.Right) }, 10, 0);
excel.AddRow(new[] { new PretyXLS2007.Cell("Peras", 1, IndexedColors.Automatic.Index, HorizontalAlignment.Left), new PretyXLS2007.Cell("30.5", 1, IndexedColors.Automatic.Index, HorizontalAlignment.Right, false, true) }, 10, 0);
excel.AddRow(new[] { new PretyXLS2007.Cell("Total", 1, IndexedColors.Yellow.Index, HorizontalAlignment.Left), new PretyXLS2007.Cell("SUM(B2:B3)", 1, IndexedColors.Yellow.Index, HorizontalAlignment.Right, true, true) }, 10, 0);
excel.EvaluateAllFormulaCells();
excel.AutoSizeColumns();

var clientes = new DataTable("Clientes");
clientes.Columns.Add("Nome");
clientes.Columns.Add("Cidade");
clientes.Rows.Add("Ana", "Lisboa");
clientes.Rows.Add("Rui", "Porto");
excel.AddSheets(new List<DataTable> { clientes });

File.WriteAllBytes(args[0], excel.AsByteArray());
