/*
 * Reads the "Wprowadzenie" sheet of the loaded workbook and writes the report header (Naglowek)
 * followed by the introduction section (Wstep) to the supplied XmlWriter. Each cell passes through
 * a Jpk converter that returns the text to emit and, by ref, adds any problem to
 * globalErrorMessage, so conversion problems do not stop the output. After the sheet is closed, a
 * non-null message sets bladDanych. The caller owns the writer and must already have an element
 * open, because the method writes only child elements and closes exactly the ones it opens.
 */
using System;
using System.Xml;
using System.Windows;
using eSprawozdania.TypeConverter;
using JPK.Helpers;

namespace eSprawozdania.Xml.Writers
{
    public partial class ZakladUbezpieczenWriter : Writer
    {
        /// <summary>
        /// Elements appear in the output in call order, so moving a call moves its element. Each
        /// Start call is matched by a later WriteEndElement: Naglowek ends at the first close after
        /// WariantSprawozdania, and Wstep ends at the last close after P_13.
        /// </summary>
        public void getWprowadzenie(XmlWriter writer)
        {
            var ws = getWorkSheet(excelWorkBook, 1, "Wprowadzenie");
            // Protection is switched off on the sheet object before any cell is read.
            ws.Protection.IsProtected = false;
            // Called with the report code before anything is written, so writer output starts only
            // after this call returns.
            poprawnyArkusz(ws, kodSprawozdania);
            writer.WriteStartElement("Naglowek");
            // The header period comes from B25/B26 with the converter's fourth argument false; the
            // same cells are read again for P_2A with it true, so the two reads can report
            // differently on the same value.
            writer.WriteElementString("OkresOd",
                    DefinicjeTypySprawozdaniaFinansowe,
                     JpkDate.ToString(ws.GetRange("B25"), "OkresOd", false, ref globalErrorMessage));
            writer.WriteElementString("OkresDo",
                    DefinicjeTypySprawozdaniaFinansowe,
                     JpkDate.ToString(ws.GetRange("B26"), "OkresDo", false, ref globalErrorMessage));
            // A null E27 means the cell was not filled, so the header falls back to today's local
            // date, for example 2 March of some year gives "yyyy-MM-dd" with zero-padded month and
            // day.
            if (ws.GetRange("E27") == null)
            {
                writer.WriteElementString("DataSporzadzenia",
                    DefinicjeTypySprawozdaniaFinansowe, DateTime.Now.ToString("yyyy-MM-dd"));
            }
            else
            {
                writer.WriteElementString("DataSporzadzenia",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkDate.ToString(ws.GetRange("E27"), "Data sporządzenia", false, ref globalErrorMessage));
            }

            // KodSprawozdania carries two attributes, the kodSystemowy field and a fixed schema
            // version, and the kodSprawozdania field as its text. WariantSprawozdania below is
            // always "1".
            writer.WriteStartElement("KodSprawozdania", ZakladUbezpieczenStruktury);
            writer.WriteAttributeString(@"kodSystemowy", kodSystemowy);
            writer.WriteAttributeString(@"wersjaSchemy", "1-0E");
            writer.WriteValue(kodSprawozdania);
            writer.WriteEndElement();
            writer.WriteElementString("WariantSprawozdania", ZakladUbezpieczenStruktury, "1");

            writer.WriteEndElement();

            writer.WriteStartElement(@"Wstep");
            writer.WriteStartElement("P_1");
            writer.WriteStartElement(@"P_1A");
            // The sheet stores the address bottom-up (B18 Miejscowosc to B21 Wojewodztwo) while
            // Siedziba writes it from Wojewodztwo down, so cell order and element order differ.
            writer.WriteElementString("NazwaFirmy",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkString.ToString(ws.GetRange("B17"), "Nazwa Firmy", true, ref globalErrorMessage));
            writer.WriteStartElement("Siedziba", DefinicjeTypySprawozdaniaFinansowe);
            writer.WriteElementString("Wojewodztwo",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkString.ToString(ws.GetRange("B21"), "Wojewodztwo", true, ref globalErrorMessage));
            writer.WriteElementString("Powiat",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkString.ToString(ws.GetRange("B20"), "Powiat", true, ref globalErrorMessage));
            writer.WriteElementString("Gmina",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkString.ToString(ws.GetRange("B19"), "Gmina", true, ref globalErrorMessage));
            writer.WriteElementString("Miejscowosc",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkString.ToString(ws.GetRange("B18"), "Miejscowosc", true, ref globalErrorMessage));
            writer.WriteEndElement();
            writer.WriteEndElement();

            // P_1B and the other P_ elements are written without a namespace argument, so they
            // take whatever default namespace is in scope at that point.
            writer.WriteElementString("P_1B",
                        JpkString.ToString(ws.GetRange("B22"), "Sąd", true, ref globalErrorMessage));
            // Optional fields pass false to the converter and cast its result to string to use the
            // three-argument WriteElementString overload with a trailing true, which is not an
            // XmlWriter member; the required fields use the two-argument form.
            writer.WriteElementString("P_1C",
                    (string)JpkString.ToString(ws.GetRange("B23"), "Nazwa i siedziba jednostki macierzystej", false, ref globalErrorMessage),
                    true);
            writer.WriteEndElement();
            writer.WriteStartElement("P_2");
            writer.WriteStartElement("P_2A");
            writer.WriteElementString("DataOd",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkDate.ToString(ws.GetRange("B25"), "Data Od", true, ref globalErrorMessage));
            writer.WriteElementString("DataDo",
                        DefinicjeTypySprawozdaniaFinansowe,
                         JpkDate.ToString(ws.GetRange("B26"), "Data Do", true, ref globalErrorMessage));
            writer.WriteEndElement();
            writer.WriteElementString("P_2B",
                (string)JpkString.ToString(ws.GetRange("B27"), "Wyjaśnienie", false, ref globalErrorMessage),
                true);
            writer.WriteEndElement();
            // P_3 and the P_4 flags are read from column E and converted with JpkBool rather than
            // JpkString.
            writer.WriteElementString("P_3",
                            JpkBool.ToString(ws.GetRange("E4"), "Czy dane łączne", true, ref globalErrorMessage));
            writer.WriteStartElement("P_4");
            writer.WriteElementString("P_4A",
                            JpkBool.ToString(ws.GetRange("E6"), "P_4A", true, ref globalErrorMessage));
            writer.WriteElementString("P_4B",
                            JpkBool.ToString(ws.GetRange("E7"), "P_4B", true, ref globalErrorMessage));
            writer.WriteElementString("P_4C",
                (string)JpkString.ToString(ws.GetRange("E8"), "P_4C", false, ref globalErrorMessage),
                true);
            writer.WriteEndElement();
            // P_5 is written only when E10 holds a value; once it does, E11 is converted with the
            // fourth argument true even if it is empty.
            if(ws.GetRange("E10") != null)
            {
                writer.WriteStartElement("P_5");
                writer.WriteElementString("P_5A",
                                JpkBool.ToString(ws.GetRange("E10"), "P_5A", true, ref globalErrorMessage));
                writer.WriteElementString("P_5B",
                            (string)JpkString.ToString(ws.GetRange("E11"), "P_5B", true, ref globalErrorMessage));
                writer.WriteEndElement();
            }
            writer.WriteElementString("P_6",
                (string)JpkString.ToString(ws.GetRange("E13"), "P_6", false, ref globalErrorMessage),
                true);
            writer.WriteElementString("P_7",
                (string)JpkString.ToString(ws.GetRange("E15"), "P_7", false, ref globalErrorMessage),
                true);
            // P_8 is written when either B31 or D31 is filled, and then both cells go through the
            // converter with true, so filling only one of them still sends the empty one through
            // conversion.
            if(ws.GetRange("B31") != null || ws.GetRange("D31") != null)
            {
                writer.WriteStartElement("P_8");
                writer.WriteElementString("P_8A",
                            JpkString.ToString(ws.GetRange("B31"), "Rodzaj popełnionego błędu", true, ref globalErrorMessage));
                writer.WriteElementString("P_8B",
                            JpkString.ToString(ws.GetRange("D31"), "Kwota korekty", true, ref globalErrorMessage));
                writer.WriteEndElement();
            }
            writer.WriteElementString("P_9",
                (string)JpkString.ToString(ws.GetRange("E18"), "P_9", false, ref globalErrorMessage),
                true);
            writer.WriteElementString("P_10",
                (string)JpkString.ToString(ws.GetRange("E20"), "P_10", false, ref globalErrorMessage),
                true);
            writer.WriteElementString("P_11",
                (string)JpkString.ToString(ws.GetRange("E22"), "P_11", false, ref globalErrorMessage),
                true);
            writer.WriteElementString("P_12",
                (string)JpkString.ToString(ws.GetRange("E24"), "P_12", false, ref globalErrorMessage),
                true);
            // The audit fee block is located by its label in column A, passing 35 to the search,
            // rather than by a fixed row, so rows inserted above it do not break the mapping.
            int wierszBadania = znajdzWiersz(ws, "A", 35, "Obowiązkowe badanie rocznego sprawozdania finansowego");
            writer.WriteStartElement("P_13");
            // P_13 reads four consecutive rows starting at the found row, amounts in column B and
            // descriptions in column C. If the label is found at row 37, P_13A uses B37/C37, P_13B
            // row 38, P_13C row 39 and P_13D B40/C40.
            writer.WriteElementString("P_13A", JpkKwota.ToString(ws.GetRange(string.Format("B{0}", wierszBadania)),
                                                                "Obowiazkowe badanie-kwota", true,
                                                                ref globalErrorMessage));
            writer.WriteElementString("P_13A_Opis", JpkString.ToString(ws.GetRange(string.Format("C{0}", wierszBadania)),
                                            "Obowiazkowe badanie-opis", true,
                                            ref globalErrorMessage));
            // Only the first row (P_13A) is converted with the fourth argument true; the other
            // three rows pass false and use the trailing-true overload.
            writer.WriteElementString("P_13B",
                (string)JpkKwota.ToString(ws.GetRange(string.Format("B{0}", wierszBadania+1)),
                                            "inne usługi poświadczające-kwota", false,
                                            ref globalErrorMessage),
                true);
            writer.WriteElementString("P_13B_Opis",
                (string)JpkString.ToString(ws.GetRange(string.Format("C{0}", wierszBadania+1)),
                                            "inne usługi poświadczające-opis", false,
                                            ref globalErrorMessage),
                true);
            writer.WriteElementString("P_13C",
                (string)JpkKwota.ToString(ws.GetRange(string.Format("B{0}", wierszBadania+2)),
                                            "usługi doradztwa podatkowego-kwota", false,
                                            ref globalErrorMessage),
                true);
            writer.WriteElementString("P_13C_Opis",
                (string)JpkString.ToString(ws.GetRange(string.Format("C{0}", wierszBadania+2)),
                                            "usługi doradztwa podatkowego-opis", false,
                                            ref globalErrorMessage),
                true);
            writer.WriteElementString("P_13D",
                (string)JpkKwota.ToString(ws.GetRange(string.Format("B{0}", wierszBadania+3)),
                                            "pozostałe usługi-kwota", false,
                                            ref globalErrorMessage),
                true);
            writer.WriteElementString("P_13D_Opis",
                (string)JpkString.ToString(ws.GetRange(string.Format("C{0}", wierszBadania+3)),
                                            "pozostałe usługi-opis", false,
                                            ref globalErrorMessage),
                true);

            writer.WriteEndElement();
            writer.WriteEndElement();
            // Closing the sheet happens after all elements are written, so an exception thrown
            // earlier in the method skips this call.
            CloseWorkSheet(ws);
            // globalErrorMessage is shared through the class and passed by ref to every converter,
            // so any message present here, including one from an earlier step, marks the data as
            // faulty.
            if (this.globalErrorMessage != null)
            {
                this.bladDanych = true;
            }
        }
    }
}
