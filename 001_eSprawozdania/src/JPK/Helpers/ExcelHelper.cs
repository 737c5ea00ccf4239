/*
 * Base helper for reading report workbooks through EPPlus. It finds worksheets by position or
 * name, checks a sheet's report code in A1 and password-protects sheets. It also scans rows upward
 * from the used range, either to find the last meaningful row or to clear an error column. Every
 * row scan starts from getLastRowId, and Dispose releases the package field.
 */
using eSprawozdania;
using OfficeOpenXml;
using System;
using System.Windows;

namespace JPK.Helpers
{
    public class ExcelHelper
    {
        internal ExcelPackage excelPackage;
        internal ExcelWorkbook excelWorkBook;

        /// <summary>
        /// Tries the sheet at defaultPosition first, but only when the collection is at least that
        /// large. If that slot is empty or holds a differently named sheet, every sheet is scanned
        /// by name and the last match is kept. A missing "Walidacja" sheet yields null, so callers
        /// must handle null for that name; any other missing name throws ExcelWorksheetException.
        /// </summary>
        internal ExcelWorksheet getWorkSheet(ExcelWorkbook excelWorkBook, int defaultPosition, string name)
        {
            ExcelWorksheets excelWorkSheets = excelWorkBook.Worksheets;
            ExcelWorksheet excelWorkSheet = null;

            if (excelWorkSheets.Count >= defaultPosition)
                excelWorkSheet = excelWorkSheets[defaultPosition];

            if (excelWorkSheet == null || excelWorkSheet.Name != name)
                foreach (var currentExcelWorkSheet in excelWorkSheets)
                    if (currentExcelWorkSheet.Name == name)
                        excelWorkSheet = currentExcelWorkSheet;

            if (excelWorkSheet == null)
            {
                if (name == "Walidacja")
                    return null;
                else
                    throw new ExcelWorksheetException("Nie znaleziono arkusza: " + name);
            }

            return excelWorkSheet;
        }

        /// <summary>
        /// An empty A1 gives null through the null-conditional chain, which never equals a non-null
        /// code, so the check throws.
        /// </summary>
        internal void poprawnyArkusz(ExcelWorksheet excelWorkSheet, string kodSprawozdania)
        {
            if (excelWorkSheet.Cells["A1"]?.Value?.ToString() != kodSprawozdania)
                throw new ExcelWorksheetException("Arkusz niezgodny");
        }

        protected void CloseWorkSheet(ExcelWorksheet excelWorkSheet)
        {
            excelWorkSheet.Protection.IsProtected = true;

            // The password comes from the current client config, so removing the protection in
            // Excel needs that client's password.
            excelWorkSheet.Protection.SetPassword(AppConfig.Client.Password);
            excelWorkSheet.Protection.AllowAutoFilter = true;
            excelWorkSheet.Protection.AllowSort = true;
            excelWorkSheet.Protection.AllowInsertRows = false;
            excelWorkSheet.Protection.AllowDeleteRows = false;
            excelWorkSheet.Protection.AllowFormatColumns = false;
            excelWorkSheet.Protection.AllowSelectLockedCells = false;
        }

        /// <summary>
        /// Walks upward and returns the first row with any non-null cell between firstColumn and
        /// lastColumn, or 0 if there is none. Example: the used range ends at row 10, rows 9 and 10
        /// are blank in A..C and B8 is set, so ("A","C") gives 8.
        /// </summary>
        protected int getLastNonEmptyRowId(ExcelWorksheet excelWorkSheet, string firstColumn, string lastColumn)
        {
            var rowCount = getLastRowId(excelWorkSheet);

            for (; rowCount > 0; rowCount--)
            {
                object[,] row = (object[,])excelWorkSheet.GetRange(String.Format("{0}{1}:{2}{3}", firstColumn, rowCount, lastColumn, rowCount));
                for (int j = 0; j <= row.GetUpperBound(1); j++)
                {
                    if (row[0, j] != null)
                    {
                        return rowCount;
                    }
                }
            }

            return rowCount;
        }

        /// <summary>
        /// Skips results that are null or a boxed double 0.0; an int 0 or the text "0" does not
        /// equal 0.0 and counts as non-zero. Returns 0 when every row is skipped.
        /// </summary>
        protected int getLastNonZeroRowId(ExcelWorksheet excelWorkSheet, string column)
        {
            var rowCount = getLastRowId(excelWorkSheet);

            for (; rowCount > 0; rowCount--)
            {
                object row = excelWorkSheet.GetRange(String.Format("{0}{1}", column, rowCount));
                if (row != null && !row.Equals(0.0))
                {
                    return rowCount;
                }
            }

            return rowCount;
        }

        /// <summary>
        /// Returns true as soon as any column-D cell, scanned from the bottom, holds one of the two
        /// additional-information type names.
        /// </summary>
        protected bool czyUzupelniajace(ExcelWorksheet excelWorkSheet)
        {
            var rowCount = getLastRowId(excelWorkSheet);
            for (int i = rowCount; i > 0; i--)
            {
                string tresc = excelWorkSheet.GetRange(String.Format("D{0}", i));

                if (tresc != null)
                {
                    if (tresc.Equals(@"dtsf:TPozycjaUzytkownikaInformacjiDodatkowej") || tresc.Equals(@"dtsf:TKwotaOkresUzytkownikaInformacjiDodatkowej"))
                        return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Nothing happens when firstRow lies beyond the used range.
        /// </summary>
        protected void clearErrors(ExcelWorksheet excelWorkSheet, int firstRow, string errorColumn)
        {
            int rowCount = getLastRowId(excelWorkSheet);
            for (int i = rowCount; i >= firstRow; i--)
            {
                string tresc = excelWorkSheet.GetRange(String.Format("{0}{1}", errorColumn, i));
                if (tresc != null)
                {
                    excelWorkSheet.SetRangeValue(String.Format("{0}{1}", errorColumn, i), (string)null);
                }
            }
        }





        protected int getLastRowId(ExcelWorksheet excelWorkSheet)
        {
            //jeśli nie da się pobrać tej wartości (pusty/sformatowany arkusz) to dolatuje nullptx
            //z Dimensions dostaniemy max zakres używanych komórek, w tym też pustych. 
            return excelWorkSheet.Dimension.End.Row;
        }

        /// <summary>
        /// True when any of the up to three values is non-null.
        /// </summary>
        internal bool isRequired(object value1, object value2, object value3 = null)
        {
            if (value1 != null || value2 != null || value3 != null)
                return true;
            return false;
        }

        /// <summary>
        /// The class does not implement IDisposable, so this must be called explicitly.
        /// </summary>
        internal void Dispose()
        {
            excelPackage?.Dispose();
        }
    }
}
