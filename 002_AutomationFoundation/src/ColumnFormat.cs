/*
 * Holds per-cell formatters for the email tables. Each ColumnFormat binds a delegate to a table
 * and column position, and ColumnFormatList picks the one matching a cell when EmailFormat renders
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Automation.Foundation
{
   public class ColumnFormat
   {
      private int tableOrdinal;
      private int columnOrdinal;
      private FormatDelegate formatMethod;

      internal delegate string FormatDelegate(object columnValue);

      /// <summary>
      /// Rejects a null delegate at construction, so Format can call it without a check.
      /// </summary>
      internal ColumnFormat(int tableOrdinal, int columnOrdinal, FormatDelegate formatMethod)
      {
         if (formatMethod == null)
         {
            throw new ArgumentNullException("formatMethod");
         }

         this.tableOrdinal = tableOrdinal;
         this.columnOrdinal = columnOrdinal;
         this.formatMethod = formatMethod;
      }

      internal bool IsThisColumnFormat(int t, int c)
      {
         return tableOrdinal == t && columnOrdinal == c;
      }

      internal string Format(object dataElement)
      {
         return formatMethod(dataElement);
      }
   }

   public class ColumnFormatList : List<ColumnFormat>
   {
      /// <summary>
      /// Null and DBNull give an empty string. A formatter is used only when exactly one matches
      /// the position; with none, or two registered for table 0 column 2, the value falls back to
      /// Convert.ToString.
      /// </summary>
      internal string GetColumnString(int tableOrdinal, int columnOrdinal, object dataElement)
      {
         if (dataElement == null || dataElement is DBNull)
         {
            return string.Empty;
         }

         var formats = this.Where(m => m.IsThisColumnFormat(tableOrdinal, columnOrdinal));
         if (formats.Count() == 1)
         {
            return formats.First().Format(dataElement);
         }

         return Convert.ToString(dataElement);
      }
   }
}
