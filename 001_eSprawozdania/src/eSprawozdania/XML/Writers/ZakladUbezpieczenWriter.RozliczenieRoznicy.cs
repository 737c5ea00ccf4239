#region

using System.Xml;
using eSprawozdania.TypeConverter;
using JPK.Helpers;
using OfficeOpenXml;

#endregion

namespace eSprawozdania.Xml.Writers
{
    public partial class ZakladUbezpieczenWriter : Writer
    {
        public void getRozliczenieRoznicy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 11, nazwaArkusza);
            // Protection is lifted so that the error column can be written.
            excelWorkSheet.Protection.IsProtected = false;

            var lastRowId = getLastRowId(excelWorkSheet);
            // data[0, *] is sheet row 2 and data[i, *] is row i + 2. Indexes 2, 3, 6 and 7 are
            // columns C, D, G and H.
            var data = excelWorkSheet.GetRange("A2:H" + lastRowId) as object[,];
            // One slot per sheet row from 3 to lastRowId, matching I3:I. For example, lastRowId 10
            // gives 9 data rows and 8 error slots.
            var errorTable = new object[data.GetLength(0) - 1, 1];

            if (czyArkuszWypelniony(excelWorkSheet, 3, "G", "H"))
            {
                // Cell C2 names the section root, which is closed after the loop.
                writer.WriteStartElement(data[0, 2].ToString());

                for (var i = 1; i < data.GetLength(0); i++)
                {
                    // Single-row amount: column G becomes RB and column H becomes RP.
                    if (data[i, 3]?.ToString() == "dtsf:TKwotaOkres")
                    {
                        writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                        writer.WriteElementString("RB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Rok bieżący", true, jednostkaSprawozdania, ref errorMessage));
                        writer.WriteElementString("RP", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
                        writer.WriteEndElement();

                        // Flushes the messages from both conversions into this row's error slot.
                        setError(excelWorkSheet, errorTable, i, ref errorMessage, ref bladDanych);
                    }

                    // Three-row block: row i and the next two supply KwotaA, KwotaB and KwotaC, so
                    // both following rows must exist within the range.
                    if (data[i, 3]?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej" ||
                        data[i, 3]?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej2")
                    {
                        writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);

                        writer.WriteStartElement("Kwota", DefinicjeTypySprawozdaniaFinansowe);

                        writer.WriteStartElement("RB", DefinicjeTypySprawozdaniaFinansowe);

                        writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Rok bieżący (Wartość łączna)", true, jednostkaSprawozdania, ref errorMessage));
                        setError(excelWorkSheet, errorTable, i, ref errorMessage, ref bladDanych);
                        writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i + 1, 6], false, jednostkaSprawozdania, ref errorMessage), true);
                        setError(excelWorkSheet, errorTable, i + 1, ref errorMessage, ref bladDanych);
                        writer.WriteElementString("KwotaC", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i + 2, 6], false, jednostkaSprawozdania, ref errorMessage), true);
                        setError(excelWorkSheet, errorTable, i + 2, ref errorMessage, ref bladDanych);
                        writer.WriteEndElement();

                        // RP is written only when at least one of the three column H cells is
                        // non-null.
                        if (wystepujaWartosci(data, i, 7))
                        {
                            writer.WriteStartElement("RP", DefinicjeTypySprawozdaniaFinansowe);

                            writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], "Rok poprzedni (Wartość łączna)", true, jednostkaSprawozdania, ref errorMessage), true);
                            setError(excelWorkSheet, errorTable, i, ref errorMessage, ref bladDanych);
                            writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i + 1, 7], "Rok poprzedni", false, jednostkaSprawozdania, ref errorMessage), true);
                            setError(excelWorkSheet, errorTable, i + 1, ref errorMessage, ref bladDanych);
                            writer.WriteElementString("KwotaC", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i + 2, 7], "Rok poprzedni", false, jednostkaSprawozdania, ref errorMessage), true);
                            setError(excelWorkSheet, errorTable, i + 2, ref errorMessage, ref bladDanych);

                            writer.WriteEndElement();
                        }

                        // Closes Kwota, then the item element.
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        // Skips the two rows already consumed. For example, a block at i = 5 uses
                        // rows 5–7, and the loop resumes at 8.
                        i += 2;
                    }
                }

                writer.WriteEndElement();
            }

            // Written whether or not the sheet passed the fill check.
            excelWorkSheet.SetRangeValue("I3:I" + lastRowId, errorTable);

            excelWorkSheet.RangeWrape("I3:I" + lastRowId, false);
            CloseWorkSheet(excelWorkSheet);
        }

        /// <summary>
        /// bladDanych only ever goes from false to true here, so one bad cell marks the whole run.
        /// Clearing errorMessage keeps a message from being attributed to the next row.
        /// </summary>
        private void setError(ExcelWorksheet excelWorkSheet, object[,] errorTable, int i, ref string errorMessage, ref bool bladDanych)
        {
            SetErrorColumn(excelWorkSheet, errorTable, i, errorMessage);
            if (errorMessage != "")
            {
                bladDanych = true;
            }

            errorMessage = "";
        }


        /// <summary>
        /// True if any of rows i, i + 1 and i + 2 in column j holds a value. Assumes i + 2 is
        /// within range.
        /// </summary>
        private bool wystepujaWartosci(object[,] data, int i, int j)
        {
            var czyWartosc = false;

            for (var k = i; k < i + 3; k++)
            {
                if (data[k, j] != null)
                {
                    czyWartosc = true;
                }
            }

            if (czyWartosc)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the workbook at filePath separately and writes the error into cell B4 of sheet
        /// Wprowadzenie with wrapping. It then closes every sheet through CloseWorkSheet and saves.
        /// </summary>
        private void saveErrorMessage(string filePath, string error)
        {
            using (var excelPackage = new ExcelPackage(new System.IO.FileInfo(filePath)))
            {
                var excelWorkBook = excelPackage.Workbook;
                var excelHelper = new ExcelHelper();

                var wprowadzenie = excelHelper.getWorkSheet(excelWorkBook, 1, "Wprowadzenie");
                wprowadzenie.Protection.IsProtected = false;
                wprowadzenie.Cells[4, 2].Value = error;
                wprowadzenie.Cells[4, 2].Style.WrapText = true;

                //zamkniecie arkuszy
                foreach (var workSheet in excelWorkBook.Worksheets)
                {
                    CloseWorkSheet(workSheet);
                }

                excelPackage.Save();
            }
        }
    }
}
