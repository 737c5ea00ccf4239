/*
 * Builds the introductory XML section from fixed cells of one Excel worksheet in columns B and E,
 * writing elements P_1C through P_9 in a fixed order. Each cell goes through a Jpk converter that
 * receives globalErrorMessage by reference, so conversion problems are collected there and
 * inspected once at the end. A B27 NIP that matches no licensed key throws NipException. Because
 * the method closes two elements it never opens, the caller must open them first; the method also
 * closes the worksheet when it finishes.
 */
using System;
using System.Linq;
using System.Xml;
using eSprawozdania.TypeConverter;
using JPK.Helpers;
using JPK.Models;
using OfficeOpenXml;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaMalaWriter : Writer
    {
        public void getWprowadzenieZal1(XmlWriter writer, ExcelWorksheet excelWorkSheet)
        {
            writer.WriteStartElement("P_1C");

            // A cell such as "01.11.Z, 62.01.Z" splits into two codes; if the converter returns
            // null, the ?. leaves KodPKD null and the loop gets an empty sequence, so P_1C stays
            // empty.
            string[] KodPKD = JpkString.ToString(excelWorkSheet.GetRange("B26"), "Kod PKD", true, ref globalErrorMessage)
                                    ?.Split(',');
            foreach (string pkd in KodPKD ?? Enumerable.Empty<string>())
            {
                writer.WriteStartElement("KodPKD", DefinicjeTypySprawozdaniaFinansowe);
                // Spaces left by the comma split are removed, so " 62.01.Z" is written as
                // "62.01.Z".
                writer.WriteValue(pkd.Replace(" ", ""));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();


            writer.WriteStartElement("P_1D");
            // The raw B27 text only has to be a substring of one key in the client's report list;
            // an empty B27 cell skips the check.
            if (excelWorkSheet.GetRange("B27") != null
                && !AppConfig.Client.ReportsList.Keys.Any(k => k.Contains(excelWorkSheet.GetRange("B27").ToString())))
            {
                throw new NipException("Użyty NIP nie został objęty licencją.");
            }
            // NIP from B27 and KRS from B28 are both handed to the project's overload that takes
            // two names and two values, together with the shared error message.
            writer.WriteElementString("NIP", (string)JpkString.ToString(excelWorkSheet.GetRange("B27"), "NIP", false, ref globalErrorMessage),
                                                "KRS", (string)JpkString.ToString(excelWorkSheet.GetRange("B28"), "KRS", false, ref globalErrorMessage),
                                                DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
            writer.WriteEndElement();
            // This second end element closes an element the caller opened around this section.
            writer.WriteEndElement();

            // P_2 is written only when B30 holds a value; B31 and B32 use the same two-value
            // overload as NIP and KRS.
            if (excelWorkSheet.GetRange("B30") != null)
            {
                writer.WriteStartElement("P_2");
                writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe,
                                                    JpkDate.ToString(excelWorkSheet.GetRange("B30"), "Data Od", true, ref globalErrorMessage));
                writer.WriteElementString("DataDo",
                                                    (string)JpkDate.ToString(excelWorkSheet.GetRange("B31"), "Data Do", false, ref globalErrorMessage),
                                                    "DataDoOpis",
                                                    (string)JpkString.ToString(excelWorkSheet.GetRange("B32"), "Data Do Opis", false, ref globalErrorMessage),
                                                    DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("P_3");
            writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe,
                                                    JpkDate.ToString(excelWorkSheet.GetRange("B34"), "Data Od", true, ref globalErrorMessage));
            writer.WriteElementString("DataDo", DefinicjeTypySprawozdaniaFinansowe,
                                                    JpkDate.ToString(excelWorkSheet.GetRange("B35"), "Data Do", true, ref globalErrorMessage));
            writer.WriteEndElement();

            writer.WriteElementString("P_4", JpkBool.ToString(excelWorkSheet.GetRange("B37"), "Czy dane łączne", true, ref globalErrorMessage));
            writer.WriteStartElement("P_5");
            writer.WriteElementString("P_5A", JpkBool.ToString(excelWorkSheet.GetRange("E4"), "P_5A", true, ref globalErrorMessage));
            writer.WriteElementString("P_5B", JpkBool.ToString(excelWorkSheet.GetRange("E5"), "P_5B", true, ref globalErrorMessage));
            writer.WriteElementString("P_5C", (string)JpkString.ToString(excelWorkSheet.GetRange("E6"), "P_5C", false, ref globalErrorMessage), true);
            writer.WriteEndElement();

            // P_6 appears only when E8 is filled, and E9 is read only in that case.
            if (excelWorkSheet.GetRange("E8") != null)
            {
                writer.WriteStartElement("P_6");
                writer.WriteElementString("P_6A", JpkBool.ToString(excelWorkSheet.GetRange("E8"), "P_6A", true, ref globalErrorMessage));
                writer.WriteElementString("P_6B", JpkString.ToString(excelWorkSheet.GetRange("E9"), "P_6B", true, ref globalErrorMessage));
                writer.WriteEndElement();
            }

            writer.WriteStartElement("P_7");
            // dlugiePola writes each field from its own cell, with all four inside one P_7 element
            // in order A to D.
            dlugiePola(writer, excelWorkSheet, "E11", "P_7A");
            dlugiePola(writer, excelWorkSheet, "E13", "P_7B");
            dlugiePola(writer, excelWorkSheet, "E15", "P_7C");
            dlugiePola(writer, excelWorkSheet, "E17", "P_7D");
            writer.WriteEndElement();

            writer.WriteElementString("P_9", JpkString.ToString(excelWorkSheet.GetRange("E19"), "P_9", true, ref globalErrorMessage));
            // After P_9, this closes another element that the caller opened.
            writer.WriteEndElement();
            CloseWorkSheet(excelWorkSheet);
            // The flag is set only here, after every cell has been read, and it also reacts to
            // errors already stored in globalErrorMessage before this method ran.
            if ((globalErrorMessage != null)) bladDanych = true;

        }


    }



}
