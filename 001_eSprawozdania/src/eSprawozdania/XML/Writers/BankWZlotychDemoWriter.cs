/*
 * Builds the XML financial statement for a bank in złoty from an Excel workbook, and writes
 * validation messages back into that same workbook. Write opens the workbook with EPPlus, creates
 * the XML file at xmlTempPath and fills the Bank root in a fixed order: header and introduction
 * from the Wprowadzenie sheet, the profit and loss tree from the RZiS sheet, then the
 * additional-information sheet with its attached files. Each section unprotects its sheet,
 * converts cells through the Jpk converters, which receive the shared error strings by reference,
 * and passes the sheet to CloseWorkSheet. The shared bladDanych flag gathers failures from all
 * sections, and Write returns false whenever it is set.
 */
using eSprawozdania.TypeConverter;
using JPK.Helpers;
using Microsoft.CSharp.RuntimeBinder;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.IO;
using System.Windows;
using System.Xml;

namespace eSprawozdania.Xml.Writers
{
    /// <summary>
    /// Writer supplies the shared state used here: xlsxPath, xmlTempPath, the open package and
    /// workbook, the error strings, the bladDanych flag and the worksheet helpers.
    /// </summary>
    public class BankWZlotychDemoWriter : Writer
    {
        private Models.BankWZlotychModel model;

        /// <summary>
        /// Namespace URIs for the output; Write binds each one to a prefix on the root element, and
        /// the section methods pass them to put single elements into a namespace.
        /// </summary>
        private string BankStruktury = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/BankStruktury";
        private string BankWZlotych = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/BankWZlotych";
        private string DefinicjeTypy = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/";
        private string DefinicjeTypySprawozdaniaFinansowe = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/DefinicjeTypySprawozdaniaFinansowe/";

        public BankWZlotychDemoWriter(string xlsxPath)
        {
            this.xlsxPath = xlsxPath;
        }

