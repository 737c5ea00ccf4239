/*
 * Converts financial statement worksheets from an Excel workbook into nested XML through a shared
 * XmlWriter, and writes each row's validation messages back into the sheets. Each sheet method
 * reads columns A to H from row 2 to the last row into an array. It names wrapper elements from
 * column C of the first one or two rows and passes the remaining rows to getData, which opens and
 * closes elements as the type and count columns direct. Row errors collect in a one-column table
 * that is copied into column I, then the sheet is closed and worksheetError records the sheet
 * result. getZalaczniki instead reads columns C and D from row 4, embeds the referenced files as
 * Base64 and reports into column E.
 */
using System;
using System.IO;
using System.Xml;
using eSprawozdania.TypeConverter;
using JPK.Helpers;
using OfficeOpenXml;


namespace eSprawozdania.Xml.Writers
{

	public partial class JednostkaInnaWriter : Writer
	{

		// Pola dłuższe niż 3500 znaków needed to be split into supported number of characters
		public void dlugiePola(XmlWriter writer, ExcelWorksheet excelWorkSheet, string excelPole, string nazwaPola)
		{
			// The cell text decides between one element and several; a null cell takes the
			// single-element path with the raw range value.
			string JednoPole = excelWorkSheet.GetRange(excelPole)?.ToString();
			if (JednoPole == null || JednoPole?.Length <= 3500)
			{
				writer.WriteElementString(nazwaPola, JpkString.ToString(excelWorkSheet.GetRange(excelPole), nazwaPola, true, ref globalErrorMessage));
			}
			else
			{
				// Splits the text into consecutive 3500-character chunks and writes each as its
				// own element with the same name. For 8000 characters the starts are 0, 3500 and
				// 7000, and the last chunk has 1000 characters. Exactly 7000 characters gives two
				// elements, because the loop stops when i equals the length.
				int i = 0;
				do { // Przeczesujemy wszystkie znaki stringa JednoPole w partiach po 3500
					string CzescPola = "";
					try
					{
						CzescPola = JednoPole.Substring(i, 3500);
					}
					catch
					{
						// Substring with a length past the end throws, so the final shorter chunk
						// is taken from i to the end here.
						CzescPola = JednoPole.Substring(i);
					}
					writer.WriteElementString(nazwaPola, JpkString.ToString(CzescPola, nazwaPola, true, ref globalErrorMessage));
					i += 3500;
				} while (JednoPole.Length > i);
			}
		}

		// Funkcja pobierająca dane z arkusza Rachunku Zysków i Strat.
		public void getRZiS(XmlWriter writer, ref bool bladDanych)
		{
			bool bladRZiS = false;

			ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 4, "RZiS");
			excelWorkSheet.Protection.IsProtected = false;
			int lastRow = getLastRowId(excelWorkSheet);

			// The range starts at sheet row 2, so array row 0 is sheet row 2 and column index 2 is
			// column C.
			object[,] excelData = excelWorkSheet.GetRange($"A2:H{lastRow}") as object[,];
			// One row shorter than the data so it fits I3:I{lastRow}. With lastRow 50 the data
			// holds 49 rows (sheet rows 2 to 50) and the error table holds 48 (sheet rows 3 to
			// 50).
			object[,] errorTable = new object[excelData.GetLength(0) - 1 , 1];  

			// The outer and inner element names come from column C of sheet rows 2 and 3, so
			// getData starts at index 2 to keep those rows out of the content.
			writer.WriteStartElement(excelData[0,2].ToString());
			writer.WriteStartElement(excelData[1, 2].ToString(), JednostkaInnaStruktury);
			getData(writer, excelWorkSheet, 2, excelData, errorTable, ref bladRZiS);
			// Only a true value is copied, so an error already reported by an earlier sheet stays
			// set.
			if(bladRZiS == true) { bladDanych = true; }     
			writer.WriteEndElement();
			writer.WriteEndElement();

			excelWorkSheet.SetRangeValue($"I3:I{lastRow}", errorTable);
			excelWorkSheet.RangeWrape($"I3:I{lastRow}", false);
			
			CloseWorkSheet(excelWorkSheet);
			worksheetError(bladRZiS, "RZiS", ref globalErrorMessage);
		}

		// Zestawienie zmian w kapitale
		public void getZmianyWKapitale(XmlWriter writer, ref bool bladDanych, String nazwaArkusza)
        {
			bool bladZmianyKapital = false;
			ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 5, nazwaArkusza);
			excelWorkSheet.Protection.IsProtected = false;
			int rowStart = 3; // 3 wiersz ze wzgledu na to, ze nie wiadomo dokladnie ktory wiersz ZmianyKapital startuje

