/*
 * Turns an Excel workbook into an XML financial statement in one of two variants, złoty or
 * thousands. The constructor picks the variant's target namespace, root element name, report codes
 * and schema location. Write opens the workbook and writes a root element with its namespace
 * declarations. It then calls the section writers in a fixed order, and they share the bladDanych
 * flag by reference. Finally it saves the workbook and error messages, and returns false if any
 * section flagged bad data.
 */
namespace eSprawozdania.Xml.Writers
{
    using OfficeOpenXml;
    using System.Windows;
    using System.Xml;


    public partial class JednostkaOPWriter:Writer
    {
        /// <summary>
        /// Target namespaces for the two variants; the constructor copies one of them into tns.
        /// </summary>
        string JednostkaOPWZlotych = @"http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaOrganizacjiPozarzadowejWZlotych";
        string JednostkaOPWTysiacach = @"http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaOrganizacjiPozarzadowejWTysiacach";

        /// <summary>
        /// Declared on the root element under the jop and jin prefixes.
        /// </summary>
        string JednostkaOPStruktury = @"http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaOpStruktury";
        string JednostkaInnaStruktury = @"http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaStruktury";
        string JednostkaInnaWZlotych = @"http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaWZlotych";
        string JednostkaInnaWTysiacach = @"http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaWTysiacach";


        /// <summary>
        /// Declared on the root element under the etd and dtsf prefixes.
        /// </summary>
        string DefinicjeTypy = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/";
        string DefinicjeTypySprawozdaniaFinansowe = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/DefinicjeTypySprawozdaniaFinansowe/";

        /// <summary>
        /// Set once by a constructor and then read by Write when naming and declaring the root
        /// element.
        /// </summary>
        string tns;
        string rootName;
        string kodSprawozdania;
        string kodSystemowy;
        string schemaLocation;
        /// <summary>
        /// Filled by getWprowadzenie from cell A2; it is null when that cell has no value.
        /// </summary>
        string zgodnoscZalacznik;


        /// <summary>
        /// Always selects the złoty variant, with the same values as the "zl" branch of the other
        /// constructor, and leaves jednostkaSprawozdania unset.
        /// </summary>
        public JednostkaOPWriter(string xlsxPath)
        {
            this.xlsxPath = xlsxPath;
            this.tns = JednostkaOPWZlotych;
            this.rootName = "JednostkaOp";
            this.kodSprawozdania = "SprFinOpWZlotych";
            this.kodSystemowy = "SFJOPZ (1)";
            // xsi:schemaLocation expects a namespace, a space, then the schema address, so tns
            // comes first.
            this.schemaLocation = this.tns + " https://www.mf.gov.pl/documents/764034/6464789/JednostkaOpWZlotych%281%29_v1-0.xsd";
        }

        public JednostkaOPWriter(string xlsxPath, string jednostkaSprawozdania)
        {
            this.xlsxPath = xlsxPath;
            this.jednostkaSprawozdania = jednostkaSprawozdania;
            // Only the exact string "zl" selects złoty; any other value, such as "tys", "ZL" or
            // null, yields root JednostkaOpWTys and code SprFinOpWTysiacach.
            if (this.jednostkaSprawozdania == "zl")
            {
                this.tns = JednostkaOPWZlotych;
                this.rootName = "JednostkaOp";
                this.kodSprawozdania = "SprFinOpWZlotych";
                this.kodSystemowy = "SFJOPZ (1)";
                this.schemaLocation = this.tns + " https://www.mf.gov.pl/documents/764034/6464789/JednostkaOpWZlotych%281%29_v1-0.xsd";
            }
            else
            {
                this.tns = JednostkaOPWTysiacach;
                this.rootName = "JednostkaOpWTys";
                this.kodSprawozdania = "SprFinOpWTysiacach";
                this.kodSystemowy = "SFJOPT (1)";
                this.schemaLocation = this.tns + " https://www.mf.gov.pl/documents/764034/6464789/JednostkaOpWTysiacach%281%29_v1-0.xsd";
            }

        }

