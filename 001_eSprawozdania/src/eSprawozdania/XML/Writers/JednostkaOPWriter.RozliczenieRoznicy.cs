/*
 * Turns the rows of one Excel sheet into XML for the difference settlement section and writes
 * per-row error text back into the sheet. getRozliczenieRoznicy emits simple amount rows directly
 * and delegates three-row blocks to rozlRoznKwoty. JpkKwota conversions report problems through
 * the shared errorMessage field, and setError moves each message into errorTable and clears it.
 * The collected errors go to column I, and the sheet-level flag is passed on to bladDanych and
 * worksheetError. saveErrorMessage separately writes an error text into a workbook file on disk
 * and saves it.
 */
using System.IO;
using System.Xml;
using OfficeOpenXml;
using eSprawozdania;
using eSprawozdania.TypeConverter;
using JPK.Helpers;

namespace eSprawozdania.Xml.Writers
{
  public partial class JednostkaOPWriter : Writer
  {
    public void getRozliczenieRoznicy(XmlWriter writer, ref bool bladDanych, string nazwaArkusza)
    {
      bool mistakeOccured = false;
      var excelWorkSheet = getWorkSheet(excelWorkBook,8,nazwaArkusza);
      excelWorkSheet.Protection.IsProtected = false;
      var lastRow = getLastRowId(excelWorkSheet);
      // Because the range starts at A2, data index i is sheet row i+2. Column C (index 2) holds
      // element names, D (3) the type, G (6) the current year and H (7) the previous year.
      object[,] data = excelWorkSheet.GetRange("A2:H" + lastRow) as object[,]; //Dane zakładki "Rozliczenie różnicy" z arkusza EXCEL
      // Header row 0 gets no slot, so the table has lastRow-2 rows, matching I3:I{lastRow}.
      object [,] errorTable = new object [data.GetLength(0)-1,1];
      // Row 0 supplies the name of the enclosing section element.
      writer.WriteStartElement(data[0,2].ToString());
      for (int i = 1; i < data.GetLength(0); i++)
      {
        if (data[i,3]?.ToString() == "dtsf:TKwotaOkres")
        {
          writer.WriteStartElement(data[i,2].ToString(),DefinicjeTypySprawozdaniaFinansowe);  
          writer.WriteElementString("RB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i,6],"Rok bieżący",true,jednostkaSprawozdania, ref errorMessage));
          writer.WriteElementString("RP", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[i,7],false,jednostkaSprawozdania, ref errorMessage),true);
          writer.WriteEndElement();
          setError(excelWorkSheet, errorTable, i, ref errorMessage, ref mistakeOccured);
        }
        else if(data[i,3]?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej" ||
          data[i,3]?.ToString() == "dtsf:TPozycjaInformacjiDodatkowej2")
        {
          writer.WriteStartElement(data[i,2].ToString(),DefinicjeTypySprawozdaniaFinansowe);
          writer.WriteStartElement("Kwota",DefinicjeTypySprawozdaniaFinansowe);
          writer.WriteStartElement("RB",DefinicjeTypySprawozdaniaFinansowe);
          rozlRoznKwoty(writer, excelWorkSheet, data, errorTable, "RB",i,6, ref mistakeOccured);
          writer.WriteEndElement();
          // The RP block is written only when at least one of the three rows has a column H value.
          if (wystepujaWartosci(data, i, 7))
          {
            writer.WriteStartElement("RP",DefinicjeTypySprawozdaniaFinansowe);
            rozlRoznKwoty(writer, excelWorkSheet, data, errorTable, "RP",i ,7, ref mistakeOccured);
            writer.WriteEndElement();
          }
          writer.WriteEndElement();
          writer.WriteEndElement();
          // Together with the loop increment, this skips the two rows already used as KwotaB and
          // KwotaC. For example, i=5 consumes rows 5 to 7 and the next pass uses i=8.
          i += 2;
        }
      }
      writer.WriteEndElement();
      excelWorkSheet.SetRangeValue("I3:I" + lastRow, errorTable);
      excelWorkSheet.RangeWrape("I3:I" + lastRow, false);
      CloseWorkSheet(excelWorkSheet); 
      // This only ever sets the caller's flag, so a true value from earlier sheets is kept.
      if (mistakeOccured) bladDanych = true;
    
      worksheetError(mistakeOccured, nazwaArkusza,ref globalErrorMessage);
    }
    
    /// <summary>
    /// Reads rows row, row+1 and row+2 of one column as KwotaA, KwotaB and KwotaC. Only the first
    /// call gets a field label and passes true.
    /// </summary>
    private void rozlRoznKwoty(XmlWriter writer, ExcelWorksheet excelWorkSheet, object[,] data, object[,] errorTable, string rok, int row, int col, ref bool bladDanych)
    {
      var nazwaPola = "";
      if(rok == "RB")
      {
        nazwaPola = "Rok bieżący (Wartość łączna)";
      }
      else
      {
        nazwaPola = "Rok poprzedni (Wartość łączna)";
      }
      writer.WriteElementString("KwotaA", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[row, col], nazwaPola, true,jednostkaSprawozdania, ref errorMessage));
      // setError runs after each conversion so every message lands on its own row and is cleared
      // before the next one.
      setError(excelWorkSheet,errorTable,row ,ref errorMessage, ref bladDanych);
      writer.WriteElementString("KwotaB", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[row + 1, col], false,jednostkaSprawozdania, ref errorMessage),true);
      setError(excelWorkSheet,errorTable,row+1 ,ref errorMessage, ref bladDanych);
      writer.WriteElementString("KwotaC", DefinicjeTypySprawozdaniaFinansowe, JpkKwota.ToString(data[row + 2, col], false,jednostkaSprawozdania, ref errorMessage),true);
      setError(excelWorkSheet,errorTable,row+2 ,ref errorMessage, ref bladDanych);
    }

    /// <summary>
    /// Resets errorMessage, so a message that is not routed through here would leak into the next
    /// row.
    /// </summary>
    private void setError(ExcelWorksheet excelWorkSheet,object[,] errorTable, int i, ref string errorMessage, ref bool bladDanych)
    {
      SetErrorColumn(excelWorkSheet,errorTable,i,errorMessage);
      if (errorMessage != "") bladDanych = true;
      errorMessage = "";
    }

    private bool wystepujaWartosci(object[,] data, int i, int j)
    {
      var wystepuje = false;
      // Scans exactly three rows starting at i, the same block that rozlRoznKwoty reads.
      for(var k = i; k < (i+3); k++)
      {
        if(data[k,j] != null)
        {
          wystepuje = true;
        }
      }
      if(wystepuje)
      {
        return true;
      }
      return false;
    }

    private void saveErrorMessage(string filePath, string error)
    {
      using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(filePath)))
      {
        ExcelWorkbook wb = excelPackage.Workbook;
        var excelHelper = new ExcelHelper();
        ExcelWorksheet ws;
        // Opens the "Wprowadzenie" sheet and writes the message into cell E18 (row 18, column 5).
        ws = excelHelper.getWorkSheet(wb, 1, "Wprowadzenie");
        ws.Protection.IsProtected = false;
        ws.Cells[18, 5].Value = error;
        ws.Cells[18, 5].Style.WrapText = true;
        // Every sheet goes through CloseWorkSheet before the package is saved.
        foreach (ExcelWorksheet worksheet in wb.Worksheets)
        { 
          CloseWorkSheet(worksheet);
        }
        excelPackage.Save();
      }
    }

  }
}
