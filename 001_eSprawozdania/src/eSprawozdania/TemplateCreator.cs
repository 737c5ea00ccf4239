/*
 * Builds a report workbook from a template. It looks up the report data by its code and passes the
 * template path for the JpkType, with the target path, to Helper.CreateNewJPK. It then opens the
 * file at filePath and writes the entity's identity and address fields into column B of the
 * "Wprowadzenie" sheet, at rows that depend on the type. Finally it passes every worksheet to the
 * inherited CloseWorkSheet, saves, and can launch the result.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using JPK.Helpers;
using JPK.Models;
using OfficeOpenXml;

namespace eSprawozdania.Templates
{
    public class TemplateCreator : ExcelHelper
    {
        /// <summary>
        /// reportCode selects the ReportModel and type selects both the template and the row
        /// layout; openFile defaults to true, so the file is launched unless a caller passes false.
        /// </summary>
        internal void CreateNewFile(string reportCode, JpkType type, string filePath, bool openFile = true)
        {
            var reportsList = new ReportsList();
            ReportModel raport = reportsList.GetData(reportCode);
            // The file must exist at filePath before the ExcelPackage below opens it, so this call
            // has to come first.
            Helper.CreateNewJPK(JpkProp.Values[type].ExcelTempPath, filePath);
            using (var excelPackage = new ExcelPackage(new FileInfo(filePath)))
            {
                ExcelWorkbook excelWb = excelPackage.Workbook;
                var pomoc = new ExcelHelper();
                ExcelWorksheet worksheetIntro = pomoc.getWorkSheet(excelWb, 1, "Wprowadzenie");
                worksheetIntro.Protection.IsProtected = false;
                // Every JpkType value falls into exactly one branch below. Each branch writes
                // column 2 (B), with rows fixed by that type's template; for example, PelnaNazwa
                // goes to B8 for banks but to B17 for ZakladUbezpieczen.
                if (type == JpkType.BankWZlotych || type == JpkType.BankWZlotychDemo)
                {
                    worksheetIntro.Cells[8, 2 ].Value = raport.PelnaNazwa;
                    worksheetIntro.Cells[9, 2 ].Value = raport.Miejscowosc;
                    worksheetIntro.Cells[10, 2 ].Value = raport.Gmina;
                    worksheetIntro.Cells[11, 2 ].Value = raport.Powiat;
                    worksheetIntro.Cells[12, 2 ].Value = raport.Wojewodztwo;
                    worksheetIntro.Cells[13, 2 ].Value = raport.Sad;
                    worksheetIntro.Cells[14, 2 ].Value = raport.Zakres;
                }
                else if (type == JpkType.JednostkaInna || type == JpkType.JednostkaInnaWTysiacach || type == JpkType.JednostkaMala || type == JpkType.JednostkaMalaWTysiacach)
                {
                    worksheetIntro.Cells[8, 2].Value = raport.PelnaNazwa;
                    worksheetIntro.Cells[9, 2].Value = raport.NazwaUlicy;
                    worksheetIntro.Cells[10, 2].Value = raport.NrBudynku;
                    worksheetIntro.Cells[11, 2].Value = raport.NrLokalu;
                    worksheetIntro.Cells[12, 2].Value = raport.KodPocztowy;
                    worksheetIntro.Cells[13, 2].Value = raport.Miejscowosc;
                    worksheetIntro.Cells[14, 2].Value = raport.UrzadPocztowy;
                    worksheetIntro.Cells[15, 2].Value = raport.Gmina;
                    worksheetIntro.Cells[16, 2].Value = raport.Powiat;
                    worksheetIntro.Cells[17, 2].Value = raport.Wojewodztwo;
                    worksheetIntro.Cells[26, 2].Value = raport.KodPKD;
                    worksheetIntro.Cells[27, 2].Value = raport.NIP;
                    worksheetIntro.Cells[28, 2].Value = raport.KRS;
                }
                else if (type == JpkType.ZakladUbezpieczen)
                {
                    worksheetIntro.Cells[17, 2].Value = raport.PelnaNazwa;
                    worksheetIntro.Cells[18, 2].Value = raport.Miejscowosc;
                    worksheetIntro.Cells[19, 2].Value = raport.Gmina;
                    worksheetIntro.Cells[20, 2].Value = raport.Powiat;
                    worksheetIntro.Cells[21, 2].Value = raport.Wojewodztwo;
                    worksheetIntro.Cells[22, 2].Value = raport.Sad;
                    worksheetIntro.Cells[23, 2].Value = raport.JednostMacierz;
                }
           
                else if (type == JpkType.JednostkaOP || type == JpkType.JednostkaOPWTysiacach)
                {
                    worksheetIntro.Cells[8, 2].Value = raport.PelnaNazwa;
                    worksheetIntro.Cells[9, 2].Value = raport.NazwaUlicy;
                    worksheetIntro.Cells[10, 2].Value = raport.NrBudynku;
                    worksheetIntro.Cells[11, 2].Value = raport.NrLokalu;
                    worksheetIntro.Cells[12, 2].Value = raport.KodPocztowy;
                    worksheetIntro.Cells[13, 2].Value = raport.Miejscowosc;
                    worksheetIntro.Cells[14, 2].Value = raport.UrzadPocztowy;
                    worksheetIntro.Cells[15, 2].Value = raport.Gmina;
                    worksheetIntro.Cells[16, 2].Value = raport.Powiat;
                    worksheetIntro.Cells[17, 2].Value = raport.Wojewodztwo;
                    worksheetIntro.Cells[26, 2].Value = raport.NIP;
                    worksheetIntro.Cells[27, 2].Value = raport.KRS;
                }
                // Runs only after the cells are filled, so every sheet, including the intro sheet
                // just unprotected, goes through CloseWorkSheet before saving.
                foreach (ExcelWorksheet w in excelWb.Worksheets)
                {
                    CloseWorkSheet(w);
                }
                // Saving inside the using block writes the values back to filePath before the
                // package is disposed and before the file is launched.
                excelPackage.Save();
            }
            if (openFile)
            {
                // Process.Start is given the saved workbook's path, so the program associated with
                // the file type opens it.
                Process.Start(filePath);
            }
        }
    }
}
