namespace eSprawozdania.Xml.Writers
{
    #region Using Directives

    using JPK.Helpers;
    using eSprawozdania.TypeConverter;
    using System;
    using System.IO;
    using System.Xml;

    #endregion

    public partial class ZakladUbezpieczenWriter : Writer
    {
        /// <summary>
        /// Walks down column kolumna from wierszPocztkowy until the cell matches tytul or the row
        /// reaches getLastRowId, and returns the row where it stopped. A title that is not found
        /// therefore gives the last row, not a marker: with start 3 and last row 20, a title in row
        /// 7 gives 7 and a missing one gives 20.
        /// </summary>
        public int znajdzWiersz(OfficeOpenXml.ExcelWorksheet excelWorksheet, string kolumna, int wierszPocztkowy,
            string tytul)
        {
            var i = wierszPocztkowy;
            var ostatniWiersz = getLastRowId(excelWorksheet);
            while (excelWorksheet.GetRange(String.Format($"{kolumna}{i}")) != tytul &&
                   (i < ostatniWiersz))
                i++;
            return i;
        }

        public void getBilans(XmlWriter writer, ref bool bladDanych)
        {
            // getAktywaPasywa writes no wrapper of its own, so both sheets land in this one
            // element, assets first.
            writer.WriteStartElement("BilansZakladUbezpieczen");

            getAktywaPasywa(writer, ref bladDanych, "Aktywa");
            getAktywaPasywa(writer, ref bladDanych, "Pasywa");

            writer.WriteEndElement();
        }

        public void getAktywaPasywa(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 2, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            var lastRowId = getLastRowId(excelWorkSheet);
            // Reading starts at A2, so data row 0 is the header on row 2 and getData starts at
            // index 1, which is sheet row 3. errorTable has one row fewer so that it lines up with
            // I3 onward: for lastRowId 10, data covers rows 2 to 10 (9 rows) and errorTable covers
            // rows 3 to 10 (8 rows).
            var data = excelWorkSheet.GetRange("A2:H" + lastRowId) as object[,];
            object[,] errorTable = new object[(data.GetLength(0)) - 1, 1];
            getData(writer, excelWorkSheet, 1, data, errorTable, ref bladDanych);
            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        public void getPozabilansowe(XmlWriter writer, ref bool bladDanych)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 4, "Pozycje pozabilansowe");
            excelWorkSheet.Protection.IsProtected = false;
            var lastRowId = getLastRowId(excelWorkSheet);
            var data = excelWorkSheet.GetRange("A2:H" + lastRowId) as object[,];
            object[,] errorTable = new object[(data.GetLength(0)) - 1, 1];
            // Unlike the balance sheets, this section opens its own wrapper before getData and
            // closes it after the sheet is closed, so every row's element falls inside it.
            writer.WriteStartElement("PozabilansoweZakladUbezpieczen");

            getData(writer, excelWorkSheet, 1, data, errorTable, ref bladDanych);
            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);

