/*
 * Writes header and introduction elements P_1C through P_6 to an XmlWriter, reading each value
 * from fixed cells of an Excel worksheet. Before any value is written, the NIP in B27 is checked
 * against the keys of the client's report list. Every converter call shares the globalErrorMessage
 * field by reference, and after the sheet is closed a non-null message sets bladDanych. The writer
 * must enter with two outer elements already open, because the method ends both besides its own.
 */
using System;
using System.Linq;
using System.Xml;
using OfficeOpenXml;
using System.Windows;
using JPK.Helpers;
using JPK.Models;
using eSprawozdania.TypeConverter;

namespace eSprawozdania.Xml.Writers
{
    public partial class JednostkaMalaWriter : Writer
    {
        //----------------------------------------------------Wprowadzenie do zal. 5 "Jednostka mała"---------------------------------------------------

        //----------------------------------------------------1C. NAGŁÓWEK-----------------------------------------------------------

        public void getWprowadzenieZal5(XmlWriter writer, ExcelWorksheet excelWorkSheet)
        {
            writer.WriteStartElement("P_1C");

            // An empty B27 skips the licence check entirely.
            if (excelWorkSheet.GetRange("B27") != null)
            {
                var licencjeKluczeList = AppConfig.Client.ReportsList.Keys;
                // Contains is a substring test, so a key such as "1234567890-A" accepts the NIP
                // "1234567890", and one matching key among all of them is enough.
                bool w = licencjeKluczeList.Any(k => k.Contains(excelWorkSheet.GetRange("B27").ToString()));
                if (w == false)
                {
                    // Throwing here leaves P_1C open with nothing written inside it.
                    throw new NipException("Użyty NIP nie został objęty licencją.");
                }
            }
            writer.WriteElementString("NIP", (string)JpkString.ToString(excelWorkSheet.GetRange("B27"), "NIP", false, ref globalErrorMessage), "KRS", (string)JpkString.ToString(excelWorkSheet.GetRange("B28"), "KRS", false, ref globalErrorMessage), DefinicjeTypySprawozdaniaFinansowe, true, ref globalErrorMessage);
            writer.WriteEndElement(); // naglowek
            // Ends an element opened before this method was called, not by this method.
            writer.WriteEndElement(); // wprowadzenie

            //------------------------------------------2. Data od / do------------------------------------------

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

            //-------------------------------------------3. Opinia biegłego rewidenta------------------------------------------

            writer.WriteElementString("P_4", JpkString.ToString(excelWorkSheet.GetRange("E4"), "P_4", true, ref globalErrorMessage));

            writer.WriteStartElement("P_5");
            writer.WriteElementString("P_5A", JpkBool.ToString(excelWorkSheet.GetRange("E7"), "P_5A", true, ref globalErrorMessage));
            writer.WriteElementString("P_5B", JpkBool.ToString(excelWorkSheet.GetRange("E8"), "P_5B", true, ref globalErrorMessage));
            writer.WriteElementString("P_5C", (string)JpkString.ToString(excelWorkSheet.GetRange("E9"), "P_5C", false, ref globalErrorMessage), true);
            writer.WriteEndElement(); // P_5

            writer.WriteStartElement("P_6");
            dlugiePola(writer, excelWorkSheet, "E11", "P_6A");
            dlugiePola(writer, excelWorkSheet, "E13", "P_6B");
            dlugiePola(writer, excelWorkSheet, "E15", "P_6C");
            writer.WriteEndElement();
            // Ends a second element opened by the caller, so the writer leaves two levels
            // shallower than it entered.
            writer.WriteEndElement();

            // The sheet is closed before the error check, so it is closed even when conversions
            // reported errors, though not when the NIP exception is thrown.
            CloseWorkSheet(excelWorkSheet);

            // The field is not reset in this method, so a message left by an earlier call also
            // sets bladDanych.
            if (globalErrorMessage != null)
            {
                bladDanych = true;
            }
        }

    }
}