        override internal bool Write()
        {
            // If the workbook cannot be opened, a message box is shown and the method returns
            // false once it is dismissed with OK.
            try
            {
                excelPackage = new ExcelPackage(new System.IO.FileInfo(xlsxPath));
            }
            catch
            {
                if (MessageBox.Show("Problem z odczytem pliku .xlsx (Excel).", "Błąd", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    return false;
                }
            }

            // The section methods read sheets through excelWorkBook, so it must be set before the
            // XML is written.
            excelWorkBook = excelPackage.Workbook;
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(this.xmlTempPath, settings))
            {
                writer.WriteStartDocument();
                // The root element lives in the variant's namespace; the xmlns attributes below
                // bind prefixes, and tns is bound under the explicit prefix "tns" as well.
                writer.WriteStartElement(this.rootName, this.tns);
                writer.WriteAttributeString("xmlns", "etd", null, DefinicjeTypy);
                writer.WriteAttributeString("xmlns", "dtsf", null, DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteAttributeString("xmlns", "jop", null, JednostkaOPStruktury);
                writer.WriteAttributeString("xmlns", "jin", null, JednostkaInnaStruktury);
                writer.WriteAttributeString("xmlns", "tns", null, tns);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString(@"xsi", "schemaLocation", null, this.schemaLocation);

                // Call order fixes the order of the sections inside the root element; each later
                // call passes bladDanych by ref so it can set the shared error flag.
                getWprowadzenie(writer);
                getBilans(writer, ref this.bladDanych);
                getRZiS(writer, ref this.bladDanych);
                getZmianyWKapitale(writer, ref this.bladDanych,"Zestawienie zmian w kapitale");
                getPrzeplywy(writer, ref this.bladDanych,"Rachunek przepływów");
                getDodInfo(writer, ref this.bladDanych);
                writer.WriteEndElement();
            }
            // The workbook is saved before the error check, so edits such as the removed sheet
            // protection persist even when Write returns false.
            excelPackage.Save();
            saveErrorMessage(xlsxPath, globalErrorMessage);
            if(this.bladDanych == true)
            {
                MessageBox.Show("W pliku .xlsx (Excel) są błędy. Aby wygenerować e-Sprawozdanie należy je poprawić.\n", "Błędne dane");
                return false;
            }
            else
            {
                return true;
            }
        }

        #region getWprowadzenie
        public void getWprowadzenie(XmlWriter writer)
        {
            // Sheet lookup combines the index 1 with the name "Wprowadzenie" through the base
            // getWorkSheet.
            ExcelWorksheet workSheet = getWorkSheet(excelWorkBook, 1, "Wprowadzenie");
            
            // Unprotecting lets the base checks write to the sheet; Save in Write keeps this
            // change.
            workSheet.Protection.IsProtected = false;
            this.poprawnyArkusz(workSheet,this.kodSprawozdania);
            // Must run before getWprowadzenieWspolne, which receives the value.
            this.zgodnoscZalacznik = this.sprawdzWersjeZalacz(workSheet);
            this.getWprowadzenieWspolne(writer, workSheet, zgodnoscZalacznik);
            if (this.zgodnoscZalacznik == "zal6")
            {
                this.getWprowadzenieZal6(writer, workSheet);
            }
            else
            {
                this.getWprowadzenieZal6(writer, workSheet);
            }
        }
        /// <summary>
        /// Returns the text of cell A2, or null when the cell or its value is missing.
        /// </summary>
        private string sprawdzWersjeZalacz(ExcelWorksheet excelWorkSheet)
        {
            var cell = excelWorkSheet.Cells["A2"];
            if (cell == null)
            {
                return null;
            }
            var cellValue = cell.Value;
            if(cellValue == null)
            {
                return null;
            }
            return cellValue.ToString();

        }
  
        #endregion
    }
}
