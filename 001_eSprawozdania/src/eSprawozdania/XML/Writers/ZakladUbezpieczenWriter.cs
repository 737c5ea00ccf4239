/*
 * Turns an Excel workbook holding an insurance company's financial statement into an XML document
 * built on the namespaces declared below. The two-argument constructor uses the chosen unit to
 * pick the target namespace, root element name, report codes and schema location that Write relies
 * on. Write opens the workbook, writes the root element with its namespace prefixes, and then
 * calls each section method in a fixed order to append its part, all sharing one data-error flag
 * by reference. Once the XML is closed, the workbook is saved, the collected error text is passed
 * on, and the flag decides the return value.
 */
using System.IO;
using System.Xml;
using System.Windows;
using OfficeOpenXml;

namespace eSprawozdania.Xml.Writers
{
    public partial class ZakladUbezpieczenWriter : Writer
    {

        /// <summary>
        /// Only the two-argument constructor assigns these five fields; the one-argument
        /// constructor leaves them unassigned.
        /// </summary>
        private string tns;
        private string rootName;
        private string kodSprawozdania;
        private string kodSystemowy;
        private string schemaLocation;

        /// <summary>
        /// The zloty and thousands URIs are the two possible values of tns; the others are bound to
        /// fixed prefixes on the root element.
        /// </summary>
        private string ZakladUbezpieczenStruktury = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/ZakladUbezpieczenStruktury";
        private string ZakladUbezpieczenWZlotych = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/ZakladUbezpieczenWZlotych";
        private string ZakladUbezpieczenWTysiacach = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/ZakladUbezpieczenWTysiacach";
        private string DefinicjeTypy = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/";
        private string DefinicjeTypySprawozdaniaFinansowe = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/DefinicjeTypySprawozdaniaFinansowe/";

        //konstruktor dla okna startowego, bez wyboru waluty oraz okresu 
        public ZakladUbezpieczenWriter(string xlsxPath)
        {
            this.xlsxPath = xlsxPath;
            this.jednostkaSprawozdania = "zl";

        }

        //konstruktor z wyborem waluty
        public ZakladUbezpieczenWriter(string xlsxPath, string jednostkaSprawozdania)
        {

            this.xlsxPath = xlsxPath;
            this.jednostkaSprawozdania = jednostkaSprawozdania;

            // Any value other than exactly "zl" selects the thousands variant, e.g. "tys" gives
            // root ZakladUbezpieczenWTys and system code SFZURT (1).
            if (this.jednostkaSprawozdania == "zl")
            {
                tns = ZakladUbezpieczenWZlotych;
                rootName = "ZakladUbezpieczen";
                kodSprawozdania = "SprFinZakladUbezpieczenWZlotych";
                kodSystemowy = "SFZURZ (1)";
                // The namespace and the xsd address are joined with a single space, the pair
                // format xsi:schemaLocation expects.
                schemaLocation = tns + " http://www.mf.gov.pl/documents/764034/6464789/ZakladUbezpieczenWZlotych(1)_v1-0.xsd";
            }
            else
            {
                tns = ZakladUbezpieczenWTysiacach;
                rootName = "ZakladUbezpieczenWTys";
                kodSprawozdania = "SprFinZakladUbezpieczenWTysiacach";
                kodSystemowy = "SFZURT (1)";
                schemaLocation = tns + " http://www.mf.gov.pl/documents/764034/6464789/ZakladUbezpieczenWTysiacach(1)_v1-0.xsd";

            }
        }

        internal override bool Write()
        {
            try
            {
                // If the file cannot be opened as an xlsx package, the user is shown a message and
                // Write returns false.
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

            var xmlWriterSettings = new XmlWriterSettings { Indent = true };

            using (var xmlWriter = XmlWriter.Create(xmlTempPath, xmlWriterSettings))
            {
                xmlWriter.WriteStartDocument();

                // The root element sits in the tns namespace; everything the section methods write
                // stays nested inside it until WriteEndElement.
                xmlWriter.WriteStartElement(rootName, tns);

                // The prefixes are declared once on the root so that nested elements and the
                // schemaLocation attribute can use them.
                xmlWriter.WriteAttributeString("xmlns", "dtsf", null, DefinicjeTypySprawozdaniaFinansowe);
                xmlWriter.WriteAttributeString("xmlns", "etd", null, DefinicjeTypy);
                xmlWriter.WriteAttributeString("xmlns", "zur", null, ZakladUbezpieczenStruktury);
                xmlWriter.WriteAttributeString("xmlns", "tns", null, tns);
                xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                xmlWriter.WriteAttributeString("xsi", "schemaLocation", null, schemaLocation);

                // Sections appear in the XML in this call order; every call except the
                // introduction gets bladDanych by ref so it can mark invalid data, and the two
                // getRachunekUbezp calls differ only in the label passed.
                getWprowadzenie(xmlWriter);
                getBilans(xmlWriter, ref bladDanych);
                getPozabilansowe(xmlWriter, ref bladDanych);
                getRachunekUbezp(xmlWriter, ref bladDanych, "Tech. rach. ubezp. majątkowych");
                getRachunekUbezp(xmlWriter, ref bladDanych, "Tech. rach. ubezp. na życie");
                getRZiS(xmlWriter, ref bladDanych);
                getZmianyWKapitale(xmlWriter, ref bladDanych, "Zestawienie zmian w kapitale");
                getPrzeplywy(xmlWriter, ref bladDanych, "Rachunek przepływów");
                getDodInfo(xmlWriter, ref bladDanych);

                xmlWriter.WriteEndElement();
            }

            // The workbook is saved and the error text handed on before the flag is checked, so
            // this happens even when data errors were found.
            excelPackage.Save();
            saveErrorMessage(xlsxPath, globalErrorMessage);

            // When any section flagged an error, the user is told to correct the workbook and
            // false is returned.
            if (bladDanych)
            {
                MessageBox.Show("W pliku .xlsx (Excel) są błędy. Aby wygenerować e-Sprawozdanie należy je poprawić.\n", "Błędne dane");
                return false;
            }

            return true;

        }

    }

}
