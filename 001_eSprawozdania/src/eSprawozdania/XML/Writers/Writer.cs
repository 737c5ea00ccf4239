/*
 * Base class for exporters that turn EPPlus worksheet data into an XML file at a per-instance
 * temporary path, plus XmlWriter extension overloads that write elements only when their values
 * are present. A subclass supplies Write(), ExportToXml runs it and returns its result, and
 * callers then use GetXmlPath or SaveXml to reach the file. Protected helpers accumulate error
 * text per row or per worksheet, and check whether a sheet has data from a given first row.
 */
using OfficeOpenXml;
using System;
using System.Xml;

namespace eSprawozdania.Xml.Writers
{
    public abstract class Writer : JPK.Helpers.ExcelHelper
    {
        protected string xlsxPath;

        /// <summary>
        /// The GUID gives each instance its own file name, so two exporters never share a temporary
        /// file; SaveXml copies from this path.
        /// </summary>
        protected string xmlTempPath;
        protected string decimalSeparator;
        protected string errorMessage;
        protected string globalErrorMessage;
        protected bool bladDanych;
        protected string jednostkaSprawozdania;

        protected XmlWriterSettings settings;

        /// <summary>
        /// Implemented by subclasses; whatever it returns is passed straight back by ExportToXml.
        /// </summary>
        internal abstract bool Write();


        public Writer()
        {
            // Path.GetTempPath ends with a directory separator, so plain concatenation yields a
            // valid full path.
            xmlTempPath = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".xml";
            errorMessage = "";
            settings = new XmlWriterSettings();
        }