        internal void setModel(Models.BankWZlotychModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// Returns true only when the workbook opened and no section flagged bad data; in both
        /// other cases the user sees a message box first.
        /// </summary>
        internal override Boolean Write()
        {
            try
            {
                // A missing, locked or unreadable file throws here, and the catch below ends the
                // run before any XML is written.
                excelPackage = new ExcelPackage(new FileInfo(xlsxPath));
            }
            catch
            {
                if (MessageBox.Show("Problem z odczytem pliku .xlsx (Excel).", "Błąd", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    return false;
                }
            }

            excelWorkBook = excelPackage.Workbook;

            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true
            };
            // The using block disposes the writer, so the XML file is complete and closed before
            // the workbook is saved.
            using (XmlWriter writer = XmlWriter.Create(xmlTempPath, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Bank", BankWZlotych);
                // Declaring the prefixes once on the root lets child elements in these namespaces
                // reuse them instead of repeating declarations.
                writer.WriteAttributeString("xmlns", "dtsf", null, DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteAttributeString("xmlns", "etd", null, DefinicjeTypy);
                writer.WriteAttributeString("xmlns", "bnk", null, BankStruktury);
                writer.WriteAttributeString("xmlns", "tns", null, BankWZlotych);

                // The order matters: the three calls write consecutive children of Bank, and each
                // passes the bladDanych field by reference, so any section can set it.
                getWprowadzenie(writer);
                getRZiS(writer, ref bladDanych);
                getDodInfo(writer, ref bladDanych);

                writer.WriteEndElement();
            }

            // The per-row error notes written into the sheets are saved here, before
            // saveErrorMessage reopens the file from disk; in the reverse order this save would
            // overwrite the B22 message.
            excelPackage.Save();

            saveErrorMessage(xlsxPath, globalErrorMessage);

            if (bladDanych)
            {
                MessageBox.Show("W pliku .xlsx (Excel) są błędy. Aby wygenerować e-Sprawozdanie należy je poprawić.\n", "Błędne dane");
                return false;
            }

            return true;
        } 

        /// <summary>
        /// Writes the Naglowek header and the whole introduction from fixed cells of the first
        /// sheet. A true flag passed to a converter makes the field required, and false makes it
        /// optional.
        /// </summary>
        public void getWprowadzenie(XmlWriter writer)
        {
            ExcelWorksheet workSheet = getWorkSheet(excelWorkBook, 1, "Wprowadzenie");
            workSheet.Protection.IsProtected = false;

            writer.WriteStartElement("Naglowek");
            // The period cells B16 and B17 are read again further down for P_2A, where they are
            // required; here they are optional.
            writer.WriteElementString("OkresOd", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(workSheet.GetRange("B16"), "OkresOd", false, ref globalErrorMessage));
            writer.WriteElementString("OkresDo", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(workSheet.GetRange("B17"), "OkresDo", false, ref globalErrorMessage));
            // The preparation date is the machine's current date, not a value taken from the
            // workbook.
            writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe, DateTime.Now.ToString("yyyy-MM-dd"));

            writer.WriteStartElement("KodSprawozdania", BankStruktury);
            writer.WriteAttributeString("kodSystemowy", "SFBNKZ (1)");
            writer.WriteAttributeString("wersjaSchemy", "1-0E");
            writer.WriteValue("SprFinBankWZlotych");
            writer.WriteEndElement();

            writer.WriteElementString("WariantSprawozdania", BankStruktury, "1");

            writer.WriteEndElement();

            writer.WriteStartElement("WprowadzenieDoSprawozdaniaFinansowego");
            writer.WriteStartElement("P_1");
            writer.WriteStartElement("P_1A");
            writer.WriteElementString("NazwaFirmy", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(workSheet.GetRange("B8"), "Nazwa Firmy", true, ref globalErrorMessage));
            writer.WriteStartElement("Siedziba", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("Wojewodztwo", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(workSheet.GetRange("B12"), "Wojewodztwo", true, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(workSheet.GetRange("B11"), "Powiat", true, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(workSheet.GetRange("B10"), "Gmina", true, ref globalErrorMessage));
            writer.WriteElementString("Miejscowosc", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(workSheet.GetRange("B9"), "Miejscowosc", true, ref globalErrorMessage));
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteElementString("P_1B", JpkString.ToString(workSheet.GetRange("B13"), "Sąd", true, ref globalErrorMessage));
            writer.WriteElementString("P_1C", JpkString.ToString(workSheet.GetRange("B14"), "Zakres działalności", true, ref globalErrorMessage));
            writer.WriteEndElement();
            writer.WriteStartElement("P_2");
            writer.WriteStartElement("P_2A");
            writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(workSheet.GetRange("B16"), "Data Od", true, ref globalErrorMessage));
            writer.WriteElementString("DataDo", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(workSheet.GetRange("B17"), "Data Do", true, ref globalErrorMessage));
            writer.WriteEndElement();
            // Optional fields go through XmlWriterExtensions with the converted string, unlike
            // required fields, which use XmlWriter.WriteElementString directly.
            XmlWriterExtensions.WriteElementString(writer, "P_2B", (string)JpkString.ToString(workSheet.GetRange("B18"), "Wyjaśnienie", false, ref globalErrorMessage), true);
            writer.WriteEndElement();
            XmlWriterExtensions.WriteElementString(writer, "P_3", (string)JpkString.ToString(workSheet.GetRange("B20"), "Czy dane łączne", false, ref globalErrorMessage), true);
            writer.WriteStartElement("P_4");
            writer.WriteElementString("P_4A", JpkString.ToString(workSheet.GetRange("E4"), "P_4A", true, ref globalErrorMessage));
            writer.WriteElementString("P_4B", JpkBool.ToString(workSheet.GetRange("E5"), "P_4B", true, ref globalErrorMessage));
            XmlWriterExtensions.WriteElementString(writer, "P_4C", (string)JpkString.ToString(workSheet.GetRange("E6"), "P_4C", false, ref globalErrorMessage), true);
            writer.WriteEndElement();

            // The whole P_5 group is written only when E8 holds a value; when E8 is empty, P_5B in
            // E9 is ignored as well.
            if (workSheet.GetRange("E8") != null)
            {
                writer.WriteStartElement("P_5");
                writer.WriteElementString("P_5A", JpkBool.ToString(workSheet.GetRange("E8"), "P_5A", true, ref globalErrorMessage));
                XmlWriterExtensions.WriteElementString(writer, "P_5B", (string)JpkString.ToString(workSheet.GetRange("E9"), "P_5B", false, ref globalErrorMessage), true);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("P_6");
            // Each P_6 part may be longer than one element allows, so dlugiePola may write several
            // elements with the same name.
            dlugiePola(writer, workSheet, "E11", "P_6A");
            dlugiePola(writer, workSheet, "E13", "P_6B");
            dlugiePola(writer, workSheet, "E15", "P_6C");
            dlugiePola(writer, workSheet, "E17", "P_6D");
            dlugiePola(writer, workSheet, "E18", "P_6E");
            writer.WriteEndElement();

            XmlWriterExtensions.WriteElementString(writer, "P_7", (string)JpkString.ToString(workSheet.GetRange("E20"), "P_7", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_8", (string)JpkString.ToString(workSheet.GetRange("E22"), "P_8", false, ref globalErrorMessage), true);

            // The P_9 group depends on E25 in the same way P_5 depends on E8.
            if (workSheet.GetRange("E25") != null)
            {
                writer.WriteStartElement("P_9");
                writer.WriteElementString("P_9A", JpkString.ToString(workSheet.GetRange("E25"), "P_9A", true, ref globalErrorMessage));
                XmlWriterExtensions.WriteElementString(writer, "P_9B", (string)JpkKwota.ToString(workSheet.GetRange("E26"), "P_9B", false, ref globalErrorMessage), true);
                XmlWriterExtensions.WriteElementString(writer, "P_9C", (string)JpkKwota.ToString(workSheet.GetRange("E27"), "P_9C", false, ref globalErrorMessage), true);
                writer.WriteEndElement();
            }

            XmlWriterExtensions.WriteElementString(writer, "P_10", (string)JpkString.ToString(workSheet.GetRange("E29"), "P_10", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_11", (string)JpkString.ToString(workSheet.GetRange("E32"), "P_11", false, ref globalErrorMessage), true);
            writer.WriteStartElement("P_12");
            writer.WriteElementString("P_12A", JpkKwota.ToString(workSheet.GetRange("E36"), "P_12A", true, ref globalErrorMessage));
            writer.WriteElementString("P_12A_Opis", JpkString.ToString(workSheet.GetRange("E37"), "P_12A_Opis", true, ref globalErrorMessage));
            XmlWriterExtensions.WriteElementString(writer, "P_12B", (string)JpkKwota.ToString(workSheet.GetRange("E38"), "P_12B", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_12B_Opis", (string)JpkString.ToString(workSheet.GetRange("E39"), "P_12B_Opis", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_12C", (string)JpkKwota.ToString(workSheet.GetRange("E40"), "P_12C", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_12C_Opis", (string)JpkString.ToString(workSheet.GetRange("E41"), "P_12C_Opis", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_12D", (string)JpkKwota.ToString(workSheet.GetRange("E42"), "P_12D", false, ref globalErrorMessage), true);
            XmlWriterExtensions.WriteElementString(writer, "P_12D_Opis", (string)JpkString.ToString(workSheet.GetRange("E43"), "P_12D_Opis", false, ref globalErrorMessage), true);
            writer.WriteEndElement();
            writer.WriteEndElement();

            CloseWorkSheet(workSheet);

            // Any non-null text left in globalErrorMessage by the converters above marks the data
            // as bad for the whole run.
            if (globalErrorMessage != null)
            {
                bladDanych = true;
            }
        }

        /// <summary>
        /// Writes the cell excelPole as one element named nazwaPola, or as a run of elements with
        /// that name when the text is longer than 3500 characters.
        /// </summary>
        public void dlugiePola(XmlWriter writer, ExcelWorksheet excelWorkSheet, string excelPole, string nazwaPola)
        {
            string pole = excelWorkSheet.GetRange(excelPole)?.ToString();

            // An empty cell still goes to the required-field converter, so a missing value is
            // reported instead of being skipped silently.
            if (pole == null || pole?.Length <= 3500)
            {
                writer.WriteElementString(nazwaPola, JpkString.ToString(excelWorkSheet.GetRange(excelPole), nazwaPola, true, ref globalErrorMessage));
            }
            else
            {
                int start = 0;
                string czescPola;
                do
                {
                    czescPola = "";
                    try
                    {
                        // Substring with a length of 3500 throws once fewer characters remain, and
                        // the catch then takes the rest. For 8000 characters the pieces start at
                        // 0, 3500 and 7000, and the last piece has 1000 characters.
                        czescPola = pole.Substring(start, 3500);
                    }
                    catch (Exception)
                    {
                        czescPola = pole.Substring(start);
                    }

                    writer.WriteElementString(nazwaPola, JpkString.ToString(czescPola, nazwaPola, true, ref globalErrorMessage));
                    // The loop stops when start reaches or passes the length, so a text of exactly
                    // 7000 characters gives two pieces and no empty third one.
                    start += 3500;
                } while (pole.Length > start);
            }

        }

        /// <summary>
        /// Turns the RZiS sheet into nested XML driven by its columns. Column A marks a group
        /// start, C is the element name, D the item type, E the item name, F to H the amounts, and
        /// B how many open elements to close after the row.
        /// </summary>
        public void getRZiS(XmlWriter writer, ref bool bladDanych)
        {
            ExcelWorksheet workSheet = getWorkSheet(excelWorkBook, 2, "RZiS");
            workSheet.Protection.IsProtected = false;

            // The range A2:H{lastRow} is read as a 2D array; data[0, *] is sheet row 2, and
            // data[i, *] is sheet row i + 2.
            int lastRow = getLastRowId(workSheet) - 1;
            object[,] data = workSheet.GetRange("A2:H" + lastRow) as object[,];
            // There is one error slot for each row after row 2, so the table matches the range
            // I3:I{lastRow} written back at the end.
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];
            string iloscZakonczen = "";

            // Cell C2 names the element that wraps the whole section.
            writer.WriteStartElement(data[0, 2].ToString());

            for (int i = 1; i < data.GetLength(0); i++)
            {
                string error = "";
                // A group start opens its element and writes the group's own amounts, but leaves
                // the element open so the following rows nest inside it.
                if (data[i, 0]?.ToString() == "Początek")
                {
                    writer.WriteStartElement(data[i, 2].ToString(), BankStruktury);
                    writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, ref error));
                    writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, ref error));
                    XmlWriterExtensions.WriteElementString(writer, "KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, ref error), true);
                }

                else if (data[i, 3]?.ToString() == "dtsf:TPozycjaSprawozdania" || data[i, 3]?.ToString() == "dtsf:TKwotyPozycji")
                {
                    writer.WriteStartElement(data[i, 2].ToString(), BankStruktury);
                    writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, ref error));
                    writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, ref error));
                    XmlWriterExtensions.WriteElementString(writer, "KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, ref error), true);
                    // Column B holds the number of elements to close here. For example, 2 closes
                    // this item and the group that holds it. A value that is not an integer makes
                    // Int32.Parse throw, and nothing in this method catches that.
                    if (data[i, 1] != null)
                    {
                        iloscZakonczen = data[i, 1]?.ToString();
                        for (int j = 0; j < Int32.Parse(iloscZakonczen); j++)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }

                else if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                {
                    // When C is empty no element is opened for the row, so the closing count in B
                    // must not include one for it.
                    if (data[i, 2] != null)
                    {
                        writer.WriteStartElement(data[i, 2].ToString(), BankStruktury);
                    }
                    // The item name is required and is written without a namespace, unlike the
                    // amounts.
                    writer.WriteElementString("NazwaPozycji", JpkString.ToString(data[i, 4], true, ref error));
                    writer.WriteStartElement("KwotyPozycji");
                    writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, ref error));
                    writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, ref error));
                    XmlWriterExtensions.WriteElementString(writer, "KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, ref error), true);
                    writer.WriteEndElement();
                    // Rows whose A and D match none of the cases write nothing, but they still get
                    // their error slot set below.
                    if (data[i, 1] != null)
                    {
                        iloscZakonczen = data[i, 1]?.ToString();
                        for (int j = 0; j < Int32.Parse(iloscZakonczen); j++)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }
                // Each row collects its own error string, so the message can be shown next to that
                // row and also set the shared flag.
                SetErrorColumn(workSheet, errorTable, i, error);

                if (error != "")
                {
                    bladDanych = true;
                }

            }

            writer.WriteEndElement();
            workSheet.SetRangeValue("I3:I" + lastRow, errorTable);
            workSheet.RangeWrape("I3:I" + lastRow, false);
            CloseWorkSheet(workSheet);

            worksheetError(bladDanych, "RZiS", ref globalErrorMessage);
        }

        /// <summary>
        /// Wraps the rows of the additional-information sheet in the
        /// DodatkoweInformacjeIObjasnieniaBank element.
        /// </summary>
        public void getDodInfo(XmlWriter writer, ref bool bladDanych)
        {
            writer.WriteStartElement("DodatkoweInformacjeIObjasnieniaBank");
            getZalaczniki(writer, ref bladDanych, "Dodat. informacje i objaśnienia");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one DodatkoweInformacjeIObjasnienia element per filled row from row 4 down, with
        /// the description from C and, when D holds a path, the file embedded as Base64. Problems
        /// are reported in column E of the same row.
        /// </summary>
        private void getZalaczniki(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            ExcelWorksheet workSheet = getWorkSheet(excelWorkBook, 7, nazwaArkusza);
            workSheet.Protection.IsProtected = false;
            int firstRow = 4;
            // Old notes in column E are cleared first, so only problems from this run remain.
            clearErrors(workSheet, firstRow, "E");
            int lastRow = getLastNonEmptyRowId(workSheet, "B", "D");

            // With no filled row the loop does not run and the wrapper element stays empty; the
            // sheet is still flagged as an error.
            if (lastRow < firstRow)
            {
                workSheet.SetRangeValue(string.Format("E{0}", firstRow), "Należy uzupełnić co najmniej jeden wiersz");
                bladDanych = true;
            }

            for (int i = firstRow; i <= lastRow; i++)
            {
                try
                {
                    // The element is opened before any file is read, so every catch below must
                    // close exactly this one element to keep the XML nesting balanced.
                    writer.WriteStartElement("DodatkoweInformacjeIObjasnienia");

                    writer.WriteElementString("Opis", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(workSheet.GetRange(string.Format("C{0}", i)), "Opis", true, ref errorMessage));

                    if (workSheet.GetRange(string.Format("D{0}", i)) != null)
                    {
                        string path = workSheet.GetRange(string.Format("D{0}", i));
                        // The folder of the workbook is passed with the path to
                        // FileHelper.FileToBase64, which reads the file and returns its content as
                        // Base64.
                        string xlsxDirectory = new FileInfo(xlsxPath).Directory.FullName;

                        string base64 = FileHelper.FileToBase64(path, xlsxDirectory);
                        string fileName = System.IO.Path.GetFileName(path);

                        writer.WriteStartElement("Plik", DefinicjeTypySprawozdaniaFinansowe);
                        writer.WriteElementString("Nazwa", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(fileName, false, ref errorMessage));
                        writer.WriteElementString("Zawartosc", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(base64, "Ścieżka do pliku", false, ref errorMessage));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    // The row's note is cleared before the new result is written, so a row that
                    // now passes shows no note.
                    workSheet.SetRangeValue(string.Format("E{0}", i), string.Empty);
                    if (errorMessage != "")
                    {
                        workSheet.SetRangeValue(string.Format("E{0}", i), errorMessage);
                        // errorMessage is shared by all rows, so it is reset after use to keep one
                        // row's problem from being reported on the next row.
                        errorMessage = "";
                        bladDanych = true;
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // The exception can only come from reading the file, before Plik is opened, so
                    // one WriteEndElement closes the row element. The converter text is dropped in
                    // favour of the file message.
                    writer.WriteEndElement();
                    errorMessage = "";
                    workSheet.SetRangeValue(string.Format("E{0}", i), "Katalog nie istnieje.");
                    bladDanych = true;
                }
                catch (FileNotFoundException)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    workSheet.SetRangeValue(string.Format("E{0}", i), "Plik nie istnieje.");
                    bladDanych = true;
                }
                catch (Exception)
                {
                    // Any other failure while reading or converting the row gets the general
                    // file-access message.
                    writer.WriteEndElement();
                    errorMessage = "";
                    workSheet.SetRangeValue(string.Format("E{0}", i), "Błąd podczas odczytywania pliku, sprawdź czy plik nie jest używany przez inny program oraz czy masz dostęp do jego odczytu i modyfikacji.");
                    bladDanych = true;
                }
            }
            CloseWorkSheet(workSheet);
            worksheetError(bladDanych, nazwaArkusza, ref globalErrorMessage);
        }

        /// <summary>
        /// Opens the saved workbook again as a separate package and stores the combined error text
        /// in cell B22 of the first sheet. A null error clears the note left there by an earlier
        /// run.
        /// </summary>
        private void saveErrorMessage(string filePath, string error)
        {
            using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(filePath)))
            {
                ExcelWorkbook excelWorkBook = excelPackage.Workbook;
                ExcelHelper excelHelper = new ExcelHelper();
                ExcelWorksheet workSheet = excelHelper.getWorkSheet(excelWorkBook, 1, "Wprowadzenie");
                workSheet.Protection.IsProtected = false;
                workSheet.Cells[22, 2].Value = error;
                workSheet.Cells[22, 2].Style.WrapText = true;

                // Every worksheet, not only the one changed here, goes through CloseWorkSheet
                // before this second save.
                foreach (ExcelWorksheet ws in excelWorkBook.Worksheets)
                {
                    CloseWorkSheet(ws);
                }

                excelPackage.Save();
            }
        }
    }
}
