/*
 * Builds the XML e-report for a small entity from an Excel workbook. The constructor picks the
 * target namespace, root element name, report codes and schema location from the reporting unit.
 * Write opens the workbook, writes the root element with its namespace declarations, then writes
 * each section in a fixed order. The section helpers share one error flag passed by ref. After
 * writing, the workbook is saved and its error message stored, and the method returns false if any
 * section flagged bad data.
 */
using System.Xml;
using System.Windows;
using OfficeOpenXml;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaMalaWriter : Writer
    {
        /// <summary>
        /// The constructor sets all of these except zgodnoscZalacznik, which getWprowadzenie fills
        /// from the introduction sheet before the annex-specific part is written.
        /// </summary>
        private string tns, rootName, kodSprawozdania, kodSystemowy, schemaLocation, zgodnoscZalacznik;
        private const string
            JednostkaInnaStruktury = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaStruktury",
            JednostkaInnaWZlotych = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaWZlotych",
            JednostkaMalaStruktury = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaMalaStruktury",
            JednostkaMalaWZlotych = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaMalaWZlotych",
            JednostkaMalaWTysiacach = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaMalaWTysiacach",
            DefinicjeTypy = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/",
            DefinicjeTypySprawozdaniaFinansowe = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/DefinicjeTypySprawozdaniaFinansowe/";

        /// <summary>
        /// Defaults the reporting unit to "zl", so this overload always produces the złoty variant.
        /// </summary>
        public JednostkaMalaWriter(string xlsxPath)
            : this(xlsxPath, "zl")
        {
        }

        public JednostkaMalaWriter(string xlsxPath, string jednostkaSprawozdania)
        {
            this.xlsxPath = xlsxPath;
            this.jednostkaSprawozdania = jednostkaSprawozdania;
            // Only the exact, case-sensitive string "zl" selects złoty. Any other value, such as
            // "tys" or "ZL", selects the thousands variant with root JednostkaMalaWTys.
            if (this.jednostkaSprawozdania == "zl")
            {
                this.tns = JednostkaMalaWZlotych;
                this.rootName = "JednostkaMala";
                this.kodSprawozdania = "SprFinJednostkaMalaWZlotych";
                this.kodSystemowy = "SFJMAZ (1)";
                // xsi:schemaLocation expects a namespace and a schema URL separated by a space, so
                // the namespace is prefixed here.
                this.schemaLocation = this.tns + " http://www.mf.gov.pl/documents/764034/6464789/JednostkaMalaWZlotych(1)_v1-0.xsd";
            }
            else
            {
                this.tns = JednostkaMalaWTysiacach;
                this.rootName = "JednostkaMalaWTys";
                this.kodSprawozdania = "SprFinJednostkaMalaWTysiacach";
                this.kodSystemowy = "SFJMAT (1)";
                this.schemaLocation = this.tns + " http://www.mf.gov.pl/documents/764034/6464789/JednostkaMalaWTysiacach(1)_v1-0.xsd";
            }
        }

        internal override bool Write()
        {
            try
            {
                excelPackage = new ExcelPackage(new System.IO.FileInfo(xlsxPath));
            }
            catch
            {
                // The dialog offers only OK, and that result ends the call with false before the
                // workbook is used.
                if (MessageBox.Show("Problem z odczytem pliku .xlsx (Excel).", "Błąd", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    return false;
                }
            }

            excelWorkBook = excelPackage.Workbook;
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            // The XML goes to xmlTempPath. The using block closes the writer, so the file is
            // complete before the workbook is saved below.
            using (XmlWriter writer = XmlWriter.Create(xmlTempPath, ws))
            {
                writer.WriteStartDocument();

                // The root element is in the tns namespace. The declarations that follow bind the
                // dtsf, etd, jma, jin and xsi prefixes on the root so nested elements can use
                // them, and xsi is declared before schemaLocation uses it.
                writer.WriteStartElement(rootName, tns);
                writer.WriteAttributeString("xmlns", "dtsf", null, DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteAttributeString("xmlns", "etd", null, DefinicjeTypy);
                writer.WriteAttributeString("xmlns", "jma", null, JednostkaMalaStruktury);
                writer.WriteAttributeString("xmlns", "jin", null, JednostkaInnaStruktury);
                writer.WriteAttributeString("xmlns", "tns", null, tns);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xsi", "schemaLocation", null, schemaLocation);

                // Generowanie struktury e-Sprawozdania
                getWprowadzenie(writer);
                // Sections are written in this order. Because bladDanych is shared by ref, an
                // error found in one section does not stop the later sections from being written.
                getBilans(writer, ref bladDanych);
                getRZiS(writer, ref bladDanych);
                getZmianyWKapitale(writer, ref bladDanych, "Zestawienie zmian w kapitale");
                getPrzeplywy(writer, ref bladDanych, "Rachunek przepływów");
                getDodInfo(writer, ref bladDanych);

                // Zakończenie generowania
                writer.WriteEndElement();
            }

            // Saving persists changes made to the workbook while reading, such as the sheet
            // protection turned off in getWprowadzenie.
            excelPackage.Save();
            saveErrorMessage(xlsxPath, globalErrorMessage);
            // The temporary XML has already been written by now. Returning false is what marks the
            // result as unusable.
            if (bladDanych)
            {
                System.Windows.MessageBox.Show("W pliku .xlsx (Excel) są błędy. Aby wygenerować e-Sprawozdanie należy je poprawić.\n", "Błędne dane");
                return false;
            }
            return true;
        }

        public void getWprowadzenie(System.Xml.XmlWriter writer)
        {
            ExcelWorksheet workSheetJednostka = this.getWorkSheet(this.excelWorkBook, 1, "Wprowadzenie");
            // Wyłączenie ochrony arkusza
            workSheetJednostka.Protection.IsProtected = false;
            // Upewnienie się czy obecny arkusz jest uniwersalny (czy nie zawiera innych kodów, np. SprFinInnaStruktury)
            poprawnyArkusz(workSheetJednostka, kodSprawozdania);
            // "zal1" selects the Zal1 introduction; any other value, including null, falls through
            // to Zal5.
            this.zgodnoscZalacznik = sprawdzWersjeZalacz(workSheetJednostka);
            this.getWprowadzenieWspolne(writer, workSheetJednostka, zgodnoscZalacznik);
            if (this.zgodnoscZalacznik == "zal1")
            {
                this.getWprowadzenieZal1(writer, workSheetJednostka);
            }
            else
            {
                this.getWprowadzenieZal5(writer, workSheetJednostka);
            }
        }
    }
}
