/*
 * Fills a demo bank template with entity data, RZiS amounts and one description, then writes it
 * through the writer's sections. It checks the amounts, the RZiS error column and schema
 * validation, once with every amount filled and once with F3 left empty.
 */
using System;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using Xunit;

namespace eSprawozdania.Tests
{
    public class BankWZlotychDemoWriterTests
    {
        /// <summary>
        /// Base of every namespace used below; the element namespaces append their own names to it.
        /// </summary>
        private const string Sf = "http://www.mf.gov.pl/schematy/SF/DefinicjeTypySprawozdaniaFinansowe/2018/07/09/";

        [Fact]
        public void TemplateWithEntityDataAndAmountsGivesValidXml()
        {
            string xlsx = CreateFilled(1234.5);
            Assert.Equal("Bank Spółdzielczy", ReportTestHelper.Cell(xlsx, "Wprowadzenie", "B8"));

            var writer = new BankWZlotychDemoWriter(xlsx);
            Assert.False(Write(writer, xlsx, out string xml));
            // This writer is given no unit, and 1234.5 comes out with two decimals. The dtsf
            // prefix comes from the declaration on the root element.
            Assert.Contains("<dtsf:KwotaA>1234.50</dtsf:KwotaA>", xml);
            Assert.Contains("<dtsf:KwotaB>120.00</dtsf:KwotaB>", xml);
            Assert.Equal("", ReportTestHelper.Validate(new BankWZlotych(xlsx), writer.GetXmlPath()));
        }

        [Fact]
        public void EmptyRequiredAmountIsMarkedAndXmlIsInvalid()
        {
            string xlsx = CreateFilled(null);

            var writer = new BankWZlotychDemoWriter(xlsx);
            Assert.True(Write(writer, xlsx, out _));
            // I3 is the error cell beside RZiS row 3, where F3 was left empty, and the message
            // ends with a newline.
            Assert.Equal("Pole Kwota (bieżący rok) jest wymagane\n", ReportTestHelper.Cell(xlsx, "RZiS", "I3"));
            // The writer still produces a file, but the missing KwotaA makes it fail validation.
            Assert.NotEqual("", ReportTestHelper.Validate(new BankWZlotych(xlsx), writer.GetXmlPath()));
        }

        private static string CreateFilled(object kwotaA)
        {
            string xlsx = ReportTestHelper.CreateFromTemplate(JpkType.BankWZlotychDemo, new ReportModel
            {
                SprawozdanieKod = "Bank w złotych (Demo)", PelnaNazwa = "Bank Spółdzielczy", Miejscowosc = "Leszno", Gmina = "Leszno",
                Powiat = "leszczyński", Wojewodztwo = "wielkopolskie", Sad = "Sąd Rejonowy w Poznaniu", Zakres = "Działalność bankowa"
            });
            // The cells get dates, booleans, numbers and text, as the sheet holds them.
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "B16", new DateTime(2023, 1, 1), "B17", new DateTime(2023, 12, 31),
                "E4", "Tak", "E5", true, "E11", "a", "E13", "b", "E15", "c", "E17", "d", "E18", "e", "E36", 0.0, "E37", "Brak");
            ReportTestHelper.Fill(xlsx, "RZiS", "F3", kwotaA, "G3", 900.0, "F4", 700.0, "G4", 600.0, "F5", 534.5, "G5", 300.0,
                "F6", 150.0, "G6", 120.0);
            ReportTestHelper.Fill(xlsx, "Dodat. informacje i objaśnienia", "C4", "Zasady rachunkowości");
            return xlsx;
        }

        // The steps of Write(), in its order; returns the data error flag.
        private static bool Write(BankWZlotychDemoWriter writer, string xlsx, out string xml)
        {
            bool blad = false;
            xml = ReportTestHelper.Write(writer, xlsx, x =>
            {
                // Prefixes are declared on the root so that child elements written in those
                // namespaces use them.
                x.WriteStartElement("Bank", Sf + "BankWZlotych");
                x.WriteAttributeString("xmlns", "dtsf", null, Sf + "DefinicjeTypySprawozdaniaFinansowe/");
                x.WriteAttributeString("xmlns", "etd", null, "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/");
                x.WriteAttributeString("xmlns", "bnk", null, Sf + "BankStruktury");
                x.WriteAttributeString("xmlns", "tns", null, Sf + "BankWZlotych");
                writer.getWprowadzenie(x);
                writer.getRZiS(x, ref blad);
                writer.getDodInfo(x, ref blad);
                x.WriteEndElement();
            });
            return blad;
        }
    }
}
