/*
 * Turns worksheets of an Excel workbook, read through EPPlus, into nested XML sections of a
 * financial statement: assets and liabilities, profit and loss, changes in equity, cash flows, and
 * descriptive notes with attached files. Each sheet method follows the same order: open the sheet
 * by index and name, lift its protection, read columns A to H down to the last row, stream the
 * rows through getData, write per-row messages back into a spare column, close the sheet, then
 * report the sheet's outcome into globalErrorMessage. The shared field zgodnoscZalacznik picks
 * element names and the namespace: "zal6" selects one set, any other value the other. Nesting is
 * driven by the sheet itself: rows open elements and a count in column B closes them, so callers
 * open their wrapper elements before getData and close them after it.
 */
using OfficeOpenXml;
using System;
using System.Xml;
using System.Xml.Schema;
using JPK.Helpers;
using System.IO;
using System.Runtime.CompilerServices;
using eSprawozdania.TypeConverter;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaOPWriter : Writer
    {
        /// <summary>
        /// Writes a text cell as one or more elements named nazwaPola: a missing value or one of up
        /// to 3500 characters becomes a single element, while a longer one is cut into consecutive
        /// 3500-character pieces, each written as its own element with the same name.
        /// </summary>
        public void dlugiePola(XmlWriter writer, ExcelWorksheet excelWorkSheet, string excelPole, string nazwaPola)
        {
            string pole = excelWorkSheet.GetRange(excelPole)?.ToString();
            if (pole == null || pole?.Length <= 3500)
            {
                // The short path hands the raw range to the converter rather than the string pole.
                writer.WriteElementString(nazwaPola, JpkString.ToString(excelWorkSheet.GetRange(excelPole), nazwaPola, true, ref globalErrorMessage));
            }
            else
            {
                int i = 0;
                do
                {
                    string czescPola = "";
                    // Substring(i, 3500) throws once fewer than 3500 characters remain, and the
                    // catch then takes the tail. Example: with 8000 characters the pieces start at
                    // 0 and 3500 with 3500 characters each, then at 7000 the catch yields the last
                    // 1000; i becomes 10500 and the loop stops.
                    try
                    {
                        czescPola = pole.Substring(i, 3500);
                    }
                    catch
                    {
                        czescPola = pole.Substring(i);
                    }
                    writer.WriteElementString(nazwaPola, JpkString.ToString(czescPola, nazwaPola, true, ref globalErrorMessage));
                    i += 3500;
                }
                while (pole.Length > i);
            }
        }
        /// <summary>
        /// Assets are written before liabilities inside one wrapper whose name depends on
        /// zgodnoscZalacznik, and both sheets report into the same bladDanych.
        /// </summary>
        public void getBilans(XmlWriter writer, ref bool bladDanych)
        {
            if (zgodnoscZalacznik == "zal6")
            {
                writer.WriteStartElement("BilansJednostkaOp");
            }
            else
            {
                writer.WriteStartElement("BilansJednostkaInna");
            }
            getAktywaPasywa(writer, ref bladDanych, "Aktywa");
            getAktywaPasywa(writer, ref bladDanych, "Pasywa");

            writer.WriteEndElement();
        }
        /// <summary>
        /// Converts one balance-sheet sheet whose rows are written directly into the wrapper opened
        /// by getBilans.
        /// </summary>
        public void getAktywaPasywa(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            bool localBladDanych = false;
            var excelWorkSheet = getWorkSheet(excelWorkBook, 2, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            int end = getLastRowId(excelWorkSheet);
            // Row 2 becomes index 0 of data and getData starts at index 1, so row 3 is the first
            // row turned into XML.
            var data = excelWorkSheet.GetRange($"A2:H{end}") as object[,];
            // errorTable has one row fewer than data, matching I3:I{end}: with end = 10, data
            // covers rows 2 to 10 (9 rows) and errorTable has 8 rows, the same as cells I3 to I10.
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];
            string przestrzenNazw;
            if (zgodnoscZalacznik == "zal6")
            {
                przestrzenNazw = JednostkaOPStruktury;
            }
            else
            {
                przestrzenNazw = JednostkaInnaStruktury;
            }
            getData(writer, excelWorkSheet, 1, data, errorTable, przestrzenNazw, ref localBladDanych);
            // bladDanych is only ever raised here, never cleared, so an error from an earlier
            // sheet survives a clean one.
            if (localBladDanych)
            {
                bladDanych = true;
            }
            // The collected messages are placed beside the rows and wrapped, then the sheet is
            // closed and its outcome is added to globalErrorMessage under the sheet's name.
            excelWorkSheet.SetRangeValue($"I3:I{end}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{end}");
            CloseWorkSheet(excelWorkSheet);
            worksheetError(localBladDanych, nazwaArkusza, ref globalErrorMessage);
        }

        public void getRZiS(XmlWriter writer, ref bool bladDanych)
        {
            bool localBladDanych = false;
            var excelWorkSheet = getWorkSheet(excelWorkBook, 4, "RZiS");
            excelWorkSheet.Protection.IsProtected = false;
            int end = getLastRowId(excelWorkSheet);
            // This range starts one row lower than the balance sheet, at row 3, so data index 1 is
            // row 4 and the messages go to I4 onward.
            var data = excelWorkSheet.GetRange($"A3:H{end}") as object[,];
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];
            string przestrzenNazw;
            if (zgodnoscZalacznik == "zal6")
            {
                przestrzenNazw = JednostkaOPStruktury;
                writer.WriteStartElement("RZiSJednostkaOp");
            }
            else
            {
                przestrzenNazw = JednostkaInnaStruktury;
                writer.WriteStartElement("RZiSJednostkaInna");
                // For the non-zal6 variant, an extra element named after cell C3 wraps all the
                // rows. It is closed right after getData, so the close that follows reaches the
                // outer element, provided the sheet's column B closes everything its rows opened.
                writer.WriteStartElement(data[0, 2].ToString(), przestrzenNazw);
            }

            getData(writer, excelWorkSheet, 1, data, errorTable, przestrzenNazw, ref localBladDanych);
            if (zgodnoscZalacznik != "zal6")
            {
                writer.WriteEndElement();
            }
            if (localBladDanych)
            {
                bladDanych = true;
            }
            writer.WriteEndElement();
            excelWorkSheet.SetRangeValue($"I4:I{end}", errorTable);
            excelWorkSheet.RangeWrape($"I4:I{end}");
            CloseWorkSheet(excelWorkSheet);
            worksheetError(localBladDanych, "RZiS", ref globalErrorMessage);
        }

        public void getZmianyWKapitale(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            bool localBladDanych = false;
            var excelWorkSheet = getWorkSheet(excelWorkBook, 5, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;

            int firstRow = 3;
            // When columns F and G from row 3 are judged empty, the whole section is left out: the
            // sheet is closed and nothing is written or flagged.
            if (!czyArkuszWypelniony(excelWorkSheet, firstRow, "F", "G"))
            {
                CloseWorkSheet(excelWorkSheet);
                return;
            }
            int end = getLastRowId(excelWorkSheet);
            var data = excelWorkSheet.GetRange($"A2:H{end}") as object[,];
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];

            // The wrapper takes its name from cell C2 and is written without a namespace argument;
            // the rows always use JednostkaInnaStruktury, whatever zgodnoscZalacznik holds.
            writer.WriteStartElement(data[0, 2].ToString());
            getData(writer, excelWorkSheet, 1, data, errorTable, JednostkaInnaStruktury, ref localBladDanych);
            if (localBladDanych)
            {
                bladDanych = true;
            }
            writer.WriteEndElement();
            excelWorkSheet.SetRangeValue($"I3:I{end}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{end}");
            CloseWorkSheet(excelWorkSheet);
            worksheetError(localBladDanych, nazwaArkusza, ref globalErrorMessage);
        }

        public void getPrzeplywy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            bool localBladDanych = false;
            var excelWorkSheet = getWorkSheet(excelWorkBook, 4, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            int firstRow = 3;
            if (!czyArkuszWypelniony(excelWorkSheet, firstRow, "F", "G"))
            {
                CloseWorkSheet(excelWorkSheet);
                return;
            }
            int end = getLastRowId(excelWorkSheet);
            var data = excelWorkSheet.GetRange($"A2:H{end}") as object[,];
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];

            // Two wrappers are named by cells C2 and C3, and getData starts at index 2 (row 4)
            // because row 3 has already supplied the inner wrapper's name; they are closed in
            // reverse order after the rows.
            writer.WriteStartElement(data[0, 2].ToString());
            writer.WriteStartElement(data[1, 2].ToString(), JednostkaInnaStruktury);
            getData(writer, excelWorkSheet, 2, data, errorTable, JednostkaInnaStruktury, ref localBladDanych);
            if (localBladDanych)
            {
                bladDanych = true;
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            excelWorkSheet.SetRangeValue($"I3:I{end}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{end}");
            CloseWorkSheet(excelWorkSheet);
            worksheetError(localBladDanych, nazwaArkusza, ref globalErrorMessage);
        }

        /// <summary>
        /// Walks data from index k using a fixed column layout: A holds the start marker, B the
        /// number of elements to close, C the element name, D the type, E the position name, and F,
        /// G and H the current-year, previous-year and B1 amounts. Elements opened by one row may
        /// be closed by a later row, so the writer's open elements carry state from row to row.
        /// </summary>
        public void getData(XmlWriter writer, ExcelWorksheet excelWorkSheet, int k, object[,] data, object[,] errorTable, string przestrzenNazw, ref bool bladDanych)
        {
            string iloscZakonczen = "";
            for (int i = k; i < data.GetLength(0); i++)
            {
                string locErrorMessage = "";
                // A row marked "Początek" opens an element that stays open; its children follow on
                // later rows, and a later row's column B closes it.
                if (data[i, 0]?.ToString() == "Początek")
                {
                    if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                    {
                        // For this type, the amounts go inside a named KwotyPozycji group; for
                        // other types they are written straight under the element.
                        writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                        writePozycjaUszczegol(writer, data, i, ref locErrorMessage);
                    }
                    else
                    {
                        writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                        writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania, ref locErrorMessage));
                        writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref locErrorMessage));
                        writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref locErrorMessage), true);

                    }
                }
                else if (data[i, 3]?.ToString() == "dtsf:TPozycjaSprawozdania" || data[i, 3]?.ToString() == "dtsf:TKwotyPozycji")
                {
                    writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                    writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania, ref locErrorMessage));
                    writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref locErrorMessage));
                    writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref locErrorMessage), true);
                    if (data[i, 1] != null)
                    {
                        // The count covers the row's own element as well as the enclosing ones.
                        // Example: B = 2 closes this row's element and the one start element
                        // around it. Column B must hold an integer for int.Parse.
                        iloscZakonczen = data[i, 1]?.ToString();
                        for (int j = 0; j < int.Parse(iloscZakonczen); j++)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }

                else if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                {
                    // With column C empty, no element is opened, so the position name and amounts
                    // land in whichever element is currently open.
                    if (data[i, 2] != null)
                    {
                        // These two names are placed in the definitions namespace, while every
                        // other name uses the sheet's namespace.
                        if (data[i, 2].ToString() == "PozycjaUszczegolawiajaca")
                        {
                            writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                        }
                        else if (data[i, 2].ToString() == "Podpozycja")
                        {
                            writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                        }
                        else
                        {
                            writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                        }
                    }
                    writePozycjaUszczegol(writer, data, i, ref locErrorMessage);
                    if (data[i, 1] != null)
                    {
                        iloscZakonczen = data[i, 1]?.ToString();
                        for (int j = 0; j < int.Parse(iloscZakonczen); j++)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }
                // Every row passes through SetErrorColumn, including rows that match no type and
                // write no XML; any non-empty message marks the sheet as failed.
                SetErrorColumn(excelWorkSheet, errorTable, i, locErrorMessage);
                if (locErrorMessage != "")
                {
                    bladDanych = true;
                }
            }
        }

        /// <summary>
        /// Writes the position name from column E and then the three amounts inside KwotyPozycji.
        /// Only that group is closed, so the caller's element stays open for the caller to close or
        /// fill.
        /// </summary>
        private void writePozycjaUszczegol(XmlWriter writer, object[,] data, int i, ref string errorMessage)
        {
            writer.WriteElementString("NazwaPozycji", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(data[i, 4], true, ref errorMessage));
            writer.WriteStartElement("KwotyPozycji", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
            writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));
            writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Builds the notes section: descriptive rows always come first, and the
        /// difference-settlement part is added only when czyRozliczenieRoznicy allows it.
        /// </summary>
        public void getDodInfo(XmlWriter writer, ref bool bladDanych)
        {
            if (zgodnoscZalacznik == "zal6")
            {
                writer.WriteStartElement("InformacjaDodatkowaJednostkaOp");
            }
            else
            {
                writer.WriteStartElement("DodatkoweInformacjeIObjasnieniaJednostkaInna");
            }
            getZalaczniki(writer, ref bladDanych, "Dodat. informacje i objaśnienia");
            if (czyRozliczenieRoznicy(writer))
            {
                getRozliczenieRoznicy(writer, ref bladDanych, "Rozliczenie różnicy");
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Returns true for every variant other than zal6; for zal6 it returns true only when
        /// columns G and H from row 3 hold data. The range read here is discarded, and the fill
        /// check runs on the worksheet object after CloseWorkSheet.
        /// </summary>
        public bool czyRozliczenieRoznicy(XmlWriter writer)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 7, "Rozliczenie różnicy");
            excelWorkSheet.Protection.IsProtected = false;
            int end = getLastRowId(excelWorkSheet);
            excelWorkSheet.GetRange($"A2:H{end}");
            CloseWorkSheet(excelWorkSheet);
            if ((zgodnoscZalacznik == "zal6") && (!czyArkuszWypelniony(excelWorkSheet, 3, "G", "H")))
            {
                return false;
            }
            return true;
        }
        
        private void getZalaczniki(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            bool localBladDanych = false;
            var excelWorkSheet = getWorkSheet(excelWorkBook, 7, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            int firstRow = 4;
            // Column E is cleared from row 4 so that messages left by an earlier run do not linger
            // next to rows that are now valid.
            clearErrors(excelWorkSheet, firstRow, "E");
            // Columns B to D decide the last row in use; if it lies above row 4, the loop does not
            // run and the requirement message goes to E4.
            var lastNonEmptyRowId = getLastNonEmptyRowId(excelWorkSheet, "B", "D");
            if (lastNonEmptyRowId < firstRow)
            {
                excelWorkSheet.SetRangeValue($"E{firstRow}", "Należy uzupełnić co najmniej jeden wiersz");
                localBladDanych = true;
            }
            for (int i = firstRow; i <= lastNonEmptyRowId; i++)
            {
                try
                {
                    if (zgodnoscZalacznik == "zal6")
                    {
                        writer.WriteStartElement("InformacjaDodatkowa");
                    }
                    else
                    {
                        writer.WriteStartElement("DodatkoweInformacjeIObjasnienia");
                    }
                    // errorMessage is the instance field, not a local, so messages from Opis,
                    // Nazwa and Zawartosc of one row build up together, and they are reset once
                    // written so the next row starts empty.
                    writer.WriteElementString("Opis", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange($"C{i}"), "Opis", true, ref errorMessage));
                    if (excelWorkSheet.GetRange($"D{i}") != null)
                    {
                        string localFilePath = excelWorkSheet.GetRange($"D{i}");
                        var xlsxDirectory = new FileInfo(xlsxPath).Directory.FullName;
                        // The file is read before Plik is opened, so if reading throws, only the
                        // row element is open and the single WriteEndElement in each catch
                        // balances it.
                        string base64 = FileHelper.FileToBase64(localFilePath, xlsxDirectory);
                        string filename = System.IO.Path.GetFileName(localFilePath);
                        writer.WriteStartElement("Plik", DefinicjeTypySprawozdaniaFinansowe);
                        writer.WriteElementString("Nazwa", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(filename, false, ref errorMessage));
                        writer.WriteElementString("Zawartosc", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(base64, "Ścieżka do pliku", false, ref errorMessage));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    // Column E is blanked first, so a row that now converts cleanly loses its old
                    // message.
                    excelWorkSheet.SetRangeValue($"E{i}", string.Empty);
                    if (errorMessage != "")
                    {
                        excelWorkSheet.SetRangeValue($"E{i}", errorMessage);
                        errorMessage = "";
                        localBladDanych = true;
                    }
                } catch (DirectoryNotFoundException)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", "Katalog nie istnieje.");
                    localBladDanych = true;
                } catch (FileNotFoundException)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", "Plik nie istnieje.");
                    localBladDanych = true;
                } catch (Exception)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", "Błąd podczas odczytywania pliku, sprawdź czy plik nie jest używany przez inny program oraz czy masz dostęp do jego odczytu i modyfikacji.");
                    localBladDanych = true;
                }
            }
            // Only a failure is passed to the caller; a clean notes sheet leaves the caller's flag
            // as it was.
            if (localBladDanych)
            {
                bladDanych = true;
            }
            CloseWorkSheet(excelWorkSheet);
            worksheetError(localBladDanych, nazwaArkusza, ref globalErrorMessage);
        }
    }
}
