using System;
using System.Xml;
using OfficeOpenXml;
using eSprawozdania.TypeConverter;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using System.IO;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaMalaWriter : Writer
    {
        /// <summary>
        /// Returns the text of cell A2, or null when the cell or its value is missing.
        /// </summary>
        private string sprawdzWersjeZalacz(ExcelWorksheet excelWorkSheet)
        {
            return excelWorkSheet.Cells["A2"]?.Value?.ToString();
        }

        public void dlugiePola(XmlWriter writer, ExcelWorksheet excelWorkSheet, String excelPole, String nazwaPola)
        {
            String text = excelWorkSheet.GetRange(excelPole)?.ToString();
            // Text up to 3500 characters, or a missing cell, goes out as one element. Longer text
            // is split into consecutive elements with the same name, each holding at most 3500
            // characters.
            if (text == null || text?.Length <= 3500)
                writer.WriteElementString(nazwaPola, JpkString.ToString(excelWorkSheet.GetRange(excelPole), nazwaPola, true, ref globalErrorMessage));
            else
            {
                int i = 0;
                String wartosc = "";
                // Worked example for 8000 characters: chunks start at 0, 3500 and 7000, and the
                // last one holds 1000 characters. i then becomes 10500, which ends the loop.
                do
                {
                    try
                    {
                        // Substring throws when fewer than 3500 characters remain after i, and the
                        // catch takes the remainder instead.
                        wartosc = text.Substring(i, 3500);
                    }
                    catch
                    {
                        wartosc = text.Substring(i);
                    }
                    // Each chunk is converted separately, so a message can be added to
                    // globalErrorMessage once per chunk.
                    writer.WriteElementString(nazwaPola, wartosc.ToString(nazwaPola, true, ref globalErrorMessage));

                    i += 3500;
                } while (text.Length > i);
            }
        }

        public void getRZiS(XmlWriter writer, ref bool bladDanych)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 4, "RZiSJednostkaInna");
            excelWorkSheet.Protection.IsProtected = false;
            int lastRowId = getLastRowId(excelWorkSheet);
            // data[r, c] holds row r+2 and column A+c. errorTable has one row fewer because it
            // covers row 3 onward, matching the I3:I{lastRowId} range it is written to.
            object[,] data = (object[,])excelWorkSheet.GetRange($"A2:H{lastRowId}");
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];
            string przestrzenNazw;
            // zal5 selects the small-entity namespace for the items; any other value uses the
            // other-entity namespace.
            if (zgodnoscZalacznik == "zal5")
            {
                przestrzenNazw = JednostkaMalaStruktury;
            }
            else
            {
                przestrzenNazw = JednostkaInnaStruktury;
            }

            // Only zal1 gets the other-entity wrapper name. Every other attachment, zal5 included,
            // gets the small-entity one.
            if (zgodnoscZalacznik == "zal1")
            {
                writer.WriteStartElement("RZiSJednostkaInna");
            }
            else
            {
                writer.WriteStartElement("RZiSJednostkaMala");
            }

            // Row 3 column C names the inner statement element, and items start at index 2 (row
            // 4). The two WriteEndElement calls close this element and the wrapper, so getData has
            // to leave its own elements balanced.
            writer.WriteStartElement(data[1, 2].ToString(), przestrzenNazw);
            getData(writer, excelWorkSheet, 2, data, errorTable, przestrzenNazw, ref bladDanych);
            writer.WriteEndElement();
            writer.WriteEndElement();

            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        public void getZmianyWKapitale(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 5, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;

            int startOfData = 3;
            // When czyArkuszWypelnIgnorZera reports columns F and G from row 3 as not filled, the
            // sheet is closed and this section writes nothing at all.
            if (!czyArkuszWypelnIgnorZera(excelWorkSheet, startOfData, "F", "G")) { CloseWorkSheet(excelWorkSheet); return; }

            int lastRowId = getLastRowId(excelWorkSheet);
            object[,] data = (object[,])excelWorkSheet.GetRange($"A2:H{lastRowId}");
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];

            // Row 2 column C names the section element. Items start at row 3 (index 1) and always
            // use the other-entity namespace, whatever the attachment.
            writer.WriteStartElement(data[0, 2].ToString());
            getData(writer, excelWorkSheet, 1, data, errorTable, JednostkaInnaStruktury, ref bladDanych);
            writer.WriteEndElement();

            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        public void getBilans(XmlWriter writer, ref bool bladDanych)
        {
            // Cell C2 of the Aktywa sheet supplies the balance-sheet element name;
            // BilansJednostkaInna is used when that cell is empty.
            String nazwa = getWorkSheet(excelWorkBook, 2, "Aktywa").Cells["C2"]?.Value?.ToString();
            if (nazwa != null)
            {
                writer.WriteStartElement(nazwa);
            }
            else
            {
                writer.WriteStartElement("BilansJednostkaInna");
            }
            // Assets are written before liabilities, both as children of the single balance-sheet
            // element.
            getAktywaPasywa(writer, ref bladDanych, "Aktywa");
            getAktywaPasywa(writer, ref bladDanych, "Pasywa");
            writer.WriteEndElement();

        }
        /// <summary>
        /// Writes one side of the balance sheet straight into the element that is currently open,
        /// without a wrapper of its own. Item rows start at row 3.
        /// </summary>
        public void getAktywaPasywa(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 2, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            int lastRowId = getLastRowId(excelWorkSheet);
            
            object[,] data = (object[,])excelWorkSheet.GetRange("A2:H" + lastRowId);
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];
            string przestrzenNazw;
            if (zgodnoscZalacznik == "zal5")
            {
                przestrzenNazw = JednostkaMalaStruktury;
            }
            else
            {
                przestrzenNazw = JednostkaInnaStruktury;
            }

            getData(writer, excelWorkSheet, 1, data, errorTable, przestrzenNazw, ref bladDanych);

            excelWorkSheet.SetRangeValue("I3:I" + lastRowId, errorTable);
            excelWorkSheet.RangeWrape("I3:I" + lastRowId, false);
            CloseWorkSheet(excelWorkSheet);
        }
        public void getPrzeplywy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 4, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;

            int startOfData = 3;
            if (!czyArkuszWypelnIgnorZera(excelWorkSheet, startOfData, "F", "G")) { CloseWorkSheet(excelWorkSheet); return; }

            int lastRowId = getLastRowId(excelWorkSheet);
            object[,] data = (object[,])excelWorkSheet.GetRange($"A2:H{lastRowId}");
            object[,] errorTable = new object[data.GetLength(0) - 1, 1];

            // Two nested elements are opened, named from column C of row 2 (outer) and row 3
            // (inner, namespaced). Items follow from row 4.
            writer.WriteStartElement(data[0, 2].ToString());
            writer.WriteStartElement(data[1, 2].ToString(), JednostkaInnaStruktury);
            getData(writer, excelWorkSheet, 2, data, errorTable, JednostkaInnaStruktury, ref bladDanych);
            writer.WriteEndElement();
            writer.WriteEndElement();

            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        /// <summary>
        /// Walks data from index k, one sheet row per step. Column A holds the group marker, B a
        /// close count, C the element name, D the type, E the item name and F..H the amounts.
        /// </summary>
        public void getData(XmlWriter writer, ExcelWorksheet excelWorkSheet, int k, object[,] data, object[,] errorTable, string przestrzenNazw, ref bool bladDanych)
        {
            String numberOfLevelsClosed = "";
            for (int i = k;
                  i < data.GetLength(0);
                  i++)
            {
                String errorMessage = "";
                // A "Początek" row opens an element and leaves it open, so the following rows
                // become its children until some row's close count ends it.
                if (data[i, 0]?.ToString() == ("Początek"))
                {
                    // For TKwotyPozycjiSprawozdania the group gets NazwaPozycji and a KwotyPozycji
                    // block. Otherwise the three amounts sit directly under the group element.
                    if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                    {
                        writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                        writePozycjaUszczegol(writer, data, i, ref errorMessage);
                    }
                    else
                    {
                        writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                        // Columns F and G are converted with their labels and true, and column H
                        // with false. All conversion messages accumulate in this row's
                        // errorMessage.
                        writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, data[i, 5].ToString("Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
                        writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, data[i, 6].ToString("Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));

                        writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, data[i, 7].ToString(false, jednostkaSprawozdania, ref errorMessage), true);
                    }



                }
                else if (data[i, 3]?.ToString() == "dtsf:TPozycjaSprawozdania" || data[i, 3]?.ToString() == "dtsf:TKwotyPozycji")
                {
                    writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);

                    writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, data[i, 5].ToString("Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
                    writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, data[i, 6].ToString("Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));

                    writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, data[i, 7].ToString(false, jednostkaSprawozdania, ref errorMessage), true);

                    // The close count includes the element just opened: B = 1 closes only it, and
                    // B = 3 closes it plus two enclosing groups. An empty B closes nothing, so
                    // later rows nest inside this element.
                    if (data[i, 1] != null)
                    {
                        numberOfLevelsClosed = data[i, 1]?.ToString();

                        // int.Parse throws FormatException when column B holds non-integer text.
                        for (int j = 0; j < int.Parse(numberOfLevelsClosed); j++)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }
                else if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                {

                    // PozycjaUszczegolawiajaca and Podpozycja are opened in the definitions
                    // namespace, and any other name in the statement namespace. When column C is
                    // empty, no element is opened and the name and amounts go into whatever
                    // element is open at that point.
                    if (data[i, 2] != null)
                    {
                        if (data[i, 2].ToString() == "PozycjaUszczegolawiajaca")
                        {
                            writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                        }
                        else if(data[i, 2].ToString() == "Podpozycja")
                        {
                            writer.WriteStartElement(data[i, 2].ToString(), DefinicjeTypySprawozdaniaFinansowe);
                        }
                        else
                        {
                            writer.WriteStartElement(data[i, 2].ToString(), przestrzenNazw);
                        }
                    }

                    writePozycjaUszczegol(writer, data, i, ref errorMessage);

                    if (data[i, 1] != null)
                    {
                        numberOfLevelsClosed = data[i, 1]?.ToString();

                        for (int j = 0; j < int.Parse(numberOfLevelsClosed); j++)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }

                // Runs for every row in range, including rows that match no branch and write no
                // XML.
                SetErrorColumn(excelWorkSheet, errorTable, i, errorMessage);
                // This is the only place bladDanych is set, and it is never reset, so one faulty
                // row marks the whole run.
                if (errorMessage != "") bladDanych = true;

            }
        }


        /// <summary>
        /// Writes column E as NazwaPozycji, then a KwotyPozycji group with the three amounts, all
        /// in the definitions namespace. The element that contains them is left open for the caller
        /// to close.
        /// </summary>
        private void writePozycjaUszczegol(XmlWriter writer, object[,] data, int i, ref string errorMessage)
        {
            writer.WriteElementString("NazwaPozycji", DefinicjeTypySprawozdaniaFinansowe, data[i, 4].ToString(true, ref errorMessage));

            writer.WriteStartElement("KwotyPozycji", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, data[i, 5].ToString("Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
            writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, data[i, 6].ToString("Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));
            writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, data[i, 7].ToString(false, jednostkaSprawozdania, ref errorMessage), true);
            writer.WriteEndElement();
        }
          

        public void getDodInfo(XmlWriter writer, ref bool bladDanych)
        {
            if (zgodnoscZalacznik == "zal1")
            {
                writer.WriteStartElement("DodatkoweInformacjeIObjasnieniaJednostkaInna");
            }
            else
            {
                writer.WriteStartElement("DodatkoweInformacjeIObjasnieniaJednostkaMala");
            }
            // The explanations sheet is written first, followed by the optional settlement sheet,
            // both inside the wrapper chosen above.
            getZalaczniki(writer, ref bladDanych, "Dodat. informacje i objaśnienia");
            if (czyRozliczenieRoznicy(writer))
            {
                getRozliczenieRoznicy(writer, ref bladDanych, "Rozliczenie różnicy");
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns false only for zal5 when czyArkuszWypelniony finds columns G and H from row 3
        /// not filled. For every other attachment the settlement section is included.
        /// </summary>
        public bool czyRozliczenieRoznicy(XmlWriter writer)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 7, "Rozliczenie różnicy");
            excelWorkSheet.Protection.IsProtected = false;
            int lastRowId = getLastRowId(excelWorkSheet);
            object[,] data = (object[,])excelWorkSheet.GetRange($"A2:H{lastRowId}");
            CloseWorkSheet(excelWorkSheet);

            if (zgodnoscZalacznik == "zal5" && !czyArkuszWypelniony(excelWorkSheet, 3, "G", "H")) return false;

            return true;
        }

        /// <summary>
        /// Writes one DodatkoweInformacjeIObjasnienia element per row, from row 4 to the last row
        /// with content in columns B..D.
        /// </summary>
        private void getZalaczniki(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 7, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            int startOfData = 4;
            // Clears column E from row 4 first, so messages left from an earlier run do not
            // survive on rows that are now valid.
            clearErrors(excelWorkSheet, startOfData, "E");
            int endOfData = getLastNonEmptyRowId(excelWorkSheet, "B", "D");
            // endOfData below 4 means no row is filled: the message goes to E4, the loop is
            // skipped, and the wrapper opened by getDodInfo stays empty.
            if (endOfData < startOfData)
            {
                excelWorkSheet.SetRangeValue($"E{startOfData}", "Należy uzupełnić co najmniej jeden wiersz");
                bladDanych = true;
            }
            for (int i = startOfData; i <= endOfData; i++)
            {
                try
                {
                    writer.WriteStartElement("DodatkoweInformacjeIObjasnienia");
                    // errorMessage here is not a local, so it is cleared after every row, on both
                    // the success and the failure paths, to keep messages from carrying over to
                    // the next row.
                    writer.WriteElementString("Opis", DefinicjeTypySprawozdaniaFinansowe, ((object)excelWorkSheet.GetRange($"C{i}")).ToString("Opis", true, ref errorMessage));

                    if (excelWorkSheet.GetRange($"D{i}") != null)
                    {
                        // Column D holds the path, and FileToBase64 receives the workbook's folder
                        // along with it. Only the file-name part of the path is written as Nazwa.
                        String sciezkaDoPliku = excelWorkSheet.GetRange($"D{i}");
                        String directory = new FileInfo(xlsxPath).Directory.FullName;

                        String base64String = JPK.Helpers.FileHelper.FileToBase64(sciezkaDoPliku, directory);

                        String nazwaPliku = Path.GetFileName(sciezkaDoPliku);

                        writer.WriteStartElement("Plik", DefinicjeTypySprawozdaniaFinansowe);
                        writer.WriteElementString("Nazwa", DefinicjeTypySprawozdaniaFinansowe, nazwaPliku.ToString(false, ref errorMessage));
                        writer.WriteElementString("Zawartosc", DefinicjeTypySprawozdaniaFinansowe, base64String.ToString("Ścieżka do pliku", false, ref errorMessage));
                        writer.WriteEndElement();

                    }

                    writer.WriteEndElement();
                    // Column E is blanked first and then refilled only when this row produced a
                    // message.
                    excelWorkSheet.SetRangeValue($"E{i}", string.Empty);
                    if (errorMessage != "")
                    {
                        excelWorkSheet.SetRangeValue($"E{i}", errorMessage);
                        errorMessage = "";
                        bladDanych = true;
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // One WriteEndElement closes the row element opened at the top of the try. Any
                    // partial message is dropped and replaced by a fixed one in column E.
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", "Katalog nie istnieje.");
                    bladDanych = true;
                }
                catch (FileNotFoundException)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", "Plik nie istnieje.");
                    bladDanych = true;
                }
                catch (Exception)
                {
                    // Any other exception from the row lands here, after the directory and file
                    // cases above, and gets the general read-error message.
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", "Błąd podczas odczytywania pliku, sprawdź czy plik nie jest używany przez inny program oraz czy masz dostęp do jego odczytu i modyfikacji.");
                    bladDanych = true;
                }
            }
            // The worksheet is closed only after every row has been processed, including rows
            // whose file could not be read.
            CloseWorkSheet(excelWorkSheet);

        }

             
    }

}
