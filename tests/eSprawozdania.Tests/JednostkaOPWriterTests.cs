/*
 * Checks that JednostkaOPWriter produces schema-valid XML from a filled template and that it marks
 * bad input in the workbook. Wypelniony builds and fills a workbook, and Sporzadz creates a fresh
 * writer, writes the root element with its namespaces and runs the section methods in order. The
 * tests then inspect the XML text, the shared error flag, the error cells in the workbook and the
 * validator's messages. The writer and the flag are instance fields so tests can read them after
 * Sporzadz. xUnit creates a new class instance per test, so each test starts with the flag false.
 */
using System.Text.RegularExpressions;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using Xunit;
using static eSprawozdania.Tests.ReportTestHelper;

namespace eSprawozdania.Tests
{
    public class JednostkaOPWriterTests
    {
        const string Sf = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/";

        JednostkaOPWriter writer;
        bool blad;

        static ReportModel Podmiot(string kod, string nip)
        {
            return new ReportModel { SprawozdanieKod = kod, PelnaNazwa = "Fundacja Przykład", NazwaUlicy = "Polna", NrBudynku = "1", KodPocztowy = "00-001", Miejscowosc = "Warszawa", UrzadPocztowy = "Warszawa", Gmina = "Warszawa", Powiat = "Warszawa", Wojewodztwo = "mazowieckie", NIP = nip, KRS = "0000123456" };
        }

        /// <summary>
        /// Puts 1234.5 in column F and 1000 in column G of every row from first to last inclusive;
        /// for example, Kwoty(x, "Aktywa", 3, 5) fills rows 3, 4 and 5.
        /// </summary>
        static void Kwoty(string xlsx, string sheet, int first, int last)
        {
            for (int r = first; r <= last; r++)
            {
                Fill(xlsx, sheet, "F" + r, 1234.5, "G" + r, 1000);
            }
        }

        static string Wypelniony(JpkType type)
        {
            // NIP is null here; only the last test saves entity data with a NIP.
            string xlsx = CreateFromTemplate(type, Podmiot(type == JpkType.JednostkaOP ? "Jednostka OP" : "Jednostka OP (w Tys.)", null));
            Fill(xlsx, "Wprowadzenie", "B34", "2023-01-01", "B35", "2023-12-31", "E4", 1, "E5", 0, "E8", "Według cen nabycia", "E10", "Wariant porównawczy", "E12", "Według załącznika nr 6");
            Fill(xlsx, "Dodat. informacje i objaśnienia", "C4", "Fundacja nie prowadzi działalności gospodarczej");
            Kwoty(xlsx, "Aktywa", 3, 5);
            Kwoty(xlsx, "Pasywa", 3, 5);
            Kwoty(xlsx, "RZiS", 4, 6);
            return xlsx;
        }

        string Sporzadz(string xlsx, string unit)
        {
            // The root namespace is the shared prefix plus the entity name and a unit suffix, so
            // "zl" and "tys" give different target namespaces and schema locations.
            string tns = Sf + "JednostkaOrganizacjiPozarzadowej" + (unit == "zl" ? "WZlotych" : "WTysiacach");
            // The new writer is stored in the field so tests can pass its GetXmlPath to Validate
            // afterwards.
            writer = new JednostkaOPWriter(xlsx, unit);
            return Write(writer, xlsx, w =>
            {
                w.WriteStartElement(unit == "zl" ? "JednostkaOp" : "JednostkaOpWTys", tns);
                w.WriteAttributeString("xmlns", "etd", null, "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/");
                w.WriteAttributeString("xmlns", "dtsf", null, Sf + "DefinicjeTypySprawozdaniaFinansowe/");
                w.WriteAttributeString("xmlns", "jop", null, Sf + "JednostkaOpStruktury");
                w.WriteAttributeString("xmlns", "jin", null, Sf + "JednostkaInnaStruktury");
                w.WriteAttributeString("xmlns", "tns", null, tns);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xsi", "schemaLocation", null, tns + " https://www.mf.gov.pl/documents/764034/6464789/JednostkaOp" + (unit == "zl" ? "WZlotych" : "WTysiacach") + "%281%29_v1-0.xsd");
                writer.getWprowadzenie(w);
                // blad is the instance field passed by reference, and each section method sets it
                // when one of its cells fails a check.
                writer.getBilans(w, ref blad);
                writer.getRZiS(w, ref blad);
                writer.getZmianyWKapitale(w, ref blad, "Zestawienie zmian w kapitale");
                writer.getPrzeplywy(w, ref blad, "Rachunek przepływów");
                writer.getDodInfo(w, ref blad);
                w.WriteEndElement();
            });
        }

