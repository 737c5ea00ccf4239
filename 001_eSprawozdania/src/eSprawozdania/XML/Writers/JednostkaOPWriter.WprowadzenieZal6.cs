/*
 * Reads cells of one worksheet and writes them as the XML elements P_1C through P_5 on a writer
 * the caller has already positioned. Before the identifier is written, the B26 value is checked
 * against the licensed report keys, and the method throws if none matches. Every converter call
 * updates the shared globalErrorMessage field by reference. At the end, a non-null message marks
 * the data as faulty through bladDanych.
 */
using eSprawozdania;
using eSprawozdania.TypeConverter;
using eSprawozdania.Xml;
using JPK.Helpers;
using OfficeOpenXml;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaOPWriter : Writer
    {
        public void getWprowadzenieZal6(XmlWriter writer, ExcelWorksheet excelWorkSheet)
        {
            writer.WriteStartElement("P_1C");
            if (excelWorkSheet.GetRange("B26") != null)
            {
                // Each key gets a substring test, so a B26 text of "123" passes against a key of
                // "1234567890".
                if (!AppConfig.Client.ReportsList.Keys.Any(k => k.Contains(excelWorkSheet.GetRange("B26").ToString())))
                {
                    throw new JPK.Models.NipException("Użyty NIP nie został objęty licencją.");
                }
            }
            writer.WriteElementString("NIP", (string)JpkString.ToString(excelWorkSheet.GetRange("B26"), "NIP", false, ref globalErrorMessage), "KRS", (string)JpkString.ToString(excelWorkSheet.GetRange("B27"), "KRS", false, ref globalErrorMessage), DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
            writer.WriteEndElement();

            // After P_1C this closes an element that was open on entry. With a second close at the
            // end, at least two elements must be open before the call, or the writer throws.
            writer.WriteEndElement();

            // P_2 is written only when B30 has a value; otherwise the whole block is skipped.
            if (excelWorkSheet.GetRange("B30") != null)
            {
                writer.WriteStartElement("P_2");
                writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B30"), "Data Od", true, ref globalErrorMessage));
                writer.WriteElementString("DataDo", (string)JpkDate.ToString(excelWorkSheet.GetRange("B31"), "Data Do", false, ref globalErrorMessage), "DataDoOpis", (string)JpkString.ToString(excelWorkSheet.GetRange("B32"), "Data Do Opis", false, ref globalErrorMessage), DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("P_3");
            writer.WriteElementString("DataOd", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B34"), "Data Od", true, ref globalErrorMessage));
            writer.WriteElementString("DataDo", DefinicjeTypySprawozdaniaFinansowe, JpkDate.ToString(excelWorkSheet.GetRange("B35"), "Data Do", true, ref globalErrorMessage));
            writer.WriteEndElement();

            writer.WriteStartElement("P_4");
            writer.WriteElementString("P_4A", JpkBool.ToString(excelWorkSheet.GetRange("E4"), "P_4A", true, ref globalErrorMessage));
            writer.WriteElementString("P_4B", JpkBool.ToString(excelWorkSheet.GetRange("E5"), "P_4B", true, ref globalErrorMessage));
            writer.WriteElementString("P_4C", (string)JpkString.ToString(excelWorkSheet.GetRange("E6"), "P_4C", false, ref globalErrorMessage), true);
            writer.WriteEndElement();

            writer.WriteStartElement("P_5");
            dlugiePola(writer, excelWorkSheet, "E8", "P_5A");   //P_5A
            dlugiePola(writer, excelWorkSheet, "E10", "P_5B");
            dlugiePola(writer, excelWorkSheet, "E12", "P_5C");

            writer.WriteEndElement();
            // This is the second close of an element opened before this method ran.
            writer.WriteEndElement();

            // It runs only after the last cell has been read.
            CloseWorkSheet(excelWorkSheet);

            // A message left by any earlier converter sets the flag, and nothing here clears it.
            if (globalErrorMessage != null) bladDanych = true;
        }
    }
}
