using System;
using System.IO;
using System.Reflection;
using System.Xml;
using eSprawozdania.Templates;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using OfficeOpenXml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eSprawozdania.Tests
{
    // HOME (the program's Personal folder) is a new temporary folder for each run, set in the test project.
    internal static class ReportTestHelper
    {
        internal static string NewPath(string extension)
        {
            // A GUID name keeps every created file separate within and across runs.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        // Saves the entity data for the report type and creates a new workbook from its template, as the main window does.
        internal static string CreateFromTemplate(JpkType type, ReportModel entity)
        {
            // Entity data is saved before the template is created from it.
            new ReportsList().SaveData(entity);
            string path = NewPath(".xlsx");
            new TemplateCreator().CreateNewFile(entity.SprawozdanieKod, type, path, false);
            return path;
        }

        // Fills cells of a (protected) sheet as a user would: pairs of cell address and value.
        internal static void Fill(string xlsxPath, string sheet, params object[] cellsAndValues)
        {
            using (var package = new ExcelPackage(new FileInfo(xlsxPath)))
            {
                ExcelWorksheet ws = package.Workbook.Worksheets[sheet];
                // Arguments come in address/value pairs. An odd count throws on the last address.
                for (int i = 0; i < cellsAndValues.Length; i += 2)
                {
                    // A range such as "F3:G5" sets every cell in it, and a null value clears the
                    // cell.
                    ws.Cells[(string)cellsAndValues[i]].Value = cellsAndValues[i + 1];
                }
                package.Save();
            }
        }

        internal static object Cell(string xlsxPath, string sheet, string cell)
        {
            using (var package = new ExcelPackage(new FileInfo(xlsxPath)))
            {
                return package.Workbook.Worksheets[sheet].Cells[cell].Value;
            }
        }

        // Runs the writer's section methods as Write() does: workbook opened, XmlWriter on the writer's temp path, workbook saved.
        internal static string Write(Writer writer, string xlsxPath, Action<XmlWriter> steps)
        {
            // The package stays open while the sections run, so the error notes they put into the
            // sheets are saved at the end.
            writer.excelPackage = new ExcelPackage(new FileInfo(xlsxPath));
            writer.excelWorkBook = writer.excelPackage.Workbook;
            // Disposing the XmlWriter flushes the file before it is read back. The root element
            // comes from steps.
            using (XmlWriter xml = XmlWriter.Create(writer.GetXmlPath(), new XmlWriterSettings { Indent = true }))
            {
                xml.WriteStartDocument();
                steps(xml);
            }
            writer.excelPackage.Save();
            return File.ReadAllText(writer.GetXmlPath());
        }

        // Validates as Validator.IsValid does: the report's schema alone does not compile, then addLocalSchema completes the set.
        // Returns the validator's error messages ("" when valid).
        internal static string Validate(Validator validator, string xmlPath)
        {
            // The first pass must throw, proving the set is incomplete until addLocalSchema runs.
            Assert.ThrowsAny<Exception>(() => XmlReader.Create(xmlPath, validator.readerSettings).Dispose());
            typeof(Validator).GetMethod("addLocalSchema", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(validator, null);
            using (XmlReader reader = XmlReader.Create(xmlPath, validator.readerSettings))
            {
                while (reader.Read())
                {
                }
            }
            // Only the second, complete pass fills this message.
            return validator.validationErrorMessage;
        }
    }
}
