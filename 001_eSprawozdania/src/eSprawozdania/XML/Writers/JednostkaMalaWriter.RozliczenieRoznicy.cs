using OfficeOpenXml;
using System.IO;
using eSprawozdania.TypeConverter;
using System.Xml;
using JPK.Helpers;
using System.Resources;
using JPK;
using System.Windows;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaMalaWriter : Writer
    {
        // Generyczna metoda dla takich samych tabelek (nowesprawy)
        public void getRozliczenieRoznicy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var workSheet = getWorkSheet(excelWorkBook, 8, nazwaArkusza);
            workSheet.Protection.IsProtected = false;
            int last = getLastRowId(workSheet);

            // Sheet row 2 is data[0], the header, so data row i is sheet row i + 2; indexes 2, 3,
            // 6 and 7 are columns C, D, G and H: element name, type, current-year and prior-year
            // amounts.
            var data = workSheet.GetRange("A2:H" + last) as object[,];
            // One error cell per row below the header: with last = 10, data has 9 rows and
            // errorTable 8, matching the 8 cells of I3:I10 written at the end.
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];

            string jednostka;
            // An explicit thousands setting wins; otherwise attachment zal1 forces thousands and
            // anything else uses złoty.
            if(this.jednostkaSprawozdania == "tys") { jednostka = jednostkaSprawozdania; }
            else if (zgodnoscZalacznik == "zal1")   { jednostka = "tys"; }
            else                                    { jednostka = "zl";}

            // The root element takes its name from the header cell in column C and stays open
            // until after the loop.
            writer.WriteStartElement(data[0,2].ToString());

            for (int i = 1; i < data.GetLength(0); i++) // iteractja pomijająca nagłówek
            {
                if ((data[i, 3])?.ToString() == "dtsf:TKwotaOkres") // Wypełnianie :TKwotaOkres
                {
                    writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);

                    writer.WriteElementString("RB", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i, 6], "Rok bieżący", true, jednostka, ref errorMessage));

                    XmlWriterExtensions.WriteElementString(writer, "RP", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i, 7], false, jednostka, ref errorMessage), true);
                    
                    writer.WriteEndElement();
                    // Both amounts of the row go into the same errorMessage, so their errors are
                    // reported together against row i.
                    setError(workSheet, errorTable, i, ref errorMessage, ref bladDanych);

                }
                else if ((data[i, 3])?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej" ||
                         (data[i, 3])?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej2") // Wypełnianie :TPozycjaInformacjiDodatkowej
                {
                    // This type spans three rows: row i gives KwotaA and the next two rows give
                    // KwotaB and KwotaC, so both of those rows must lie within the read range.
                    writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteStartElement("Kwota", DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteStartElement("RB", DefinicjeTypySprawozdaniaFinansowe);

                    writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i, 6], "Rok bieżący (Wartość łączna)", true, jednostka, ref errorMessage));
                    setError(workSheet, errorTable, i, ref errorMessage, ref bladDanych);

                    XmlWriterExtensions.WriteElementString(writer, "KwotaB", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i + 1, 6], false, jednostka, ref errorMessage), true);
                    setError(workSheet, errorTable, i + 1, ref errorMessage, ref bladDanych);

                    XmlWriterExtensions.WriteElementString(writer, "KwotaC", DefinicjeTypySprawozdaniaFinansowe,
                        JpkKwota.ToString(data[i + 2, 6], false, jednostka, ref errorMessage), true);
                    setError(workSheet, errorTable, i + 2, ref errorMessage, ref bladDanych);

                    writer.WriteEndElement();
                    if (wystepujaWartosci(data, i, 7))  // jeśli są wartości w roku poprzednim, to dane z ostalnich 3 wierszy są wrzucane do elementu <RP>
                    {
                        writer.WriteStartElement("RP", DefinicjeTypySprawozdaniaFinansowe);

                        XmlWriterExtensions.WriteElementString(writer, "KwotaA", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 7], "Rok poprzedni (Wartość łączna)", true, jednostka, ref errorMessage), true);
                        setError(workSheet, errorTable, i, ref errorMessage, ref bladDanych);

                        XmlWriterExtensions.WriteElementString(writer, "KwotaB", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i + 1, 7], "Rok poprzedni", false, jednostka, ref errorMessage), true);
                        setError(workSheet, errorTable, i + 1, ref errorMessage, ref bladDanych);

                        XmlWriterExtensions.WriteElementString(writer, "KwotaC", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i + 2, 7], "Rok poprzedni", false, jednostka, ref errorMessage), true);
                        setError(workSheet, errorTable, i + 2, ref errorMessage, ref bladDanych);

                        writer.WriteEndElement();

                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // Together with the loop's own increment this moves on to row i + 3, past the
                    // two rows already used.
                    i += 2;
                }
            }
            writer.WriteEndElement();

            workSheet.SetRangeValue("I3:I" + last, errorTable);
            workSheet.RangeWrape("I3:I" + last, false);

            CloseWorkSheet(workSheet);
        }



        private void setError(ExcelWorksheet excelWorkSheet, object[,] errorTable, int i, ref string errorMessage, ref bool bladDanych)
        {
            SetErrorColumn(excelWorkSheet, errorTable, i, errorMessage);
            // A non-empty message marks the whole report as having data errors; clearing it
            // afterwards keeps the next conversion's errors from being recorded against this row.
            if (errorMessage != "") { bladDanych = true; }
            errorMessage = "";
        }

        private bool wystepujaWartosci(object[,] data, int i, int j)
        {
            bool wystepuja = false;
            // Checks rows i to i + 2 of column j; one non-null cell is enough, and an empty string
            // counts as a value.
            for (int k = i; k < i + 3; k++) { if (data[k, j] != null) { wystepuja = true; } }
            if (wystepuja) { return true; }
            return false;
        }

        private void saveErrorMessage(string filePath, string error)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(filePath)))
            {
                ExcelWorkbook workbook = package.Workbook;
                ExcelHelper helper = new ExcelHelper();
                ExcelWorksheet workSheetWprowadzenie = helper.getWorkSheet(workbook, 1, "Wprowadzenie");
                workSheetWprowadzenie.Protection.IsProtected = false;
                // The error text goes into cell E24 (row 24, column 5) of the Wprowadzenie sheet,
                // with wrapping turned on for long messages.
                workSheetWprowadzenie.Cells[24, 5].Value = error;
                workSheetWprowadzenie.Cells[24, 5].Style.WrapText = true;
                // CloseWorkSheet runs on every sheet in the package before saving, not only on the
                // sheet edited here.
                foreach (ExcelWorksheet worksheet in workbook.Worksheets)
                {
                    // zamykam wszystkie arkusze
                    this.CloseWorkSheet(worksheet);
                }

                package.Save();
            }

        }

    }
}
