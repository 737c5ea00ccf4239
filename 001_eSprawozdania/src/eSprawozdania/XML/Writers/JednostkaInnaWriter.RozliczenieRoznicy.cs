/*
 * Turns one worksheet of the workbook into XML elements in the DefinicjeTypySprawozdaniaFinansowe
 * namespace, and writes per-row error text back into the sheet. getRozliczenieRoznicy loads the
 * used range into a 2D array and walks it by the type name in the fourth column. Plain amount rows
 * are written directly. Three-row A/B/C blocks go to rozlRoznKwoty, and the user-defined rows that
 * follow a block go to rozlRoznPozUzyt. Every conversion leaves text in the shared errorMessage
 * field, and setError moves that text into errorTable and clears it, so it must run after each
 * row's conversions.
 */
using System.IO;
using System.Xml;
using JPK.Helpers;
using OfficeOpenXml;
using eSprawozdania.TypeConverter;


namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaInnaWriter : Writer
    {
        /// <summary>
        /// Sets bladDanych to true when any row of this sheet had an error, and never sets it back
        /// to false, so errors from earlier sheets are kept.
        /// </summary>
        public void getRozliczenieRoznicy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 8, nazwaArkusza);
            // Protection is removed because the error column is written into this sheet at the
            // end.
            excelWorkSheet.Protection.IsProtected = false;
            int lastRowId = getLastRowId(excelWorkSheet);
            int sumaWierszy = 0;
            int firstRowId = 0;

            int rpCol = 10;
            string lastCol;
            string errorCol;
            bool bladArkusza = false;

            if (czyUzupelniajace(excelWorkSheet))
            {
                rpCol = 10;
                lastCol = "K";
                errorCol = "L";
                firstRowId = 3;
            }
            else
            {
                rpCol = 7;
                lastCol = "H";
                errorCol = "I";
                firstRowId = 2;
            }

            object[,] data = excelWorkSheet.GetRange("A" + firstRowId + ":" + lastCol + lastRowId) as object[,];

            // Holds one slot for each data row after the header row of the range, so data row i
            // maps to errorTable[i - 1].
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];
            // The root element takes its name from the header row of the range.
            writer.WriteStartElement(data[0, 2].ToString());

            for (int i = 1; i < data.GetLength(0); i++)
            {
                if (data[i, 3]?.ToString() == "dtsf:TKwotaOkres")
                {
                    writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteElementString("RB", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i, 6], "Rok bieżący", true, jednostkaSprawozdania, ref errorMessage));
                    
                    writer.WriteElementString("RP", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i, rpCol], false, jednostkaSprawozdania, ref errorMessage), true);
                    writer.WriteEndElement();

                    // Runs once after both the RB and RP conversions, so whatever they left in
                    // errorMessage is recorded against row i.
                    setError(excelWorkSheet, errorTable, i, ref errorMessage, ref bladArkusza);
                }
                else if (data[i, 3]?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej" || data[i, 3]?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej2")
                {
                    // A position block spans rows i, i+1 and i+2, which hold the A, B and C
                    // amounts. The current-year values are always written.
                    writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteStartElement("Kwota", DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteStartElement("RB", DefinicjeTypySprawozdaniaFinansowe);
                    rozlRoznKwoty(writer, excelWorkSheet, data, errorTable, "RB", i, 6, ref bladArkusza);
                    writer.WriteEndElement();

                    // RP is written only when at least one of the three prior-year cells is
                    // non-null.
                    if (wystepujaWartosci(data, i, rpCol))
                    {
                        writer.WriteStartElement("RP", DefinicjeTypySprawozdaniaFinansowe);
                        rozlRoznKwoty(writer, excelWorkSheet, data, errorTable, "RP", i, rpCol, ref bladArkusza);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    // Reset here so that it stays 0 when no user-defined rows follow the block.
                    sumaWierszy = 0;

                    // User-defined items are expected right after the three-row block, starting at
                    // i + 3.
                    if (data[i + 3, 3]?.ToString() == "dtsf:TPozycjaUzytkownikaInformacjiDodatkowej" || data[i + 3, 3]?.ToString() == "dtsf:TKwotaOkresUzytkownikaInformacjiDodatkowej")
                    {
                        rozlRoznPozUzyt(writer, excelWorkSheet, data, errorTable, i + 3, rpCol, data[i + 3, 3].ToString(), ref sumaWierszy, ref bladArkusza);
                    }

                    // Closes the element opened for the position, so the user-defined items end up
                    // nested inside it.
                    writer.WriteEndElement();
                    // Skips the block and its user items, with the loop's i++ supplying the last
                    // step. For example, i = 5 with two 4-row items gives i = 5 + 3 + 8 - 1 = 15,
                    // so the next row read is 16.
                    i = i + 3 + sumaWierszy - 1;
                }
            }

            writer.WriteEndElement();
            // Starts at firstRowId + 1 so that errorTable[0] lands beside data row 1. On a
            // supplementary sheet ending at row 40 this writes L4:L40.
            excelWorkSheet.SetRangeValue(errorCol + (firstRowId + 1) + ":" + errorCol + lastRowId, errorTable);
            excelWorkSheet.RangeWrape(errorCol + (firstRowId + 1) + ":" + errorCol + lastRowId, false);
            CloseWorkSheet(excelWorkSheet);
            if (bladArkusza) { bladDanych = true; }
            worksheetError(bladArkusza, nazwaArkusza, ref globalErrorMessage);
        }

        /// <summary>
        /// Writes KwotaA, KwotaB and KwotaC from rows row, row+1 and row+2 of column col. Only
        /// KwotaA is converted as required and given a field name. setError follows each value, so
        /// each message goes to its own row.
        /// </summary>
        private void rozlRoznKwoty(XmlWriter writer, ExcelWorksheet excelWorkSheet, object[,] data, object[,] errorTable, string rok, int row, int col, ref bool bladDanych)
        {
            string nazwaPola;
            if (rok == "RB") { nazwaPola = "Rok bieżący (Wartość łączna)"; }
            else { nazwaPola = "Rok poprzedni (Wartość łączna)"; }

            writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe,
                    JpkKwota.ToString(data[row, col], nazwaPola, true, jednostkaSprawozdania, ref errorMessage));
            setError(excelWorkSheet, errorTable, row, ref errorMessage, ref bladDanych);

            writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe,
                JpkKwota.ToString(data[row + 1, col], false, jednostkaSprawozdania, ref errorMessage), true);
            setError(excelWorkSheet, errorTable, row + 1, ref errorMessage, ref bladDanych);

            writer.WriteElementString("KwotaC", DefinicjeTypySprawozdaniaFinansowe,
                JpkKwota.ToString(data[row + 2, col], false, jednostkaSprawozdania, ref errorMessage), true);
            setError(excelWorkSheet, errorTable, row + 2, ref errorMessage, ref bladDanych);
        }

        /// <summary>
        /// Consumes consecutive user-defined rows starting at i and adds the number of rows read to
        /// sumaWierszy, which the caller uses to skip them. Rows per item are 4 or 3, chosen from
        /// the type passed in, and that choice holds for the whole loop.
        /// </summary>
        private void rozlRoznPozUzyt(XmlWriter writer, ExcelWorksheet excelWorkSheet, object[,] data, object[,] errorTable, int i, int rpCol, string typ, ref int sumaWierszy, ref bool bladDanych)
        {
            sumaWierszy = 0;
            int wierszyNaPozycje;
            if (typ == "dtsf:TPozycjaUzytkownikaInformacjiDodatkowej")
            {
                wierszyNaPozycje = 4;
            }
            else
            {
                wierszyNaPozycje = 3;
            }

            while (data[i, 3]?.ToString() == "dtsf:TPozycjaUzytkownikaInformacjiDodatkowej" || data[i, 3]?.ToString() == "dtsf:TKwotaOkresUzytkownikaInformacjiDodatkowej")
            {
                writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteElementString("NazwaPozycji", DefinicjeTypySprawozdaniaFinansowe,
                    JpkString.ToString(data[i, 4], "Nazwa pozycji", true, ref errorMessage));
                writer.WriteStartElement("Kwoty", DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteStartElement("RB", DefinicjeTypySprawozdaniaFinansowe);

                // Only the four-row type wraps the RB amounts in a Kwota element.
                if (typ == "dtsf:TPozycjaUzytkownikaInformacjiDodatkowej")
                {
                    writer.WriteStartElement("Kwota", DefinicjeTypySprawozdaniaFinansowe);
                }

                rozlRoznKwoty(writer, excelWorkSheet, data, errorTable, "RB", i, 6, ref bladDanych);

                if (typ == "dtsf:TPozycjaUzytkownikaInformacjiDodatkowej")
                {
                    writer.WriteEndElement();
                }

                // In the four-row type the fourth row (i + 3) holds the legal basis in indexes 6
                // to 9. Art is converted as required and the rest as optional.
                if (typ == "dtsf:TPozycjaUzytkownikaInformacjiDodatkowej")
                {
                    writer.WriteStartElement("PodstawaPrawna", DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteElementString("Art", DefinicjeTypySprawozdaniaFinansowe,
                        JpkString.ToString(data[i + 3, 6], "Artykuł", true, ref errorMessage));
                    writer.WriteElementString("Ust", DefinicjeTypySprawozdaniaFinansowe,
                        JpkString.ToString(data[i + 3, 7], "Ustęp", false, ref errorMessage), true);
                    writer.WriteElementString("Pkt", DefinicjeTypySprawozdaniaFinansowe,
                        JpkString.ToString(data[i + 3, 8], "Punkt", false, ref errorMessage), true);
                    writer.WriteElementString("Lit", DefinicjeTypySprawozdaniaFinansowe,
                        JpkString.ToString(data[i + 3, 9], "Litera", false, ref errorMessage), true);

                    // Records the legal-basis messages against that fourth row.
                    setError(excelWorkSheet, errorTable, i + 3, ref errorMessage, ref bladDanych);       

                    writer.WriteEndElement();
                }

                // Closes RB.
                writer.WriteEndElement();

                if (wystepujaWartosci(data, i, rpCol))
                {
                    writer.WriteStartElement("RP", DefinicjeTypySprawozdaniaFinansowe);
                    rozlRoznKwoty(writer, excelWorkSheet, data, errorTable, "RP", i, rpCol, ref bladDanych);
                    writer.WriteEndElement();
                }

                // Closes Kwoty, then the item element.
                writer.WriteEndElement();
                writer.WriteEndElement();

                // For example, two four-row items leave sumaWierszy at 8, and i moves on by 4 each
                // time.
                sumaWierszy = sumaWierszy + wierszyNaPozycje;
                i = i + wierszyNaPozycje;
            }
        }

        /// <summary>
        /// Returns true when any of the four cells j to j+3 in row i is non-null.
        /// </summary>
        private bool podsPrawnaCzyWyste(object[,] data, int i, int j)
        {
            bool podstawaCzyWyste = false;
            for (int k = j; k < j + 4; k++)
            {
                if (data[i, k] != null)
                {
                    podstawaCzyWyste = true;
                }
            }
            if (podstawaCzyWyste) { return true; }
            return false;
        }

        /// <summary>
        /// Text already stored for the row is put in front of the new message. The shared message
        /// is cleared afterwards, so the next conversion starts empty. Any non-empty message sets
        /// the error flag.
        /// </summary>
        private void setError(ExcelWorksheet excelWorkSheet, object[,] errorTable, int i, ref string errorMessage, ref bool bladDanych)
        {
            if (errorTable[i - 1, 0] != null)
            {
                errorMessage = errorTable[i - 1, 0].ToString() + " " + errorMessage;
            }
            SetErrorColumn(excelWorkSheet, errorTable, i, errorMessage);
            if (errorMessage != "") { bladDanych = true; }
            errorMessage = "";
        }

        /// <summary>
        /// Returns true when any of rows i, i+1 and i+2 has a non-null value in column j, which
        /// tells the callers whether to write an RP element.
        /// </summary>
        private bool wystepujaWartosci(object[,] data, int i, int j)
        {
            bool wartosciCzyWyste = false;
            for (int k = i; k < i + 3; k++)
            {
                if (data[k, j] != null)
                {
                    wartosciCzyWyste = true;
                }
            }
            if (wartosciCzyWyste) { return true; }
            return false;
        }

        /// <summary>
        /// Opens the workbook file on its own and writes error into cell E22 of the "Wprowadzenie"
        /// sheet with wrapping turned on. It then passes every sheet to CloseWorkSheet and saves
        /// the file.
        /// </summary>
        private void saveErrorMessage(string filePath, string error)
        {

            using (ExcelPackage excel = new ExcelPackage(new FileInfo(filePath)))
            {
                ExcelWorkbook excelWorkBook = excel.Workbook;
                ExcelHelper excelHelper = new ExcelHelper();
                ExcelWorksheet excelWorkSheet = excelHelper.getWorkSheet(excelWorkBook, 1, "Wprowadzenie");
                excelWorkSheet.Protection.IsProtected = false;

                excelWorkSheet.Cells[22, 5].Value = error;
                excelWorkSheet.Cells[22, 5].Style.WrapText = true;
                foreach (ExcelWorksheet worksheet in excelWorkBook.Worksheets)
                {
                    CloseWorkSheet(worksheet);
                }
                excel.Save();
            }
        }
    }
}
