/*
 * Extension methods on an EPPlus worksheet that work on ranges given as address strings such as
 * "A1:C3". They read values, write values, clear ranges and set text layout. Each call indexes
 * worksheet.Cells with the address and acts on that range at once, with no state kept between
 * calls.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace JPK.Helpers
{
    public static class ExcelWorksheetExtension
    {
        public static dynamic GetRange(this ExcelWorksheet worksheet, string cell)
        {
            return worksheet.Cells[cell].Value;
        }

        public static object[,] GetRangeAsArray(this ExcelWorksheet worksheet, string cell)
        {
            // The cast throws InvalidCastException when the range's value is not a two-dimensional
            // object array, for example when the address names a single cell.
            return (object[,])worksheet.Cells[cell].Value;
        }

        public static void SetRangeValue(this ExcelWorksheet worksheet, string cells, object[,] values)
        {
            worksheet.Cells[cells].Value = values;
        }

        public static void SetRangeValue(this ExcelWorksheet worksheet, string cells, object[] values)
        {
            worksheet.Cells[cells].Value = values;
        }

        public static void SetRangeValue(this ExcelWorksheet worksheet, string cells, string values)
        {
            worksheet.Cells[cells].Value = values;
        }

        public static void RangeWrape(this ExcelWorksheet worksheet, string cells, bool value = false)
        {
            // Wrapping follows the argument and is off by default, but left and top alignment are
            // applied on every call.
            var r = worksheet.Cells[cells];
            r.Style.WrapText = value;
            r.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
            r.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
        }

        public static void RangeClear(this ExcelWorksheet worksheet, string cells)
        {
            worksheet.Cells[cells].Clear();
        }
    }
}
