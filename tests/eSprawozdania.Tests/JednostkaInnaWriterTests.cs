/*
 * Writes a full JednostkaInna report from a filled template, in zl and in thousands. It checks
 * that no data error is flagged, the KRS is written, amounts have the unit's format and the file
 * passes the matching validator. A second test expects NipException from the introduction when a
 * NIP is set in the entity data.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using Xunit;

namespace eSprawozdania.Tests
{
    public class JednostkaInnaWriterTests
    {
        /// <summary>
        /// nip goes into the entity data, and the first test passes null.
        /// </summary>
        static string Create(JpkType type, string nip)
        {
            return ReportTestHelper.CreateFromTemplate(type, new ReportModel
            {
                SprawozdanieKod = "Jednostka Inna", PelnaNazwa = "Firma Sp. z o.o.", NazwaUlicy = "Polna", NrBudynku = "1",
                KodPocztowy = "00-001", Miejscowosc = "Warszawa", UrzadPocztowy = "Warszawa", Gmina = "Warszawa",
                Powiat = "Warszawa", Wojewodztwo = "mazowieckie", KodPKD = "62.01.Z", NIP = nip, KRS = "0000123456"
            });
        }

        [Theory]
        [InlineData("zl", "1234.50")]
        [InlineData("tys", "1234.5")]
        public void WritesValidReportFromNewTemplate(string unit, string amount)
        {
            bool zl = unit == "zl";
            string xlsx = Create(zl ? JpkType.JednostkaInna : JpkType.JednostkaInnaWTysiacach, null);
            ReportTestHelper.Fill(xlsx, "Wprowadzenie", "B34", "2023-01-01", "B35", "2023-12-31", "B37", false, "E4", true, "E5", true,
                "E11", "Cena nabycia", "E13", "Wariant porównawczy", "E15", "Zgodnie z ustawą", "E17", "Brak");
            foreach (var sheet in new[] { "Aktywa", "Pasywa", "RZiS", "Zestawienie zmian w kapitale", "Rachunek przepływów" })
            {
                for (int row = 3; row <= 5; row++)
                {
                    // Only rows with a value in column D are filled.
                    if (ReportTestHelper.Cell(xlsx, sheet, "D" + row) != null)
                    {
                        ReportTestHelper.Fill(xlsx, sheet, "F" + row, 1234.5, "G" + row, 1234.5);
                    }
                }
            }
            ReportTestHelper.Fill(xlsx, "Dodat. informacje i objaśnienia", "C4", "Brak zdarzeń po dniu bilansowym");
            ReportTestHelper.Fill(xlsx, "Rozliczenie różnicy", "G3", 1234.5, "G4", 1234.5, "G7", 1234.5);

            var writer = new JednostkaInnaWriter(xlsx, unit);
            // Reads the writer's private instance string fields by reflection so that the root
            // name, namespaces and schemaLocation match what the writer uses. A missing field
            // makes GetValue be called on null and throw.
            string F(string name) => (string)typeof(JednostkaInnaWriter).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(writer);
            bool blad = false;
            string xml = ReportTestHelper.Write(writer, xlsx, w =>
            {
                w.WriteStartElement(F("rootName"), F("tns"));
                w.WriteAttributeString("xmlns", "dtsf", null, F("DefinicjeTypySprawozdaniaFinansowe"));
                w.WriteAttributeString("xmlns", "etd", null, F("DefinicjeTypy"));
                w.WriteAttributeString("xmlns", "jin", null, F("JednostkaInnaStruktury"));
                w.WriteAttributeString("xmlns", "tns", null, F("tns"));
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xsi", "schemaLocation", null, F("schemaLocation"));
                writer.getWprowadzenie(w);
                writer.getBilans(w, ref blad);
                writer.getRZiS(w, ref blad);
                writer.getZmianyWKapitale(w, ref blad, "Zestawienie zmian w kapitale");
                writer.getPrzeplywy(w, ref blad, "Rachunek przepływów");
                writer.getDodInfo(w, ref blad);
                w.WriteEndElement();
            });

            Assert.False(blad);
            Assert.Contains("<dtsf:KRS>0000123456</dtsf:KRS>", xml);
            // In thousands 1234.5 stays "1234.5", and in zl it becomes "1234.50". The pattern
            // counts only element text exactly equal to the amount.
            Assert.Equal(27, Regex.Matches(xml, ">" + amount + "<").Count);
            Validator validator = zl ? new JednostkaInna(xlsx) : (Validator)new JednostkaInnaWTysiacach(xlsx);
            // Validate returns an empty string when the file passes.
            Assert.Equal("", ReportTestHelper.Validate(validator, writer.GetXmlPath()));
        }

        [Fact]
        public void RefusesNipOutsideLicence()
        {
            string xlsx = Create(JpkType.JednostkaInna, "5250001009");
            var writer = new JednostkaInnaWriter(xlsx, "zl");
            // The exception comes from getWprowadzenie, so nothing after it in the write runs.
            Assert.Throws<NipException>(() => ReportTestHelper.Write(writer, xlsx, w =>
            {
                w.WriteStartElement("JednostkaInna");
                writer.getWprowadzenie(w);
            }));
        }
    }
}