            writer.WriteEndElement();
        }

        public void getRachunekUbezp(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 5, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            var lastRowId = getLastRowId(excelWorkSheet);
            // Reading starts one row lower here. Data row 0 is sheet row 3, whose column C names
            // the wrapper, so getData begins at sheet row 4 and the error table maps to I4 onward.
            var data = excelWorkSheet.GetRange("A3:H" + lastRowId) as object[,];
            object[,] errorTable = new object[(data.GetLength(0)) - 1, 1];

            if (czyNazwaGrupy(excelWorkSheet, 4, "F") || czyArkuszWypelniony(excelWorkSheet, 7, "F", "G"))
            {
                {
                    // C3 must hold the wrapper name, because a null there throws before anything
                    // is written.
                    writer.WriteStartElement($"{data[0, 2].ToString()}");
                    getData(writer, excelWorkSheet, 1, data, errorTable, ref bladDanych);
                    writer.WriteEndElement();
                }
            }

            excelWorkSheet.SetRangeValue($"I4:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I4:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        private bool czyNazwaGrupy(OfficeOpenXml.ExcelWorksheet excelWorkSheet, int rowId, string kolumna)
        {
            // Any non-null value counts as a group name, so this tells only whether the cell is
            // filled.
            var nazwaGrupy = (string) excelWorkSheet.GetRange(String.Format($"{kolumna}{rowId}"));
            if (nazwaGrupy != null) return true;

            return false;
        }

        public void getRZiS(XmlWriter writer, ref bool bladDanych)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 7, "RZiS");
            excelWorkSheet.Protection.IsProtected = false;
            var lastRowId = getLastRowId(excelWorkSheet);
            var data = excelWorkSheet.GetRange("A2:H" + lastRowId) as object[,];
            object[,] errorTable = new object[(data.GetLength(0)) - 1, 1];
            // The wrapper element is named by cell C2 of the sheet. It is closed before the error
            // column is written, which leaves the XML the same.
            writer.WriteStartElement($"{data[0, 2].ToString()}");

            getData(writer, excelWorkSheet, 1, data, errorTable, ref bladDanych);
            writer.WriteEndElement();
            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        public void getZmianyWKapitale(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            // Same flow as getRZiS, for sheet 8, under the name the caller passes.
            var excelWorkSheet = getWorkSheet(excelWorkBook, 8, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            var lastRowId = getLastRowId(excelWorkSheet);
            var data = excelWorkSheet.GetRange("A2:H" + lastRowId) as object[,];
            object[,] errorTable = new object[(data.GetLength(0)) - 1, 1];

            writer.WriteStartElement(data[0, 2].ToString());

            getData(writer, excelWorkSheet, 1, data, errorTable, ref bladDanych);
            writer.WriteEndElement();
            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        public void getPrzeplywy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 9, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            var lastRowId = getLastRowId(excelWorkSheet);
            var data = excelWorkSheet.GetRange("A2:H" + lastRowId) as object[,];
            object[,] errorTable = new object[(data.GetLength(0)) - 1, 1];

            writer.WriteStartElement(data[0, 2].ToString());

            getData(writer, excelWorkSheet, 1, data, errorTable, ref bladDanych);
            writer.WriteEndElement();
            excelWorkSheet.SetRangeValue($"I3:I{lastRowId}", errorTable);
            excelWorkSheet.RangeWrape($"I3:I{lastRowId}", false);
            CloseWorkSheet(excelWorkSheet);
        }

        /// <summary>
        /// Reads each row from index k. Column A (index 0) is the row kind, C (2) the element name,
        /// D (3) the XML type, E (4) the item name, and F to H (5 to 7) the amounts labelled
        /// current year, previous year and B1. "Początek" rows open an element and leave it open,
        /// while typed item rows close elements by the count in column B, so the counts in B must
        /// match what the sheet has opened.
        /// </summary>
        public void getData(XmlWriter writer, OfficeOpenXml.ExcelWorksheet excelWorkSheet, int k, object[,] data,
            object[,] errorTable, ref bool bladDanych)
        {
            string value = "";
            for (int i = k; i < data.GetLength(0); i++)
            {
                string errorMessage = "";
                if (data[i, 0] != null && data[i, 0].ToString() == "Początek")
                {
                    // A start row of type TKwotyPozycjiSprawozdania gets a name and a KwotyPozycji
                    // block, and any other start row gets the three amounts directly. In both
                    // cases its element stays open.
                    if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                    {
                        writer.WriteStartElement($"{data[i, 2].ToString()}", ZakladUbezpieczenStruktury);
                        writePozycjaUszczegol(writer, data, i, ref errorMessage);
                    }
                    else
                    {
                        writer.WriteStartElement($"{data[i, 2].ToString()}", ZakladUbezpieczenStruktury);
                        // KwotaA and KwotaB are required and KwotaB1 is not. Each is converted in
                        // the report unit jednostkaSprawozdania and adds any message to
                        // errorMessage.
                        writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania,
                                ref errorMessage));
                        writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania,
                                ref errorMessage));
                        writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
                    }
                }
                else if (data[i, 0] != null && data[i, 0].ToString() == "Pusty")
                {
                }
                else
                {
                    // "Pusty" rows above write nothing. The remaining rows are chosen by column D,
                    // and a type not listed here also writes nothing.
                    if (data[i, 3]?.ToString() == "dtsf:TPozycjaSprawozdania" ||
                        data[i, 3]?.ToString() == "dtsf:TKwotyPozycji")
                    {
                        writer.WriteStartElement($"{data[i, 2].ToString()}", ZakladUbezpieczenStruktury);
                        writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania,
                                ref errorMessage));
                        writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania,
                                ref errorMessage));
                        writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe,
                            JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
                        // Column B says how many elements to close after this row: 1 closes only
                        // this item, and 3 closes it and two enclosing start elements. An empty B
                        // leaves the item open for a later row, and a non-integer makes int.Parse
                        // throw FormatException.
                        if (data[i, 1] != null)
                        {
                            value = data[i, 1].ToString();
                            {
                                for (int j = 0; j < int.Parse(value); j++)
                                {
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                    else if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania")
                    {
                        if (data[i, 2] != null)
                        {
                            // Detail items and subitems go into the
                            // DefinicjeTypySprawozdaniaFinansowe namespace, and all other names go
                            // into ZakladUbezpieczenStruktury.
                            if (data[i, 2].ToString() == "PozycjaUszczegolawiajaca")
                            {
                                writer.WriteStartElement($"{data[i, 2].ToString()}", DefinicjeTypySprawozdaniaFinansowe);
                            }
                            else if (data[i, 2].ToString() == "Podpozycja")
                            {
                                writer.WriteStartElement($"{data[i, 2].ToString()}", DefinicjeTypySprawozdaniaFinansowe);
                            }
                            else
                            {
                                writer.WriteStartElement($"{data[i, 2].ToString()}", ZakladUbezpieczenStruktury);
                            }
                        }

                        // The name and amounts go inside the element opened above, and column B
                        // then closes it as for plain items.
                        writePozycjaUszczegol(writer, data, i, ref errorMessage);
                        if (data[i, 1] != null)
                        {
                            value = data[i, 1].ToString();
                            {
                                for (int j = 0; j < int.Parse(value); j++)
                                {
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                    else if (data[i, 3]?.ToString() == "etd:TTekstowy")
                    {
                        // A text row writes one complete element from the required column F and
                        // does not read column B.
                        writer.WriteElementString(data[i, 2].ToString(), ZakladUbezpieczenStruktury,
                            JpkString.ToString(data[i, 5], "Nazwa grupy i rodzaju ubezpieczenia", true, ref errorMessage));
                    }
                }

                // Every row from k on, including "Pusty" rows and unlisted types, is passed to
                // SetErrorColumn with its message, empty or not.
                SetErrorColumn(excelWorkSheet, errorTable, i, errorMessage);

                if (errorMessage != "")
                {
                    // Never cleared here, so the flag stays true through later rows and sections.
                    bladDanych = true;
                }
            }
        }

        /// <summary>
        /// Closes only KwotyPozycji. The element the caller opened stays open so that getData can
        /// close it through column B.
        /// </summary>
        private void writePozycjaUszczegol(XmlWriter writer, object[,] data, int i, ref string errorMessage)
        {
            writer.WriteElementString("NazwaPozycji", DefinicjeTypySprawozdaniaFinansowe,
                JpkString.ToString(data[i, 4], true, ref errorMessage));
            writer.WriteStartElement("KwotyPozycji", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe,
                JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
            writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe,
                JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));
            writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe,
                JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
            writer.WriteEndElement();
        }

        public void getDodInfo(XmlWriter writer, ref bool bladDanych)
        {
            writer.WriteStartElement("DodatkoweInformacjeIObjasnieniaZakladUbezpieczen");

            getZalaczniki(writer, ref bladDanych, "Dodat. informacje i objaśnienia");
            getRozliczenieRoznicy(writer, ref bladDanych, "Rozliczenie różnicy");

            writer.WriteEndElement();
        }

        private void getZalaczniki(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
            var excelWorkSheet = getWorkSheet(excelWorkBook, 10, nazwaArkusza);
            excelWorkSheet.Protection.IsProtected = false;
            var currentIndex = 4;
            clearErrors(excelWorkSheet, currentIndex, "E");
            var maxIndex = getLastNonEmptyRowId(excelWorkSheet, "B", "D");
            // When maxIndex is below 4 the loop never runs, so the section has no description
            // elements and E4 carries the requirement message instead.
            if (maxIndex < currentIndex)
            {
                excelWorkSheet.SetRangeValue($"E{currentIndex}", $"Należy uzupełnić co najmniej jeden wiersz");
                bladDanych = true;
            }

            for (int i = currentIndex; i <= maxIndex; i++)
            {
                try
                {
                    // errorMessage is the writer's field, not a local, so it is reset after each
                    // row with a message and in every catch. Otherwise one row's text would carry
                    // into the next row's column E.
                    writer.WriteStartElement(@"DodatkoweInformacjeIObjasnienia");
                    writer.WriteElementString("Opis", DefinicjeTypySprawozdaniaFinansowe,
                        JpkString.ToString(excelWorkSheet.GetRange($"C{i}"), "Opis", true, ref errorMessage));
                    if (excelWorkSheet.GetRange($"D{i}") != null)
                    {
                        var lokalizacjaPliku = (string) excelWorkSheet.GetRange($"D{i}");

                        // basePath is the workbook's directory, passed to FileToBase64 together
                        // with the path from column D.
                        string basePath = new FileInfo(xlsxPath).Directory.FullName;
                        // The file is encoded before Plik is opened. If encoding throws, only the
                        // row's element is open, so the single WriteEndElement in each catch
                        // restores the nesting and the row keeps its Opis without a Plik.
                        var zawartosc = FileHelper.FileToBase64(lokalizacjaPliku, basePath);
                        var nazwaPliku = Path.GetFileName(lokalizacjaPliku);
                        writer.WriteStartElement("Plik", DefinicjeTypySprawozdaniaFinansowe);
                        writer.WriteElementString("Nazwa", DefinicjeTypySprawozdaniaFinansowe,
                            JpkString.ToString(nazwaPliku, false, ref errorMessage));
                        writer.WriteElementString("Zawartosc", DefinicjeTypySprawozdaniaFinansowe,
                            JpkString.ToString(zawartosc, "Ścieżka do pliku", false, ref errorMessage));
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    // Cleared for a row that succeeds, so an old message does not stay beside a
                    // clean row.
                    excelWorkSheet.SetRangeValue($"E{i}", string.Empty);
                    if (errorMessage != "")
                    {
                        excelWorkSheet.SetRangeValue($"E{i}", $"{errorMessage}");
                        errorMessage = "";
                        bladDanych = true;
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // The specific file errors come before the general catch. Each replaces the
                    // row's collected messages with one fixed text, so a row with an empty C and a
                    // missing file shows only "Plik nie istnieje." in E.
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", $"Katalog nie istnieje.");
                    bladDanych = true;
                }
                catch (FileNotFoundException)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    excelWorkSheet.SetRangeValue($"E{i}", $"Plik nie istnieje.");
                    bladDanych = true;
                }
                catch (Exception)
                {
                    writer.WriteEndElement();
                    errorMessage = "";
                    // Any other exception gets the general message, and the loop goes on with the
                    // next row.
                    excelWorkSheet.SetRangeValue($"E{i}", $"Błąd podczas odczytywania pliku, " +
                                                          $"sprawdź czy plik nie jest używany przez inny program " +
                                                          $"oraz czy masz dostęp do jego odczytu i modyfikacji.");
                    bladDanych = true;
                }
            }

            CloseWorkSheet(excelWorkSheet);
        }
    }
}
