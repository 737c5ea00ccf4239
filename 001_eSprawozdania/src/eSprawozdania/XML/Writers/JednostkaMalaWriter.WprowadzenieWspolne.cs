/*
 * Writes the opening part of a small-entity financial statement XML from fixed cells of one Excel
 * worksheet. It emits the Naglowek header, then opens the introduction element and fills P_1 with
 * the company's registration data and addresses. Each cell value goes through a JpkDate or
 * JpkString converter that receives a field label and the shared globalErrorMessage by ref. The
 * method leaves the introduction element and P_1 open, so the caller must write the remaining
 * content and close both.
 */
using System;
using OfficeOpenXml;
using eSprawozdania.Xml.Validators;
using System.Xml;
using System.Xml.Serialization;
using eSprawozdania.Models;
using JPK.Helpers;
using System.Xml.Schema;
using eSprawozdania.TypeConverter;
using System.Windows.Forms;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaMalaWriter : Writer
    {
        /// <summary>
        /// zgodnoscZalacznik chooses the introduction element name; any value other than "zal1"
        /// gives the JednostkaMala variant.
        /// </summary>
        public void getWprowadzenieWspolne(XmlWriter writer, ExcelWorksheet excelWorkSheet, string zgodnoscZalacznik)
        {


            //POCZĄTEK  NAGŁÓWEK

            string kodSchemyWprowadzenie = "1-0E";



            // Naglowek and the other elements started without a namespace argument take the
            // namespace in scope on the writer.
            writer.WriteStartElement("Naglowek");
            writer.WriteElementString("OkresOd", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B34"), "Data Od", false, ref globalErrorMessage));
            writer.WriteElementString("OkresDo", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B35"), "Data Do", false, ref globalErrorMessage));
            // An empty E21 cell gives today's date in yyyy-MM-dd form, so DataSporzadzenia is
            // always written.
            if (excelWorkSheet.GetRange("E21") == null)
            {

                writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe, DateTime.Now.ToString("yyyy-MM-dd"));
            }
            else
            {
                writer.WriteElementString("DataSporzadzenia", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("E21"), "Data sporządzenia", false, ref globalErrorMessage));
            }
            // kodSystemowy and kodSprawozdania are class fields, while wersjaSchemy uses the local
            // constant declared above.
            writer.WriteStartElement("KodSprawozdania", JednostkaMalaStruktury);
            writer.WriteAttributeString("kodSystemowy", kodSystemowy);
            writer.WriteAttributeString("wersjaSchemy", kodSchemyWprowadzenie);
            writer.WriteValue(kodSprawozdania);
            writer.WriteEndElement();
            // The statement variant is fixed at "1" here, not read from the sheet.
            writer.WriteElementString("WariantSprawozdania", JednostkaMalaStruktury, "1");
            // Closes Naglowek before the introduction starts, so the header and the introduction
            // are siblings.
            writer.WriteEndElement();

            // KONIEC NAGŁÓWEK

            // START WPROWADZENIE
            if (zgodnoscZalacznik == "zal1")
            {
                writer.WriteStartElement("WprowadzenieDoSprawozdaniaFinansowegoJednostkaInna");
            }
            else
            {
                writer.WriteStartElement("WprowadzenieDoSprawozdaniaFinansowegoJednostkaMala");
            }

            // START DaneEwidencyjne
            writer.WriteStartElement("P_1");
            // P_1A holds the company name and seat. P_1B holds the postal address.
            writer.WriteStartElement("P_1A");
            writer.WriteElementString("NazwaFirmy", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B8"), "Nazwa Firmy", true, ref globalErrorMessage));

            // The seat reads cells B17, B16, B15 and B13, which are read again for the P_1B
            // address, so both always carry the same region and town.
            writer.WriteStartElement("Siedziba", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("Wojewodztwo", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B17"), "Wojewodztwo", true, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B16"), "Powiat", true, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B15"), "Gmina", true, ref globalErrorMessage));
            writer.WriteElementString("Miejscowosc", DefinicjeTypySprawozdaniaFinansowe, JpkString.ToString(excelWorkSheet.GetRange("B13"), "Nazwa miejscowosci", true, ref globalErrorMessage));
            writer.WriteEndElement();

            // Closes P_1A. P_1 stays open so P_1B becomes its second child.
            writer.WriteEndElement();

            writer.WriteStartElement("P_1B");
            writer.WriteStartElement("Adres", DefinicjeTypySprawozdaniaFinansowe);

            // The address country is always "PL". A non-Polish location can only appear in the
            // optional block below.
            writer.WriteElementString("KodKraju", DefinicjeTypy, "PL");
            writer.WriteElementString("Wojewodztwo", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B17"), "Wojewodztwo", true, ref globalErrorMessage));
            writer.WriteElementString("Powiat", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B16"), "Powiat", true, ref globalErrorMessage));
            writer.WriteElementString("Gmina", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B15"), "Gmina", true, ref globalErrorMessage));
            // Street and premises number pass false to the converter, where the name, seat and
            // house-number fields pass true. The result is cast to string for this
            // WriteElementString overload with a trailing true.
            writer.WriteElementString("Ulica", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B9"), "Ulica", false, ref globalErrorMessage), true);
            writer.WriteElementString("NrDomu", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B10"), "Nr Budynku", true, ref globalErrorMessage));
            writer.WriteElementString("NrLokalu", DefinicjeTypy, (string)JpkString.ToString(excelWorkSheet.GetRange("B11"), "Nr Lokalu", false, ref globalErrorMessage), true);
            writer.WriteElementString("Miejscowosc", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B13"), "Nazwa miejscowosci", true, ref globalErrorMessage));
            writer.WriteElementString("KodPocztowy", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B12"), "Kod Pocztowy", true, ref globalErrorMessage));
            writer.WriteElementString("Poczta", DefinicjeTypy, JpkString.ToString(excelWorkSheet.GetRange("B14"), "Nazwa Urzędu pocztowego", true, ref globalErrorMessage));
            writer.WriteEndElement();

            // The foreign address is written if either the town (B23) or the country code (B24) is
            // filled. For example, if only B24 is set, the town is still converted with the true
            // flag and may add to globalErrorMessage.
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

            // Closes P_1B. P_1 and the introduction element remain open for the caller.
            writer.WriteEndElement();

        }
    }
}