        [Theory]
        [InlineData("zl", "1234.50")]
        [InlineData("tys", "1234.5")]
        public void WritesReportFromNewTemplate(string unit, string kwota)
        {
            string xlsx = Wypelniony(unit == "zl" ? JpkType.JednostkaOP : JpkType.JednostkaOPWTysiacach);
            string xml = Sporzadz(xlsx, unit);
            Assert.False(blad);
            Assert.Contains("<dtsf:NazwaFirmy>Fundacja Przykład</dtsf:NazwaFirmy>", xml);
            Assert.Contains("<dtsf:KRS>0000123456</dtsf:KRS>", xml);
            // Aktywa rows 3–5, Pasywa rows 3–5 and RZiS rows 4–6 give nine rows with 1234.5 in
            // column F, hence nine KwotaA elements with that value. The value is written as
            // 1234.50 in złoty and as 1234.5 in thousands.
            Assert.Equal(9, Regex.Matches(xml, "<dtsf:KwotaA>" + kwota + "</dtsf:KwotaA>").Count);
            Assert.Equal("", Validate(unit == "zl" ? new JednostkaOP(xlsx) : (Validator)new JednostkaOPWTysiacach(xlsx), writer.GetXmlPath()));
        }

        [Fact]
        public void JednostkaInnaVariantIsValid()
        {
            string xlsx = Wypelniony(JpkType.JednostkaOP);
            // A2 set to "JednostkaInna" switches to the other-entity structure. That structure
            // needs the equity, cash-flow and reconciliation sheets filled, and the asserts expect
            // jin:RZiSPor and jin:PrzeplywyPosr.
            Fill(xlsx, "Wprowadzenie", "A2", "JednostkaInna");
            Kwoty(xlsx, "Zestawienie zmian w kapitale", 3, 4);
            Kwoty(xlsx, "Rachunek przepływów", 4, 5);
            Fill(xlsx, "Rozliczenie różnicy", "G3", 100, "G4", 50);
            string xml = Sporzadz(xlsx, "zl");
            Assert.False(blad);
            Assert.Contains("<jin:RZiSPor>", xml);
            Assert.Contains("<jin:PrzeplywyPosr>", xml);
            // The 100 from G3 of the reconciliation sheet comes out as RB with two decimals.
            Assert.Contains("<dtsf:RB>100.00</dtsf:RB>", xml);
            Assert.Equal("", Validate(new JednostkaOP(xlsx), writer.GetXmlPath()));
        }

        [Fact]
        public void MissingAmountIsMarkedOnItsRowAndRejected()
        {
            string xlsx = Wypelniony(JpkType.JednostkaOP);
            // Clearing G4 on Pasywa leaves one previous-year amount empty. The writer sets the
            // flag and writes its message into I4 on the same row, and the XML then fails
            // validation on KwotaB, so column G feeds KwotaB.
            Fill(xlsx, "Pasywa", "G4", null);
            Sporzadz(xlsx, "zl");
            Assert.True(blad);
            Assert.Equal("Pole Kwota (poprzedni rok) jest wymagane\n", Cell(xlsx, "Pasywa", "I4"));
            Assert.Contains("KwotaB", Validate(new JednostkaOP(xlsx), writer.GetXmlPath()));
        }

        [Fact]
        public void ThousandsReportIsCheckedWithItsOwnSchema()
        {
            string xlsx = Wypelniony(JpkType.JednostkaOPWTysiacach);
            // With no note text, the writer puts its at-least-one-row message into E4, and the
            // thousands validator reports InformacjaDodatkowa.
            Fill(xlsx, "Dodat. informacje i objaśnienia", "C4", null);
            Sporzadz(xlsx, "tys");
            Assert.True(blad);
            Assert.Equal("Należy uzupełnić co najmniej jeden wiersz", Cell(xlsx, "Dodat. informacje i objaśnienia", "E4"));
            Assert.Contains("InformacjaDodatkowa", Validate(new JednostkaOPWTysiacach(xlsx), writer.GetXmlPath()));
        }

        [Fact]
        public void NipOutsideLicenceStopsTheReport()
        {
            // The NIP is saved with the entity data before the workbook is created, and Sporzadz
            // is expected to throw NipException.
            string xlsx = CreateFromTemplate(JpkType.JednostkaOP, Podmiot("Jednostka OP", "5260250995"));
            Assert.Throws<NipException>(() => Sporzadz(xlsx, "zl"));
        }
    }
}
