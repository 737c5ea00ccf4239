/*
 * Reads the "Wprowadzenie" worksheet of the workbook and writes the report header (Naglowek) and
 * the WprowadzenieDoSprawozdaniaFinansowego element to an XmlWriter, one spreadsheet cell at a
 * time. Each cell goes through a JpkDate, JpkString or JpkBool converter together with a label and
 * a required flag, and every call shares globalErrorMessage by reference. The nesting comes only
 * from paired WriteStartElement and WriteEndElement calls, so adding or moving an element means
 * keeping those pairs balanced. Several sections are written only when a trigger cell is non-null.
 * The method throws NipException when the NIP cell is not covered by the licensed report keys.
 */
using Microsoft.CSharp.RuntimeBinder;
using OfficeOpenXml;
using System;
using System.Linq;
using System.Xml;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaInnaWriter : Writer
    {
        /// <summary>
        /// Writes two sibling elements, Naglowek and then WprowadzenieDoSprawozdaniaFinansowego, so
        /// it must be called while their parent element is open. It reads the fields excelWorkBook,
        /// kodSprawozdania, kodSystemowy and the namespace fields. When it finishes,
        /// globalErrorMessage holds whatever the converters left there.
        /// </summary>
        public void getWprowadzenie(XmlWriter writer)
        {
            // Looks up the sheet by index 1 and by the name "Wprowadzenie", and gives it to
            // poprawnyArkusz along with kodSprawozdania before anything is read.
            ExcelWorksheet excelWorkSheet = getWorkSheet(excelWorkBook, 1, "Wprowadzenie");

            excelWorkSheet.Protection.IsProtected = false;
            poprawnyArkusz(excelWorkSheet, kodSprawozdania);

            writer.WriteStartElement("Naglowek");

            // The header period reuses B34 and B35 with required set to false. The same cells are
            // read again for P_3 with required set to true.
            writer.WriteElementString("OkresOd", DefinicjeTypySprawozdaniaFinansowe, TypeConverter.JpkDate.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B34"), "Data Od", false, ref globalErrorMessage));
            writer.WriteElementString("OkresDo", DefinicjeTypySprawozdaniaFinansowe, TypeConverter.JpkDate.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B35"), "Data Do", false, ref globalErrorMessage));

            // When E19 is empty, the preparation date becomes the current local date in yyyy-MM-dd
            // form. Otherwise E19 goes through the date converter as an optional value.
            if (JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E19") == null)
            {
                writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe, DateTime.Now.ToString("yyyy-MM-dd"));
            }
            else
            {
                writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe,
                       TypeConverter.JpkDate.ToString(
                       JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E19"), "Data sporządzenia", false, ref globalErrorMessage));
            }

            // KodSprawozdania lives in the JednostkaInnaStruktury namespace. Its schema version
            // "1-0E" and the WariantSprawozdania value "1" are fixed here, not read from the
            // sheet.
            writer.WriteStartElement("KodSprawozdania", JednostkaInnaStruktury);
            writer.WriteAttributeString("kodSystemowy", kodSystemowy);
            writer.WriteAttributeString("wersjaSchemy", "1-0E");
            writer.WriteValue(kodSprawozdania);
            writer.WriteEndElement();
            writer.WriteElementString("WariantSprawozdania", JednostkaInnaStruktury, "1");
            // Closes Naglowek, so everything after this is written outside the header.
            writer.WriteEndElement();

            #region Wprowadzenie do sprawozdania
            writer.WriteStartElement("WprowadzenieDoSprawozdaniaFinansowego");

            // P_1 wraps P_1A through P_1D and stays open until after the NIP/KRS element.
            writer.WriteStartElement("P_1");

            writer.WriteStartElement("P_1A");
            writer.WriteElementString("NazwaFirmy", DefinicjeTypySprawozdaniaFinansowe,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B8"), "Nazwa Firmy", true, ref globalErrorMessage));
            // Siedziba reads B13 and B15–B17 as required. The P_1B address reads the same cells
            // again as optional, so a missing value is reported under the Siedziba labels.
            writer.WriteStartElement("Siedziba", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("Wojewodztwo", DefinicjeTypySprawozdaniaFinansowe,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B17"), "Wojewodztwo", true, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypySprawozdaniaFinansowe,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B16"), "Powiat", true, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypySprawozdaniaFinansowe,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B15"), "Gmina", true, ref globalErrorMessage));
            writer.WriteElementString("Miejscowosc", DefinicjeTypySprawozdaniaFinansowe,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B13"), "Nazwa miejscowosci", true, ref globalErrorMessage));
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("P_1B");
            // The domestic address always gets country code "PL". Its children use the
            // DefinicjeTypy namespace, while Siedziba uses DefinicjeTypySprawozdaniaFinansowe.
            writer.WriteStartElement("Adres", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("KodKraju", DefinicjeTypy, "PL");
            writer.WriteElementString("Wojewodztwo", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B17"), "Wojewodztwo", false, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B16"), "Powiat", false, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B15"), "Gmina", false, ref globalErrorMessage));

            // Ulica and NrLokalu are optional and go through the WriteElementString overload that
            // takes an extra true argument. NrDomu, KodPocztowy and Poczta are required.
            writer.WriteElementString("Ulica", DefinicjeTypy,
                 (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B9"), "Ulica", false, ref globalErrorMessage), true);
            writer.WriteElementString("NrDomu", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B10"), "Nr Budynku", true, ref globalErrorMessage));
            writer.WriteElementString("NrLokalu", DefinicjeTypy,
               (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B11"), "Nr Lokalu", false, ref globalErrorMessage), true);
            writer.WriteElementString("Miejscowosc", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B13"), "Nazwa miejscowosci", false, ref globalErrorMessage));
            writer.WriteElementString("KodPocztowy", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B12"), "Kod Pocztowy", true, ref globalErrorMessage));
            writer.WriteElementString("Poczta", DefinicjeTypy,
               TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B14"), "Nazwa Urzędu pocztowego", true, ref globalErrorMessage));

            writer.WriteEndElement();

            // The foreign address is written only when B23 (town) or B24 (country code) has a
            // value. In that case both are required, and B19–B22 stay optional.
            if (JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B23") != null
                || JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B24") != null)
            {
                writer.WriteStartElement("AdresPrzedsiebiorcyZagranicznego", DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteElementString("KodKraju", DefinicjeTypy,
                   TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B24"), "Kod Kraju", true, ref globalErrorMessage));
                writer.WriteElementString("KodPocztowy", DefinicjeTypy,
                   (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B22"), "Kod Pocztowy", false, ref globalErrorMessage), true);
                writer.WriteElementString("Miejscowosc", DefinicjeTypy,
                   TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B23"), "Nazwa miejscowosci", true, ref globalErrorMessage));
                writer.WriteElementString("Ulica", DefinicjeTypy,
                   (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B19"), "Ulica", false, ref globalErrorMessage), true);
                writer.WriteElementString("NrDomu", DefinicjeTypy,
                   (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B20"), "Nr Domu", false, ref globalErrorMessage), true);
                writer.WriteElementString("NrLokalu", DefinicjeTypy,
                   (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B21"), "Nr Lokalu", false, ref globalErrorMessage), true);
                writer.WriteEndElement();
            }

            // Closes P_1B; the foreign address, when present, ends up inside it after Adres.
            writer.WriteEndElement();

            writer.WriteStartElement("P_1C");
            // B26 holds PKD codes separated by commas. Each piece becomes its own KodPKD with
            // every space removed, so "A1, B 2" gives "A1" and "B2". An empty cell leaves P_1C
            // with no children.
            dynamic result = TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B26"), "Kod PKD", true, ref globalErrorMessage);
            string[] pkdCodes = result?.Split(',');
            foreach (var item in pkdCodes ?? Enumerable.Empty<string>())
            {
                writer.WriteStartElement("KodPKD", DefinicjeTypySprawozdaniaFinansowe);
                writer.WriteValue(item.Replace(" ", ""));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("P_1D");
            
            if (JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B27") != null)
            {
                // The check runs only when B27 has a value. That value must appear as a substring
                // of at least one key in AppConfig.Client.ReportsList, otherwise NipException
                // stops the method before P_1D gets any content.
                if (!AppConfig.Client.ReportsList.Keys.Any(k => k.Contains(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B27").ToString())))
                {
                    throw new JPK.Models.NipException("Użyty NIP nie został objęty licencją.");
                }
            }

            // NIP (B27) and KRS (B28) are both read as optional and handed together to one
            // WriteElementString overload. That overload also gets the namespace, a true flag and
            // globalErrorMessage.
            writer.WriteElementString("NIP", (string)TypeConverter.JpkString.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B27"), "NIP", false, ref globalErrorMessage), "KRS", (string)TypeConverter.JpkString.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B28"), "KRS", false, ref globalErrorMessage), DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
            
            writer.WriteEndElement();
            // Closes P_1. The P_2 and P_3 that follow are its siblings inside
            // WprowadzenieDoSprawozdaniaFinansowego.
            writer.WriteEndElement();
            #endregion

            #region Przypadek szczególny - WprowadzenieDoSprawozdaniaFinansowego - P_2, P_3

            // P_2 is written only when B30 is set. Its DataOd is then required, while DataDo (B31)
            // and DataDoOpis (B32) are optional and passed as a pair to the same kind of overload
            // as NIP/KRS.
            if (JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B30") != null)
            {
                writer.WriteStartElement("P_2");
                writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe,
                   TypeConverter.JpkDate.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B30"), "Data Od", true, ref globalErrorMessage));
                writer.WriteElementString("DataDo",
                   (string)TypeConverter.JpkDate.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B31"), "Data Do", false, ref globalErrorMessage),
                   "DataDoOpis",
                   (string)TypeConverter.JpkString.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B32"), "Data Do Opis", false, ref globalErrorMessage),
                   DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
                writer.WriteEndElement();
            }

            // P_3 is always written from B34 and B35, here with required set to true, unlike the
            // header period.
            writer.WriteStartElement("P_3");
            writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe,
                TypeConverter.JpkDate.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B34"), "Data Od", true, ref globalErrorMessage));
            writer.WriteElementString("DataDo", DefinicjeTypySprawozdaniaFinansowe,
                TypeConverter.JpkDate.ToString(JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B35"), "Data Do", true, ref globalErrorMessage));
            writer.WriteEndElement();

            #endregion

            // P_4, P_5A and P_5B are required flags from B37, E4 and E5 through JpkBool. P_5C (E6)
            // is optional text.
            writer.WriteElementString("P_4", TypeConverter.JpkBool.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "B37"), "Czy dane łączne", true, ref globalErrorMessage));
            writer.WriteStartElement("P_5");
            writer.WriteElementString("P_5A", TypeConverter.JpkBool.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E4"), "P_5A", true, ref globalErrorMessage));
            writer.WriteElementString("P_5B", TypeConverter.JpkBool.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E5"), "P_5B", true, ref globalErrorMessage));
            writer.WriteElementString("P_5C", (string)TypeConverter.JpkString.ToString(
                   JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E6"), "P_5C", false, ref globalErrorMessage), true);
            writer.WriteEndElement();

            // P_6 is written only when E8 is set, and then its text in E9 is required.
            if (JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E8") != null)
            {
                writer.WriteStartElement("P_6");
                writer.WriteElementString("P_6A", TypeConverter.JpkBool.ToString(
                       JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E8"), "P_6A", true, ref globalErrorMessage));
                writer.WriteElementString("P_6B", TypeConverter.JpkString.ToString(
                       JPK.Helpers.ExcelWorksheetExtension.GetRange(excelWorkSheet, "E9"), "P_6B", true, ref globalErrorMessage));
                writer.WriteEndElement();
            }
            // Each P_7 part comes from its own cell, E11, E13, E15 and E17, two rows apart, and
            // its output element is named by the last argument to dlugiePola.
            writer.WriteStartElement("P_7");
            dlugiePola(writer, excelWorkSheet, "E11", "P_7A");
            dlugiePola(writer, excelWorkSheet, "E13", "P_7B");
            dlugiePola(writer, excelWorkSheet, "E15", "P_7C");
            dlugiePola(writer, excelWorkSheet, "E17", "P_7D");
            writer.WriteEndElement();

            // Closes WprowadzenieDoSprawozdaniaFinansowego.
            writer.WriteEndElement();

            // The worksheet is closed before the error check, so the check depends only on the
            // accumulated message.
            CloseWorkSheet(excelWorkSheet);

            // bladDanych is only ever set to true here, never reset. A message left from an
            // earlier call therefore also marks this run as having bad data.
            if (!(globalErrorMessage is null))
            {
                bladDanych = true;
            }
        }
    }
}
