/*
 * Validates an XML report against XSD schemas loaded from embedded resources, and opens the
 * related Excel workbook, which is saved when validation fails. The constructor builds one
 * XmlReaderSettings holding the report's schema and a handler that appends warning and error texts
 * and counts them. IsValid creates the reader; if that throws, it adds the dependency schemas and
 * tries again. It then checks that the workbook is not locked and calls the subclass's
 * ValidateXml, which pulls nodes through the reader so the handler fires. Whatever the outcome,
 * the reader is closed and Dispose is called.
 */
#region

using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using JPK.Helpers;
using OfficeOpenXml;

#endregion

namespace eSprawozdania.Xml.Validators
{
    public abstract class Validator : JPK.Helpers.ExcelHelper
    {
        /// <summary>
        /// Error texts joined with newlines. Any non-empty value makes the subclasses report
        /// failure.
        /// </summary>
        internal string validationErrorMessage;
        /// <summary>
        /// Warning texts, separated by blank lines. They are never checked when deciding the
        /// result.
        /// </summary>
        internal string validationWarningMessage;
        /// <summary>
        /// Counts warnings and errors together. Subclasses stop reading when it reaches
        /// linesToValidation.
        /// </summary>
        internal int counter;
        protected string xlsxPath;

        protected XmlReader reader;
        internal XmlReaderSettings readerSettings;
        protected string decimalSeparator;

        /// <summary>
        /// Cap on reported issues: with the default of six, the read loop exits after the sixth
        /// event.
        /// </summary>
        internal int linesToValidation = 6;

        protected abstract bool ValidateXml();

        /// <summary>
        /// Passing a null namespace lets the schema set take the target namespace declared in the
        /// schema itself. Inline schemas are processed, and warnings go to the same handler as
        /// errors.
        /// </summary>
        internal Validator(JpkProperties JpkProp, string xlsxPath)
        {
            readerSettings = new XmlReaderSettings();
            readerSettings_AddSchema(null, JpkProp.XmlSchema);
            readerSettings.ValidationType = ValidationType.Schema;
            readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            readerSettings.ValidationEventHandler += validationEventHandler;

            validationErrorMessage = "";
            validationWarningMessage = "";
            this.xlsxPath = xlsxPath;
        }

        /// <summary>
        /// Returns false when the workbook is locked or ValidateXml fails. Exceptions from opening
        /// the workbook or from reading propagate after cleanup.
        /// </summary>
        public bool IsValid(string xmlPath)
        {
            try
            {
                reader = XmlReader.Create(xmlPath, readerSettings);
            }
            catch (Exception)
            {
                // If building the validating reader throws, the dependency schemas are added and
                // creation is retried once. A second failure is not caught.
                addLocalSchema();
                reader = XmlReader.Create(xmlPath, readerSettings);
            }

            var isValid = true;

            try
            {
                // The workbook must open exclusively. If it cannot, the user is told and
                // ValidateXml is not run.
                if (IsFileLocked(new FileInfo(xlsxPath)))
                {
                    var box = MessageBox.Show("Plik Excel otwarty jest w trybie do odczytu.", "Błąd danych.", MessageBoxButton.OK);
                    if (box == MessageBoxResult.OK)
                    {
                        isValid = false;
                    }
                }
                else
                {


                    excelPackage = new ExcelPackage(new FileInfo(xlsxPath));

                    excelWorkBook = excelPackage.Workbook;

                    if (!ValidateXml())
                    {
                        // The workbook is saved only when validation fails.
                        excelPackage.Save();
                        isValid = false;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs even when an exception escapes, so the XML file handle is always released
                // before Dispose.
                reader.Close();
                Dispose();
            }

            return isValid;
        }

        /// <summary>
        /// Tries an exclusive read-write open. Any IOException, including a missing file, counts as
        /// locked; other exception types propagate.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Registers the embedded type and code-list schemas that the report schemas depend on.
        /// Several share one namespace, which XmlSchemaSet accepts as separate schemas.
        /// </summary>
        private void addLocalSchema()
        {
            readerSettings_AddSchema("http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/", JPK.Helpers.SchemaPath.StrukturyDanych);
            readerSettings_AddSchema("http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/DefinicjeTypySprawozdaniaFinansowe/", JPK.Helpers.SchemaPath.StrukturyDanychSprFin);
            readerSettings_AddSchema("http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/BankStruktury", JPK.Helpers.SchemaPath.BankStrukturyDanychSprFin);
            readerSettings_AddSchema("http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/", JPK.Helpers.SchemaPath.ElementarneTypyDanych);
            readerSettings_AddSchema("http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/", JPK.Helpers.SchemaPath.KodyKrajow);
            readerSettings_AddSchema("http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/", JPK.Helpers.SchemaPath.KodyUrzedow);
            readerSettings_AddSchema("http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/02/01/eD/KodyPKD/", JPK.Helpers.SchemaPath.KodyPKD);
            readerSettings_AddSchema("http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaInnaStruktury", JPK.Helpers.SchemaPath.JednostkaInnaStruktury);
            readerSettings_AddSchema("http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaMalaStruktury", JPK.Helpers.SchemaPath.JednostkaMalaStruktury);
            readerSettings_AddSchema("http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/JednostkaOpStruktury", JPK.Helpers.SchemaPath.JednostkaOPStruktury);
            readerSettings_AddSchema("http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/ZakladUbezpieczenStruktury", JPK.Helpers.SchemaPath.ZakladUbezpieczenStruktury);
        }

        /// <summary>
        /// Reads the schema from a manifest resource of this assembly. A wrong resource name gives
        /// a null stream, and XmlReader.Create then throws.
        /// </summary>
        private void readerSettings_AddSchema(string targetNamespace, string schemaPath)
        {
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaPath))
            {
                using (var r = XmlReader.Create(s))
                {
                    readerSettings.Schemas.Add(targetNamespace, r);
                }
            }
        }

        /// <summary>
        /// Appends each message to the text for its severity and increments counter. For example,
        /// two errors "a" and "b" give "a\nb\n" and counter 2.
        /// </summary>
        private void validationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                validationWarningMessage = validationWarningMessage + e.Message + "\n\n";
                counter++;
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    validationErrorMessage = validationErrorMessage + e.Message + "\n";
                    counter++;
                }
            }
        }
    }
}
