/*
 * Writes the shared opening of a financial-statement XML document from fixed cells of an Excel
 * worksheet: a header with the reporting period, preparation date and report code, then the
 * entity's name, seat and address inside the introduction section. Each cell value passes through
 * JpkDate or JpkString with a label, a boolean and the class's globalErrorMessage by ref, so
 * conversion messages gather in one shared field while writing continues. On return the writer is
 * still inside P_1 and the introduction element, so the caller must write what follows and close
 * both.
 */
using eSprawozdania.TypeConverter;
using JPK.Helpers;
using System;
using System.Windows;
using System.Xml;
using OfficeOpenXml;
using System.Windows.Controls;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaOPWriter : Writer
    {
        /// <summary>
        /// The zgodnoscZalacznik argument chooses the introduction element's name: only the exact
        /// string "zal6" gives WprowadzenieDoSprawozdaniaFinansowegoJednostkaOp, and any other
        /// value, null included, gives WprowadzenieDoSprawozdaniaFinansowegoJednostkaInna.
        /// </summary>
        public void getWprowadzenieWspolne(XmlWriter writer, ExcelWorksheet excelWorkSheet, string zgodnoscZalacznik)
        {
            // Written below as the wersjaSchemy attribute of KodSprawozdania.
            string SchemaVersion = "1-0E";

            #region Naglowek



            // No namespace is passed, so Naglowek takes whatever default namespace the writer has
            // in scope at this point.
            writer.WriteStartElement("Naglowek");

            // B34 and B35 hold the period bounds; both are read with the boolean set to false.
            writer.WriteElementString("OkresOd", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B34"), "Data Od", false, ref globalErrorMessage));
            writer.WriteElementString("OkresDo", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B35"), "Data Do", false, ref globalErrorMessage));

            // A null E15 falls back to the local current date, formatted as four-digit year, month
            // and day joined by hyphens; otherwise the cell goes through JpkDate like the period
            // dates.
            if (excelWorkSheet.GetRange("E15") == null)
            {
                writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe, DateTime.Now.ToString("yyyy-MM-dd"));
            }
            else { writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("E15"), "Data sporządzenia", false, ref globalErrorMessage)); }

            // Both attributes must be written before WriteValue, because XmlWriter accepts no
            // attributes once element content has started.
            writer.WriteStartElement("KodSprawozdania", JednostkaOPStruktury);
            writer.WriteAttributeString("kodSystemowy", kodSystemowy);
            writer.WriteAttributeString("wersjaSchemy", SchemaVersion);
            writer.WriteValue(kodSprawozdania);
            writer.WriteEndElement();
           
            // The variant is always the constant "1", whatever the worksheet holds.
            writer.WriteElementString("WariantSprawozdania", JednostkaOPStruktury, "1");
           

            // Closes Naglowek; everything after this is a sibling of the header.
            writer.WriteEndElement();

            #endregion

            #region WprowadzenieDoSprawozdaniaFinansowegoJednostkaOp
            if (zgodnoscZalacznik == "zal6")
            {
                writer.WriteStartElement("WprowadzenieDoSprawozdaniaFinansowegoJednostkaOp");
            }
            else
            {
                writer.WriteStartElement("WprowadzenieDoSprawozdaniaFinansowegoJednostkaInna");

            }
            #region P_1
            #region P_1A
            writer.WriteStartElement("P_1");
            writer.WriteStartElement("P_1A");
            // The seat reads the same cells as the address below (B13, B15–B17), so each value is
            // written twice, here under DefinicjeTypySprawozdaniaFinansowe with the boolean true,
            // and in Adres under DefinicjeTypy with false.
            writer.WriteElementString("NazwaFirmy", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B8"), "Nazwa Firmy", true, ref globalErrorMessage));
            writer.WriteStartElement("Siedziba", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("Wojewodztwo", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B17"), "Wojewodztwo", true, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B16"), "Powiat", true, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B15"), "Gmina", true, ref globalErrorMessage));
            writer.WriteElementString("Miejscowosc", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B13"), "Nazwa miejscowosci", true, ref globalErrorMessage));
            // The first end closes Siedziba, the second closes P_1A.
            writer.WriteEndElement();
            writer.WriteEndElement();
            #endregion
            #region P_1B
            writer.WriteStartElement("P_1B");
            writer.WriteStartElement("Adres", DefinicjeTypySprawozdaniaFinansowe);
            // The domestic address always gets country code PL; no cell is read for it.
            writer.WriteElementString("KodKraju", DefinicjeTypy, "PL");
            writer.WriteElementString("Wojewodztwo", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B17"), "Wojewodztwo", false, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B16"), "Powiat", false, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B15"), "Gmina", false, ref globalErrorMessage));
            // Ulica and NrLokalu use the overload with an explicit string cast and a trailing
            // true, unlike NrDomu on the next line.
            writer.WriteElementString("Ulica", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B9"), "Ulica", false, ref globalErrorMessage), true);
            writer.WriteElementString("NrDomu", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B10"), "Nr Budynku", true, ref globalErrorMessage));
            writer.WriteElementString("NrLokalu", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B11"), "Nr Lokalu", false, ref globalErrorMessage), true);
            writer.WriteElementString("Miejscowosc", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B13"), "Nazwa miejscowosci", false, ref globalErrorMessage));
            writer.WriteElementString("KodPocztowy", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B12"), "Kod Pocztowy", true, ref globalErrorMessage));
            writer.WriteElementString("Poczta", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B14"), "Nazwa Urzędu pocztowego", true, ref globalErrorMessage));
            writer.WriteEndElement();
            // The foreign address block appears only when B23 (town) or B24 (country) is non-null;
            // filling only B19–B22 writes nothing for them.
            if (excelWorkSheet.GetRange("B23") != null || excelWorkSheet.GetRange("B24") != null)
            {
                writer.WriteStartElement("AdresPrzedsiebiorcyZagranicznego", DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteElementString("KodKraju", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B24"), "Kod Kraju", true, ref globalErrorMessage));
                writer.WriteElementString("KodPocztowy", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B22"), "Kod Pocztowy", false, ref globalErrorMessage), true);
                writer.WriteElementString("Miejscowosc", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B23"), "Nazwa miejscowosci", true, ref globalErrorMessage));
                writer.WriteElementString("Ulica", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B19"), "Ulica", false, ref globalErrorMessage), true);
                writer.WriteElementString("NrDomu", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B20"), "Nr Domu", false, ref globalErrorMessage), true);
                writer.WriteElementString("NrLokalu", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B21"), "Nr Lokalu", false, ref globalErrorMessage), true);
                writer.WriteEndElement();
            }


            #endregion
            // Closes P_1B, leaving P_1 and the introduction element open for the caller.
            writer.WriteEndElement();
            #endregion

            #endregion
        }
    }
}
