/*
 * Builds an XML financial report from an Excel workbook: a constructor picks the namespace, root
 * element, report codes and schema location for a zloty or thousands report, and Write reads the
 * workbook and emits the document. Write writes the namespace declarations first, then calls the
 * section writers in a fixed order, sharing one XmlWriter and the bladDanych flag passed by ref so
 * any section can mark a data error. After the XML is closed, the workbook is saved and errors are
 * recorded, and a raised flag makes Write return false.
 */
using System.IO;
using System.Xml;
using OfficeOpenXml;
using System.Windows;


namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaInnaWriter : Writer
    {
        /// <summary>
        /// Without a unit argument the report uses the zloty settings, the same as passing "zl".
        /// </summary>
        public JednostkaInnaWriter(string xlsxPath)
        {
            this.xlsxPath = xlsxPath;
            tns = JednostkaInnaWZlotych;
            rootName = "JednostkaInna";
            kodSprawozdania = "SprFinJednostkaInnaWZlotych";
            kodSystemowy = "SFJINZ (1)";
            schemaLocation = tns + " http://www.mf.gov.pl/documents/764034/6464789/JednostkaInnaWZlotych(1)_v1-0.xsd";
        }

        public JednostkaInnaWriter(string xlsxPath, string jednostkaSprawozdania)
        {
            this.xlsxPath = xlsxPath;
            this.jednostkaSprawozdania = jednostkaSprawozdania;

            // Only the exact string "zl" selects zlotys; any other value, including null or "tys",
            // gives the thousands variant, e.g. root "JednostkaInnaWTys".
            if (this.jednostkaSprawozdania == "zl")
            {
                tns = JednostkaInnaWZlotych;
                rootName = "JednostkaInna";
                kodSprawozdania = "SprFinJednostkaInnaWZlotych";
                kodSystemowy = "SFJINZ (1)";
                // schemaLocation holds a namespace and its XSD address separated by a space, as
                // xsi:schemaLocation expects.
                schemaLocation = tns + " http://www.mf.gov.pl/documents/764034/6464789/JednostkaInnaWZlotych(1)_v1-0.xsd";
            }
            else
            {
                tns = JednostkaInnaWTysiacach;
                rootName = "JednostkaInnaWTys";
                kodSprawozdania = "SprFinJednostkaInnaWTysiacach";
                kodSystemowy = "SFJINT (1)";
                schemaLocation = tns + " http://www.mf.gov.pl/documents/764034/6464789/JednostkaInnaWTysiacach(1)_v1-0.xsd";
            }
        }

        // url PROFILE

        string JednostkaInnaStruktury = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaStruktury";
        string JednostkaInnaWZlotych = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaWZlotych";
        string JednostkaInnaWTysiacach = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaWTysiacach";
        string DefinicjeTypy = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/";
        string DefinicjeTypySprawozdaniaFinansowe = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/DefinicjeTypySprawozdaniaFinansowe/";

        /// <summary>
        /// These five values are set only by the constructors and read by Write, so Write uses
        /// whichever unit the constructor chose.
        /// </summary>
        string tns;
        string rootName;
        string kodSprawozdania;
        string kodSystemowy;
        string schemaLocation;
        
        internal override bool Write()
        {
            try
            {
                // A workbook that cannot be opened is reported to the user, and Write returns
                // false.
                excelPackage = new ExcelPackage(new FileInfo(xlsxPath));
            }
            catch 
            {
                if(MessageBox.Show("Problem z odczytem pliku .xlsx (Excel).", "Błąd", MessageBoxButton.OK) == MessageBoxResult.OK)
                    return false;
            }

            excelWorkBook = excelPackage.Workbook;
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings { Indent = true };

            using (XmlWriter writer = XmlWriter.Create(xmlTempPath, xmlWriterSettings))
            {
                writer.WriteStartDocument();
                // The root element is placed in the tns namespace, which is also bound below to
                // the "tns" prefix.
                writer.WriteStartElement(rootName, tns);

                    // namespaces
                    writer.WriteAttributeString("xmlns", "dtsf", null, DefinicjeTypySprawozdaniaFinansowe);
                    writer.WriteAttributeString("xmlns", "etd", null, DefinicjeTypy);
                    writer.WriteAttributeString("xmlns", "jin", null, JednostkaInnaStruktury);
                    writer.WriteAttributeString("xmlns", "tns", null, tns);
                    writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");

                    writer.WriteAttributeString("xsi", "schemaLocation", null, schemaLocation); // schemaLocation

                    getWprowadzenie(writer); //moduł Wprowadzenie

                    // The sections are written in this order, so it sets the order of elements in
                    // the output.
                    getBilans(writer, ref bladDanych); //moduł Bilans
                    getRZiS(writer, ref bladDanych); //moduł RZiS
                    getZmianyWKapitale(writer, ref bladDanych, "Zestawienie zmian w kapitale"); //moduł ZestawienieZmianWKapitale
                    getPrzeplywy(writer, ref bladDanych, "Rachunek przepływów"); //moduł RachunekPrzeplywow
                    getDodInfo(writer, ref bladDanych); //moduł DodatkoweInformacjeIObjasnienia

                writer.WriteEndElement();
            }
            // The package is saved back to the same xlsxPath it was opened from.
            excelPackage.Save();
            saveErrorMessage(xlsxPath, globalErrorMessage);

            // The XML has already been written to xmlTempPath at this point; returning false tells
            // the caller not to use it.
            if (bladDanych)
            {
                MessageBox.Show("W pliku .xlsx (Excel) są błędy. Aby wygenerować e-Sprawozdanie należy je poprawić.\n", "Błędne dane");
                return false;
            }
            else
                return true;
        }
    }
}