			// When the check on columns F and G from row 3 fails, the sheet is closed and the
			// method returns before writing any element, so the section is left out of the XML.
			if (!czyArkuszWypelnIgnorZera(excelWorkSheet, rowStart, "F", "G"))
			{
				CloseWorkSheet(excelWorkSheet);
				return;
			}

			int lastRow = getLastRowId(excelWorkSheet);

			object[,] excelData = excelWorkSheet.GetRange($"A2:H{lastRow}") as object[,];
			object[,] errorTable = new object[excelData.GetLength(0) - 1, 1];

			// Only one wrapper is named here, from column C of sheet row 2, which is why getData
			// starts at index 1.
			writer.WriteStartElement(excelData[0, 2].ToString());
		
			getData(writer, excelWorkSheet, 1, excelData, errorTable, ref bladZmianyKapital);

			if (bladZmianyKapital == true) { bladDanych = true; }
			writer.WriteEndElement();

			excelWorkSheet.SetRangeValue($"I3:I{lastRow}", errorTable);
			excelWorkSheet.RangeWrape($"I3:I{lastRow}", false);

			CloseWorkSheet(excelWorkSheet);
			worksheetError(bladZmianyKapital, nazwaArkusza, ref globalErrorMessage);
		}

		// Funkcja tworzy blok Bilans 
		public void getBilans(XmlWriter writer, ref bool bladDanych)
        {
			// Both sheets go into one Bilans element, Aktywa before Pasywa, and share bladDanych,
			// so an error in either marks the whole run.
			writer.WriteStartElement("Bilans");
			getAktywaPasywa(writer, ref bladDanych, "Aktywa");
			getAktywaPasywa(writer, ref bladDanych, "Pasywa");
			writer.WriteEndElement();
		}

        // Funkcja pobiera dane z arkuszy Aktywa i Pasywa i tworzy odpowiadające im bloki 
        public void getAktywaPasywa(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
        {
			bool bladBilans = false;

			ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 2, nazwaArkusza);
			excelWorkSheet.Protection.IsProtected = false;
			int lastRow = getLastRowId(excelWorkSheet);

			object[,] excelData = excelWorkSheet.GetRange($"A2:H{lastRow}") as object[,];
			object[,] errorTable = new object[excelData.GetLength(0) - 1, 1];
			
			// No wrapper is written for these sheets; getData starts at index 1, skipping only
			// sheet row 2, so Bilans is the direct parent.
			getData(writer, excelWorkSheet, 1, excelData, errorTable, ref bladBilans);
			if (bladBilans == true) { bladDanych = true; }     
			
			excelWorkSheet.SetRangeValue($"I3:I{lastRow}", errorTable);
			excelWorkSheet.RangeWrape($"I3:I{lastRow}", false);
			
			CloseWorkSheet(excelWorkSheet);
			worksheetError(bladBilans, nazwaArkusza, ref globalErrorMessage);
		}

		// Rachunek przepływów pieniężnych
		public void getPrzeplywy(XmlWriter writer, ref bool bladDanych, String nazwaArkusza)
		{
			bool bladPrzeplywow = false;
			ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 6, nazwaArkusza);
			excelWorkSheet.Protection.IsProtected = false;
			int rowStart = 3; // 3 wiersz ze wzgledu na to, ze nie wiadomo dokladnie ktory wiersz Przeplywy startuje

			// Same check as for capital changes: a sheet that fails it contributes nothing to the
			// XML.
			if (!czyArkuszWypelnIgnorZera(excelWorkSheet, rowStart, "F", "G"))
			{
				CloseWorkSheet(excelWorkSheet);
				return;
			}

			int lastRow = getLastRowId(excelWorkSheet);

			object[,] excelData = excelWorkSheet.GetRange($"A2:H{lastRow}") as object[,];
			object[,] errorTable = new object[excelData.GetLength(0) - 1, 1];

			// As in RZiS, two nested wrappers are named from column C of sheet rows 2 and 3, and
			// the data rows begin at index 2.
			writer.WriteStartElement(excelData[0, 2].ToString());
			writer.WriteStartElement(excelData[1, 2].ToString(), JednostkaInnaStruktury);
			getData(writer, excelWorkSheet, 2, excelData, errorTable, ref bladPrzeplywow);

			if (bladPrzeplywow == true) { bladDanych = true; }
			writer.WriteEndElement();
			writer.WriteEndElement();

			excelWorkSheet.SetRangeValue($"I3:I{lastRow}", errorTable);
			excelWorkSheet.RangeWrape($"I3:I{lastRow}", false);

			CloseWorkSheet(excelWorkSheet);
			worksheetError(bladPrzeplywow, nazwaArkusza, ref globalErrorMessage);
		}

		// Funkcja pobierająca dane, ktora otwiera blok, gdy w polu znajduje sie "Początek", a zamyka tyle bloków, ile podano w kolumnie [i, 1]. W przeciwnym wypadku tworzy element podrzedny z wpisanymi danymi
		public void getData(XmlWriter writer, ExcelWorksheet excelWorkSheet, int k, object[,] data, object[,] errorTable, ref bool bladDanych)
		{
			// Columns per row: 0 is the start marker, 1 the number of elements to close, 2 the
			// element name, 3 the type, 4 the item name, and 5 to 7 the current-year,
			// previous-year and B1 amounts.
			string ElementsCount = "";
			for (int i = k; i < data.GetLength(0); i++) {
				string errorMessage = "";
				// A start row opens an element and leaves it open. It closes only through the
				// count in column 1 of a later row, so the counts in a sheet must balance its
				// start rows.
				if (data[i, 0]?.ToString() == "Początek")
				{
					if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania") // Aktualnie nie posiadamy takich przypadków. Zaimplementowano jedynie na wypadek takiej sytuacji
					{
						writer.WriteStartElement(data[i, 2].ToString(), JednostkaInnaStruktury);
						// writePozycjaUszczegol closes only its own KwotyPozycji, so the element
						// opened above stays open like any other start row.
						writePozycjaUszczegol(writer, data, i, ref errorMessage);
					}
					else
					{
						writer.WriteStartElement(data[i, 2].ToString(), JednostkaInnaStruktury);
						writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
						writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));
						writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
					}


				}
				else if (data[i, 3]?.ToString() == "dtsf:TPozycjaSprawozdania" || data[i, 3]?.ToString() == "dtsf:TKwotyPozycji") // Tworzymy pełen blok danych stworzony w wierszu indeksie [i, 2] - indeks 2 to nazwa bloku i rodzaj bloku i jednoczesnie nazwe bloku XML
				{
					// An ordinary position gets its three amounts. When column 1 holds a count,
					// that many elements close right after, starting with this one; without a
					// count it stays open as a parent for the following rows.
					writer.WriteStartElement(data[i, 2].ToString(), JednostkaInnaStruktury);
					writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 5], "Kwota (bieżący rok)", true, jednostkaSprawozdania, ref errorMessage));
					writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 6], "Kwota (poprzedni rok)", true, jednostkaSprawozdania, ref errorMessage));
					writer.WriteElementString("KwotaB1", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i, 7], false, jednostkaSprawozdania, ref errorMessage), true);
					if (data[i, 1] != null) // Kolumna [i, 1] podaje liczbę bloków do zamknięcia
					{
						ElementsCount = data[i, 1]?.ToString();
						// The count cell must hold an integer string for Int32.Parse. A count of 3
						// closes this position and the two elements around it.
						for (int j = 0; j < Int32.Parse(ElementsCount); j++)
						{
							writer.WriteEndElement(); // Po wczytaniu danej linii pola, zamykamy "puszki" w XMLu aby sie zgadzala struktura i konczymy tworzenie całego bloku
                        }
					}
				}
				else if (data[i, 3]?.ToString() == "dtsf:TKwotyPozycjiSprawozdania") // Tworzymy pozycję z nazwą i kwotami
				{
					// With an empty name cell no element is opened, so the item name and amounts
					// go into whatever element is currently open.
					if (data[i, 2] != null)
					{
						// These two names use the definitions namespace; every other name uses the
						// structure namespace.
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
							writer.WriteStartElement(data[i, 2].ToString(), JednostkaInnaStruktury);
						}
					}
					writePozycjaUszczegol(writer, data, i, ref errorMessage); 
					if (data[i, 1] != null) // Kolumna [i, 1] podaje liczbę bloków do zamknięcia
					{
						ElementsCount = data[i, 1]?.ToString();
						for (int j = 0; j < Int32.Parse(ElementsCount); j++)
						{
							writer.WriteEndElement(); // Po wczytaniu danej linii pola, zamykamy "puszki" w XMLu aby sie zgadzala struktura i konczymy tworzenie całego bloku
                        }
					}	
				}
				// Runs for every row, even one whose type matched no branch and wrote nothing.
				// errorMessage is declared inside the loop, so each row records only its own
				// problems.
				SetErrorColumn(excelWorkSheet, errorTable, i, errorMessage); // Zapisuje błędy z errorMessage do kolumny błędów arkusza
				if (errorMessage != "")
				{
					bladDanych = true;
				}
			}
		}
		/// <summary>
		/// Writes the item name, then a KwotyPozycji element holding the three amounts, and closes
		/// only KwotyPozycji, leaving the caller's element open.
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
		/// Wraps the attachments sheet and the difference reconciliation sheet in one parent
		/// element, in that order.
		/// </summary>
		public void getDodInfo(XmlWriter writer, ref bool bladDanych)
        {
			writer.WriteStartElement("DodatkoweInformacjeIObjasnieniaJednostkaInna");
			getZalaczniki(writer, ref bladDanych, "Dodat. informacje i objaśnienia");
			getRozliczenieRoznicy(writer, ref bladDanych, "Rozliczenie różnicy"); 
			writer.WriteEndElement();
		}

		/// <summary>
		/// Unlike the other sheets, errors here go through the class-level errorMessage and column
		/// E. Rows end at the last row with content in columns B to D rather than at getLastRowId.
		/// </summary>
		private void getZalaczniki(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
		{
			bool bladZalacznikow = false;

			ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 7, nazwaArkusza);
			excelWorkSheet.Protection.IsProtected = false;
			int rowStart = 4;
			clearErrors(excelWorkSheet, rowStart, "E"); //metoda klasy Writer
			int rowEnd = getLastNonEmptyRowId(excelWorkSheet, "B", "D"); //metoda klasy Writer
			// If no row from 4 onward is filled, a message goes into E4 and the sheet counts as
			// failed. The loop then does not run, but getDodInfo still writes the parent element.
			if (rowEnd < rowStart)
			{
				excelWorkSheet.SetRangeValue(string.Format("E{0}", rowStart), "Należy uzupełnić co najmniej jeden wiersz");
				bladZalacznikow = true;
			}

			// Zalaczniki
			for (int i = rowStart; i <= rowEnd; i++)
			{
				try
				{
					writer.WriteStartElement("DodatkoweInformacjeIObjasnienia");
					writer.WriteElementString("Opis", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange($"C{i}"), "Opis", true, ref errorMessage));

					// The path in column D is optional; without it the element holds only the
					// description.
					if (excelWorkSheet.GetRange($"D{i}") != null)
					{
						string filePath = excelWorkSheet.GetRange($"D{i}");

						// The folder of the file at xlsxPath is passed to FileHelper together with
						// the path from the cell.
						string replacementRootPath = new FileInfo(xlsxPath).Directory.FullName;

						string base64File = FileHelper.FileToBase64(filePath, replacementRootPath);

						string fileName = Path.GetFileName(filePath);

						writer.WriteStartElement("Plik", DefinicjeTypySprawozdaniaFinansowe);
						writer.WriteElementString("Nazwa", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(fileName, false, ref errorMessage)); //Zapisujemy tylko nazwę pliku, bez ścieżki
						writer.WriteElementString("Zawartosc", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(base64File,"Ścieżka do pliku", false, ref errorMessage));
						writer.WriteEndElement();
					}

					writer.WriteEndElement();
					// Clears the row's message first and writes a new one only if validation added
					// text, so a corrected row loses its old error.
					excelWorkSheet.SetRangeValue(string.Format("E{0}", i), string.Empty); //skasowanie bledu jesli rekord przeszedl walidacje


					if (errorMessage != "")
					{
						excelWorkSheet.SetRangeValue(string.Format("E{0}", i), errorMessage); //ustawienie bledu pojawiło się w EXCELU
						// errorMessage is a member shared by all rows, so it must be emptied here
						// or the next row's cell would repeat these messages.
						errorMessage = "";//    <----resetujemy errorMessage! Bez tego dostajemy duplikaty błędów.
						bladZalacznikow = true;
					}
				} catch (DirectoryNotFoundException)
				{
					// Each handler closes one open element, drops any partial validation text and
					// writes a fixed message for the row. The specific folder and file cases are
					// caught before the general Exception.
					writer.WriteEndElement();
					errorMessage = "";
					excelWorkSheet.SetRangeValue(string.Format("E{0}", i), "Katalog nie istnieje.");
					bladZalacznikow = true;
				} catch (FileNotFoundException)
                {
					writer.WriteEndElement();
					errorMessage = "";
					excelWorkSheet.SetRangeValue(string.Format("E{0}", i), "Plik nie istnieje.");
					bladZalacznikow = true;
				} catch (Exception)
				{
					writer.WriteEndElement();
					errorMessage = "";
					excelWorkSheet.SetRangeValue(string.Format("E{0}", i), "Błąd podczas odczytywania pliku, sprawdź czy plik nie jest używany przez inny program oraz czy masz dostęp do jego odczytu i modyfikacji.");
					bladZalacznikow = true;
				}
			}
			// As with the other sheets, only a failure is passed up, so earlier errors in
			// bladDanych are kept.
			if (bladZalacznikow == true)
			{
				bladDanych = true;
			}
			CloseWorkSheet(excelWorkSheet); //metoda klasy Writer
			worksheetError(bladZalacznikow, nazwaArkusza, ref globalErrorMessage); //metoda klasy Writer
		}
	}
}