        /// <summary>
        /// Returns Write's result; any exception from Write propagates unchanged, because the bare
        /// throw keeps the original stack trace.
        /// </summary>
        public bool ExportToXml(bool validateXml)
        {
            bool wyswietl = true;
            try
            {
                wyswietl = Write();

                bool error = false;
                if (validateXml)
                {
                    if (error)
                    {
                        if (System.Windows.MessageBox.Show("Plik JPK nie jest zgodny ze strukturą. Aby wygenerować plik JPK musisz poprawić dane.\n\n", "Błąd w danych", System.Windows.MessageBoxButton.OK) == System.Windows.MessageBoxResult.OK)
                        {
                            try
                            {
                                System.IO.File.Delete(xmlTempPath);
                            }
                            catch { }
                            return false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return wyswietl;


        }

        public string GetXmlPath()
        {
            return xmlTempPath;
        }

        public void SaveXml(string filePath)
        {
            try
            {
                // The overwrite flag replaces an existing target file; any failure is rethrown as
                // a new Exception carrying the original as its inner exception.
                System.IO.File.Copy(xmlTempPath, filePath, true);
            }
            catch (Exception e)
            {
                throw new Exception("Błąd zapisu pliku excel.", e);
            }
        }

        /// <summary>
        /// Only null suppresses the element; an empty string still produces an empty element.
        /// </summary>
        internal void XmlForest(XmlWriter writer, string name, string value, string ns = null)
        {
            if (value != null)
            {
                writer.WriteElementString(name, ns, value);
            }
        }

        /// <summary>
        /// i is a 1-based row number mapped to a 0-based table row, so i = 5 updates errorTable[4,
        /// 0]. Object plus string concatenates, so a null cell simply becomes the message.
        /// </summary>
        protected void SetErrorColumn(ExcelWorksheet excelWorkSheet, object[,] errorTable, int i, string errorMessage)
        {
            if (errorMessage != "")
            {
                errorTable[i - 1, 0] += errorMessage;
            }
        }

        /// <summary>
        /// Appends one line per failing worksheet to the caller's accumulated message; nothing
        /// changes when error is false.
        /// </summary>
        protected void worksheetError(bool error, string worksheetName, ref string errorMessage)
        {
            if (error)
            {
                errorMessage += "Błąd na zakladce " + worksheetName + "\n";
            }
        }

        /// <summary>
        /// Both checks must reach firstRowId. Example: firstRowId 3, last non-empty row 10, last
        /// non-zero row 2 gives false, so a sheet containing only zeros counts as unfilled.
        /// </summary>
        protected bool czyArkuszWypelnIgnorZera(ExcelWorksheet excelWorkSheet, int firstRowId, string kolumna1, string kolumna2)
        {
            var ostatniNiepustyWiersz = getLastNonEmptyRowId(excelWorkSheet, kolumna1, kolumna2);
            if (ostatniNiepustyWiersz < firstRowId) return false;
            var ostatniNiezerowyWiersz = getLastNonZeroRowId(excelWorkSheet, kolumna1);
            if (ostatniNiezerowyWiersz < firstRowId) return false;

            return true;
        }

        /// <summary>
        /// Same as the zero-ignoring check but without the non-zero test, so zero values count as
        /// data.
        /// </summary>
        protected bool czyArkuszWypelniony(ExcelWorksheet excelWorkSheet, int firstRowId, string kolumna1, string kolumna2)
        {
            var ostatniNiepustyWiersz = getLastNonEmptyRowId(excelWorkSheet, kolumna1, kolumna2);
            if (ostatniNiepustyWiersz < firstRowId) return false;
            return true;
        }
    }

    /// <summary>
    /// Overloads that add emptiness rules on top of XmlWriter.WriteElementString.
    /// </summary>
    internal static class XmlWriterExtensions
    {
        /// <summary>
        /// The condition reduces to "skip only when ifNotEmptyOnly is set and value is null or
        /// empty"; with the flag false, an empty element is written.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer, string localName, string value, bool ifNotEmptyOnly)
        {
            if ((ifNotEmptyOnly && !string.IsNullOrEmpty(value)) || !ifNotEmptyOnly)
            {
                writer.WriteElementString(localName, value);
            }
        }

        /// <summary>
        /// The pair is written together or not at all: with the flag set, one non-empty value
        /// causes both elements to be written, even an empty one.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer,
            string localName1, string value1,
            string localName2, string value2,
            bool ifAtLeastOneNotEmptyOnly)
        {
            if ((ifAtLeastOneNotEmptyOnly
                    && (
                        !string.IsNullOrEmpty(value1)
                        || !string.IsNullOrEmpty(value2)
                    )
               ) || !ifAtLeastOneNotEmptyOnly)
            {
                writer.WriteElementString(localName1, value1);
                writer.WriteElementString(localName2, value2);
            }
        }

        /// <summary>
        /// Three-element form of the all-or-nothing rule above.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer,
            string localName1, string value1,
            string localName2, string value2,
            string localName3, string value3,
            bool ifAtLeastOneNotEmptyOnly)
        {
            if ((ifAtLeastOneNotEmptyOnly
                    && (
                        !string.IsNullOrEmpty(value1)
                        || !string.IsNullOrEmpty(value2)
                        || !string.IsNullOrEmpty(value3)
                    )
               ) || !ifAtLeastOneNotEmptyOnly)
            {
                writer.WriteElementString(localName1, value1);
                writer.WriteElementString(localName2, value2);
                writer.WriteElementString(localName3, value3);
            }
        }

        /// <summary>
        /// Nothing is written when every value is empty; otherwise each value goes through the
        /// single-value overload with its own flag. Example: "A", then "" with isValue2NotEmptyOnly
        /// true, writes only the first element.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer,
            string localName1, string value1, bool isValue1NotEmptyOnly,
            string localName2, string value2, bool isValue2NotEmptyOnly)
        {
            if (
                        !string.IsNullOrEmpty(value1)
                        || !string.IsNullOrEmpty(value2)
                   )
            {
                writer.WriteElementString(localName1, value1, isValue1NotEmptyOnly);
                writer.WriteElementString(localName2, value2, isValue2NotEmptyOnly);
            }
        }

        /// <summary>
        /// Three-value form of the group gate above, with per-value flags.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer,
            string localName1, string value1, bool isValue1NotEmptyOnly,
            string localName2, string value2, bool isValue2NotEmptyOnly,
            string localName3, string value3, bool isValue3NotEmptyOnly)
        {
            if (
                        !string.IsNullOrEmpty(value1)
                        || !string.IsNullOrEmpty(value2)
                        || !string.IsNullOrEmpty(value3)
                   )
            {
                writer.WriteElementString(localName1, value1, isValue1NotEmptyOnly);
                writer.WriteElementString(localName2, value2, isValue2NotEmptyOnly);
                writer.WriteElementString(localName3, value3, isValue3NotEmptyOnly);
            }
        }

        /// <summary>
        /// Namespace-qualified form of the single-value rule.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer, string localName, string ns, string value, bool ifNotEmptyOnly)
        {
            if ((ifNotEmptyOnly && !string.IsNullOrEmpty(value)) || !ifNotEmptyOnly)
            {
                writer.WriteElementString(localName, ns, value);
            }
        }

        /// <summary>
        /// When choise is true, exactly one element is written, and value1 wins if both are filled.
        /// If both are empty, nothing is written and a message naming both elements is appended to
        /// globalErrorMessage. When choise is false, nothing is written and no message is added.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer,
            string localName1, string value1,
            string localName2, string value2,
            string ns, bool choise, ref string globalErrorMessage)
        {
            if (choise)
            {
                if (!string.IsNullOrEmpty(value1))
                {
                    writer.WriteElementString(localName1, ns, value1);
                    return;
                }

                if (!string.IsNullOrEmpty(value2))
                {
                    writer.WriteElementString(localName2, ns, value2);
                    return;
                }

                globalErrorMessage += "Należy uzupełnić pole " + localName1 + " lub " + localName2 + "\n";
            }
        }


    }

}
