using System;
using System.Linq;
using System.Xml.Linq;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using Xunit;

namespace eSprawozdania.Tests
{
    public class ZakladUbezpieczenWriterTests
    {
        private const string Sf = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/";
        /// <summary>
        /// These XNamespace values combine with local names through + to form the qualified names
        /// used by the Descendants and Element lookups. They must match the URIs Zapisz declares,
        /// or the lookups find nothing.
        /// </summary>
        private static readonly XNamespace Tns = Sf + "ZakladUbezpieczenWZlotych";
        private static readonly XNamespace Zur = Sf + "ZakladUbezpieczenStruktury";
        private static readonly XNamespace Dtsf = Sf + "DefinicjeTypySprawozdaniaFinansowe/";

        private static string Wypelniony()
        {
            string xlsx = ReportTestHelper.CreateFromTemplate(JpkType.ZakladUbezpieczen, new ReportModel
            {
                SprawozdanieKod = "Zakład Ubezpieczeń", PelnaNazwa = "TU Przykład SA", Miejscowosc = "Warszawa", Gmina = "Warszawa",
                Powiat = "Warszawa", Wojewodztwo = "mazowieckie", Sad = "Sąd Rejonowy dla m.st. Warszawy"
            });
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "B25", new DateTime(2023, 1, 1), "B26", new DateTime(2023, 12, 31),
                "E4", false, "E6", true, "E7", false, "B35", 15000, "C35", "Badanie sprawozdania");
            // All six sheets get the same three rows, F3=100.5, G3=90, F4=40, G4=30, F5=60.5 and
            // G5=60, so the expected values below are easy to trace.
            foreach (string arkusz in new[] { "Aktywa", "Pasywa", "Pozycje pozabilansowe", "RZiS", "Zestawienie zmian w kapitale", "Rachunek przepływów" })
            {
                ReportTestHelper.Fill(xlsx, arkusz, "F3", 100.5, "G3", 90, "F4", 40, "G4", 30, "F5", 60.5, "G5", 60);
            }
            // Only the property technical account is filled and the life sheet stays empty, and
            // the first test expects no life-account element.
            ReportTestHelper.Fill(xlsx, "Tech. rach. ubezp. majątkowych", "F4", "Grupa 1", "F5", 7, "G5", 6, "F6", 8, "G6", 7, "F7", 1, "G7", 1);
            ReportTestHelper.Fill(xlsx, "Dodat. informacje i objaśnienia", "C4", "Zasady rachunkowości");
            ReportTestHelper.Fill(xlsx, "Rozliczenie różnicy", "G3", 1000, "G4", 200);
            return xlsx;
        }

        private static string Zapisz(ZakladUbezpieczenWriter writer, string xlsx, ref bool bladDanych)
        {
            // A lambda cannot capture a ref parameter, so the steps use this local flag, which is
            // copied into bladDanych once writing ends.
            bool blad = false;
            string xml = ReportTestHelper.Write(writer, xlsx, x =>
            {
                x.WriteStartElement("ZakladUbezpieczen", Tns.NamespaceName);
                x.WriteAttributeString("xmlns", "dtsf", null, Dtsf.NamespaceName);
                x.WriteAttributeString("xmlns", "etd", null, "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/");
                x.WriteAttributeString("xmlns", "zur", null, Zur.NamespaceName);
                x.WriteAttributeString("xmlns", "tns", null, Tns.NamespaceName);
                x.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                x.WriteAttributeString("xsi", "schemaLocation", null, Tns.NamespaceName + " http://www.mf.gov.pl/documents/764034/6464789/ZakladUbezpieczenWZlotych(1)_v1-0.xsd");
                writer.getWprowadzenie(x);
                writer.getBilans(x, ref blad);
                writer.getPozabilansowe(x, ref blad);
                // getRachunekUbezp runs once per technical-account sheet, and the sheet name
                // chooses which account it reads and writes.
                writer.getRachunekUbezp(x, ref blad, "Tech. rach. ubezp. majątkowych");
                writer.getRachunekUbezp(x, ref blad, "Tech. rach. ubezp. na życie");
                writer.getRZiS(x, ref blad);
                writer.getZmianyWKapitale(x, ref blad, "Zestawienie zmian w kapitale");
                writer.getPrzeplywy(x, ref blad, "Rachunek przepływów");
                writer.getDodInfo(x, ref blad);
                x.WriteEndElement();
            });
            bladDanych = blad;
            return xml;
        }

        [Fact]
        public void FilledTemplateGivesValidXmlWithTheAmounts()
        {
            string xlsx = Wypelniony();
            var writer = new ZakladUbezpieczenWriter(xlsx, "zl");
            // Starting at true shows that Zapisz overwrites the flag and does not merely leave it
            // alone.
            bool blad = true;
            XDocument doc = XDocument.Parse(Zapisz(writer, xlsx, ref blad));

            Assert.False(blad);
            Assert.Equal("TU Przykład SA", (string)doc.Descendants(Dtsf + "NazwaFirmy").Single());
            XElement aktywa = doc.Descendants(Zur + "Aktywa").Single();
            // F3=100.5 is the current-year amount of the top Aktywa row, written as 100.50. G5=60
            // becomes KwotaB of Aktywa_B as 60.00, so row 5 maps to Aktywa_B and column G to
            // KwotaB.
            Assert.Equal("100.50", (string)aktywa.Element(Dtsf + "KwotaA"));
            Assert.Equal("60.00", (string)aktywa.Element(Zur + "Aktywa_B").Element(Dtsf + "KwotaB"));
            Assert.Equal(Tns + "BilansZakladUbezpieczen", doc.Descendants(Zur + "Pasywa").Single().Parent.Name);
            Assert.Equal("Grupa 1", (string)doc.Descendants(Tns + "RachunekTechnicznyUbezpieczenMajatkowych").Single().Element(Zur + "NazwaGrupy"));
            Assert.Empty(doc.Descendants(Tns + "RachunekTechnicznyUbezpieczenNaZycie"));
            // From the reconciliation sheet, G3=1000 becomes RB of P_ID_1 and G4=200 becomes the
            // KwotaA under P_ID_2.
            Assert.Equal("1000.00", (string)doc.Descendants(Dtsf + "P_ID_1").Single().Element(Dtsf + "RB"));
            Assert.Equal("200.00", (string)doc.Descendants(Dtsf + "P_ID_2").Single().Descendants(Dtsf + "KwotaA").Single());
            Assert.Equal("", ReportTestHelper.Validate(new ZakladUbezpieczen(xlsx), writer.GetXmlPath()));
        }

        [Fact]
        public void WrongAmountIsMarkedInTheErrorColumnAndRejectedBySchema()
        {
            string xlsx = Wypelniony();
            // Text in an amount cell makes the writer set the flag and write a number-format
            // message into I4 on that row only. I3 stays empty, and the schema then rejects
            // KwotaB.
            ReportTestHelper.Fill(xlsx, "Aktywa", "G4", "abc");
            var writer = new ZakladUbezpieczenWriter(xlsx, "zl");
            bool blad = false;
            Zapisz(writer, xlsx, ref blad);

            Assert.True(blad);
            Assert.Equal("Pole Kwota (poprzedni rok) -błędny format liczby.\n", ReportTestHelper.Cell(xlsx, "Aktywa", "I4"));
            Assert.Null(ReportTestHelper.Cell(xlsx, "Aktywa", "I3"));
            Assert.Contains("KwotaB", ReportTestHelper.Validate(new ZakladUbezpieczen(xlsx), writer.GetXmlPath()));
        }
    }
}
