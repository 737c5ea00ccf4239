/*
 * Checks that JednostkaMalaWriter turns a workbook built from its template into XML that passes
 * schema validation. Create builds and fills the workbook through ReportTestHelper. Write then
 * reproduces the writer's document frame from its own non-public fields and calls each section
 * method in order with one shared error flag. Each test asserts on fragments of the resulting text
 * and expects an empty error string from the validator. Every step works on the same file on disk,
 * so each fill changes what later steps read.
 */
using System;
using System.Reflection;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using Xunit;

namespace eSprawozdania.Tests
{
    public class JednostkaMalaWriterTests
    {
        /// <summary>
        /// Saves the entity data, creates the workbook, and fills the period dates, three
        /// balance-sheet rows and two income rows with 1500 in both amount columns, plus one note
        /// line. Assigning a value to a range such as F3:G5 sets every cell in it, and each test
        /// adds what its variant needs on top.
        /// </summary>
        private static string Create(JpkType type)
        {
            string xlsx = ReportTestHelper.CreateFromTemplate(type, new ReportModel
            {
                SprawozdanieKod = type.ToString(), PelnaNazwa = "Firma Sp. z o.o.", NazwaUlicy = "Polna", NrBudynku = "1",
                KodPocztowy = "00-001", Miejscowosc = "Warszawa", UrzadPocztowy = "Warszawa", Gmina = "Warszawa",
                Powiat = "Warszawa", Wojewodztwo = "mazowieckie", KodPKD = "62.01.Z", KRS = "0000123456"
            });
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "B34", new DateTime(2023, 1, 1), "B35", new DateTime(2023, 12, 31));
            ReportTestHelper.Fill(xlsx, "Aktywa", "F3:G5", 1500);
            ReportTestHelper.Fill(xlsx, "Pasywa", "F3:G5", 1500);
            ReportTestHelper.Fill(xlsx, "RZiSJednostkaInna", "F4:G5", 1500);
            ReportTestHelper.Fill(xlsx, "Dodat. informacje i objaśnienia", "C4", "Opis");
            return xlsx;
        }

        private static string Write(JednostkaMalaWriter writer, string xlsx)
        {
            // Reads a non-public field of JednostkaMalaWriter by name, static or instance, from
            // this writer. This way the root name, namespace URIs and schema location come from
            // the writer itself and are not repeated in the test.
            Func<string, string> f = name => (string)typeof(JednostkaMalaWriter)
                .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(writer);
            return ReportTestHelper.Write(writer, xlsx, xml =>
            {
                // Section methods set this flag by reference when a cell fails its checks.
                // Asserting it false inside the steps makes any data error fail the test, and
                // because the exception leaves Write early, the workbook is then not saved.
                bool blad = false;
                xml.WriteStartElement(f("rootName"), f("tns"));
                xml.WriteAttributeString("xmlns", "dtsf", null, f("DefinicjeTypySprawozdaniaFinansowe"));
                xml.WriteAttributeString("xmlns", "etd", null, f("DefinicjeTypy"));
                xml.WriteAttributeString("xmlns", "jma", null, f("JednostkaMalaStruktury"));
                xml.WriteAttributeString("xmlns", "jin", null, f("JednostkaInnaStruktury"));
                xml.WriteAttributeString("xmlns", "tns", null, f("tns"));
                xml.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                xml.WriteAttributeString("xsi", "schemaLocation", null, f("schemaLocation"));
                // The sections run in a fixed order between the root's start and end tags, so each
                // one appends after the previous one. Every section except the introduction
                // reports problems through the shared flag.
                writer.getWprowadzenie(xml);
                writer.getBilans(xml, ref blad);
                writer.getRZiS(xml, ref blad);
                writer.getZmianyWKapitale(xml, ref blad, "Zestawienie zmian w kapitale");
                writer.getPrzeplywy(xml, ref blad, "Rachunek przepływów");
                writer.getDodInfo(xml, ref blad);
                xml.WriteEndElement();
                Assert.False(blad);
            });
        }

        [Theory]
        [InlineData("zl", "1500.00")]
        [InlineData("tys", "1500")]
        public void TemplateFilledGivesValidReport(string unit, string amount)
        {
            string xlsx = Create(unit == "zl" ? JpkType.JednostkaMala : JpkType.JednostkaMalaWTysiacach);
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "E4", "Nie dotyczy", "E7", true, "E8", true,
                "E11", "Zasady rachunkowości", "E13", "Wycena aktywów", "E15", "Ustalenie wyniku");
            ReportTestHelper.Fill(xlsx, "Zestawienie zmian w kapitale", "F3:G4", 1500);
            ReportTestHelper.Fill(xlsx, "Rachunek przepływów", "F4:G5", 1500);
            var writer = new JednostkaMalaWriter(xlsx, unit);

            string xml = Write(writer, xlsx);

            // Casting one branch gives the conditional operator a common type for the two distinct
            // validator classes.
            Validator validator = unit == "zl" ? (Validator)new JednostkaMala(xlsx) : new JednostkaMalaWTysiacach(xlsx);
            Assert.Equal("", ReportTestHelper.Validate(validator, writer.GetXmlPath()));
            Assert.Contains("<dtsf:KRS>0000123456</dtsf:KRS>", xml);
            Assert.Contains("<WprowadzenieDoSprawozdaniaFinansowegoJednostkaMala>", xml);
            Assert.Contains("<jma:Aktywa_A>", xml);
            Assert.Contains("<jin:PrzeplywyPosr>", xml);
            // The same 1500 is written as "1500.00" for "zl" and as "1500" for "tys", so the
            // expected KwotaA text depends on the unit given to the writer.
            Assert.Contains("<dtsf:KwotaA>" + amount + "</dtsf:KwotaA>", xml);
        }

        [Fact]
        public void Zal1WritesJednostkaInnaStructure()
        {
            string xlsx = Create(JpkType.JednostkaMala);
            // Setting A2 to "zal1" makes the writer use the other-entity structure. The asserts
            // then expect the JednostkaInna introduction, jin balance and income elements, the
            // saved KodPKD, and P_ID_2 built from the reconciliation rows filled next.
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "A2", "zal1", "B37", false, "E4", true, "E5", true,
                "E11", "A", "E13", "B", "E15", "C", "E17", "D", "E19", "E");
            ReportTestHelper.Fill(xlsx, "Rozliczenie różnicy", "G3:G4", 1500);
            var writer = new JednostkaMalaWriter(xlsx, "zl");

            string xml = Write(writer, xlsx);

            Assert.Equal("", ReportTestHelper.Validate(new JednostkaMala(xlsx), writer.GetXmlPath()));
            Assert.Contains("<WprowadzenieDoSprawozdaniaFinansowegoJednostkaInna>", xml);
            Assert.Contains("<dtsf:KodPKD>62.01.Z</dtsf:KodPKD>", xml);
            Assert.Contains("<jin:Aktywa_A>", xml);
            Assert.Contains("<jin:RZiSPor>", xml);
            Assert.Contains("<dtsf:P_ID_2>", xml);
        }

        [Fact]
        public void NipOutsideLicenceIsRefused()
        {
            string xlsx = Create(JpkType.JednostkaMala);
            // With this NIP in B27, writing is expected to throw NipException, so no XML is
            // inspected.
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "B27", "5260001246");

            Assert.Throws<NipException>(() => Write(new JednostkaMalaWriter(xlsx, "zl"), xlsx));
        }
    }
}
