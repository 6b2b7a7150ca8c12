/*
 * Renders a DataSet as HTML tables for the completion email. TablesConverter walks the tables in
 * order and draws each one either horizontally, with a header row of column names followed by one
 * row per data row, or vertically, with one name/value row per column. It asks the
 * ColumnFormatList for each cell's text, while GetFormat separately chooses alignment from the raw
 * value: numbers go right and other text goes left. Each table is wrapped in TABLE_HTML and
 * followed by a line break.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;

namespace Automation.Foundation
{
    static class EmailFormat
   {
      const string CELL_HTML_LEFT = "<TD align=\"left\" bgColor=\"#EEEEEE\" style=\"white-space:nowrap;\" NOWRAP>{0}</TD>";
      const string CELL_HTML_RIGHT = "<TD align=\"right\" bgColor=\"#EEEEEE\" style=\"white-space:nowrap;\" NOWRAP>{0}</TD>";
      const string HEADER_CELL_HTML = "<TD align=\"center\" bgColor=\"#BED2EE\" style=\"color:White;white-space:nowrap;font-weight:bold;\" NOWRAP>{0}</TD>";
      const string ROW_HTML = "<TR valign=\"bottom\">{0}</TR>";
      const string TABLE_HTML = "<TABLE style=\"BORDER-COLLAPSE: collapse\" borderColor=\"gray\" cellSpacing=\"0\" cellPadding=\"4\" border=\"1\" width=\"30%\">{0}</TABLE>";
      const string HEADER_ROW_HTML = "<TR valign=\"bottom\"><TD align=\"center\" bgColor=\"#BED2EE\" style=\"color:White;font-weight:bold;\" colSpan=\"{0}\">{1}</TD></TR>";
      const string TABLE_DEVIDER = "<BR />";

      private static string AlingedCell(string data)
      {
         Int64 testBigInteger;
         double testDouble;

         if(Int64.TryParse(data, out testBigInteger)
               || double.TryParse(data,out testDouble))
         {
            return string.Format(CELL_HTML_RIGHT, data);
         }
         else
         {
            return string.Format(CELL_HTML_LEFT, data);
         }
      }

      /// <summary>
      /// Alignment follows the raw value, not the formatted text. For example, 42 or 3.5 align
      /// right, while "abc" or DBNull (which converts to an empty string) align left.
      /// </summary>
      private static string GetFormat(object data)
      {
         string stringData = Convert.ToString(data);
         Int64 testBigInteger;
         double testDouble;

         if (Int64.TryParse(stringData, out testBigInteger)
               || double.TryParse(stringData, out testDouble))
         {
            return CELL_HTML_RIGHT;
         }
         else
         {
            return CELL_HTML_LEFT;
         }
      }
      private static string FormatCell(string format,string data)
      {
         return string.Format(format, data);
      }

      public static string TablesConverter(DataSet dsTables, TableDirections[] tableDirections, string[] tableHeader, ColumnFormatList fmtList)
      {
         StringBuilder returnHTML = new StringBuilder();
         StringBuilder tableHTML = new StringBuilder();
         StringBuilder rowHTML = new StringBuilder();
         DataTable table = null;

         // Only the first tableDirections.Length tables are rendered, so extra tables are ignored.
         // Headers must pair one-to-one with directions.
         if (dsTables.Tables.Count < tableDirections.Length ||
               tableDirections.Length != tableHeader.Length)
         {
            throw new ArgumentException("Automation Failure : Table generation is not possible! Wrong length of TableDirections, DataTables, or Header arrays!");
         }

         //Check if tables object has any tables, if yes as a precausion adding TABLE HTML with a header
         if (dsTables.Tables.Count == 0)
         {
            return string.Empty;
         }

         for (int t = 0; t < tableDirections.Length; t++)
         {
            table = dsTables.Tables[t];

            // The builders are reused for each table and cleared here so no markup from the
            // previous table carries over.
            tableHTML.Remove(0, tableHTML.Length);
            rowHTML.Remove(0, rowHTML.Length);

            // An empty header string omits the title row. Its colspan is the column count for
            // horizontal tables (for example, 3 columns give colspan 3) and 2 for vertical ones,
            // to span the name/value pair.
            if (tableHeader[t] != string.Empty)
            {
               tableHTML.Append(string.Format(HEADER_ROW_HTML,tableDirections[t] == TableDirections.Horizontal ? table.Columns.Count : 2,tableHeader[t]));
            }
            if (tableDirections[t] == TableDirections.Horizontal)
            {
               foreach (DataColumn column in table.Columns)
               {
                  rowHTML.Append(string.Format(HEADER_CELL_HTML, column.ColumnName));
               }
               tableHTML.Append(string.Format(ROW_HTML, rowHTML.ToString()));
               rowHTML.Remove(0, rowHTML.Length);

               for (int r = 0; r < table.Rows.Count; r++)
               {
                  for (int c = 0; c < table.Columns.Count; c++)
                  {
                     string formatString = GetFormat(table.Rows[r][c]);
                     // t and c are zero-based, so formats are keyed by the table's index in the
                     // DataSet and the column's ordinal.
                     string element = fmtList.GetColumnString(t, c, table.Rows[r][c]);
                     rowHTML.Append(FormatCell(formatString, element));
                  }
                  tableHTML.Append(string.Format(ROW_HTML, rowHTML.ToString()));
                  rowHTML.Remove(0, rowHTML.Length);
               }
            }
            else
            {
               // Vertical tables show only the first row, with each column name on the left and
               // its value right-aligned. The table needs at least one row, since Rows[0] is read
               // for every column.
               foreach (DataColumn dtColumn in table.Columns)
               {
                   var formatString = GetFormat(table.Rows[0][dtColumn.Ordinal]);
                   var element = fmtList.GetColumnString(t, dtColumn.Ordinal, table.Rows[0][dtColumn.Ordinal]);
                   rowHTML.Append(string.Format(CELL_HTML_LEFT, dtColumn.ColumnName));
                   rowHTML.Append(string.Format(CELL_HTML_RIGHT, element));
                  tableHTML.Append(string.Format(ROW_HTML, rowHTML.ToString()));
                  rowHTML.Remove(0, rowHTML.Length);
               }
            }
            returnHTML.AppendFormat(TABLE_HTML, tableHTML.ToString());
            returnHTML.Append(TABLE_DEVIDER);
         }

         return returnHTML.ToString();
      }
   }
}
