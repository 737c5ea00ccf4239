/*
 * Runs the description sheet of five writer types with a missing attachment on row 4 and only a
 * description on row 5. It checks that the bad row is marked, the next row's error cell stays
 * empty, the working directory is unchanged and both rows stay siblings in the XML.
 */
using System.Linq;
using System.Xml.Linq;
using eSprawozdania.Xml.Writers;
using JPK.Helpers;
using JPK.Models;
using Xunit;

namespace eSprawozdania.Tests
{
    public class AttachmentRowsTests
    {
        [Theory]
        [InlineData("BankWZlotychDemo")]
        [InlineData("JednostkaInna")]
        [InlineData("JednostkaMala")]
        [InlineData("ZakladUbezpieczen")]
        [InlineData("JednostkaOP")]
        public void MissingAttachmentIsMarkedAndTheNextRowStaysCleanBesideIt(string name)
        {
            var type = (JpkType)System.Enum.Parse(typeof(JpkType), name);
            string xlsx = ReportTestHelper.CreateFromTemplate(type, new ReportModel { SprawozdanieKod = type.ToString() });
            ReportTestHelper.Fill(xlsx, "Dodat. informacje i objaśnienia", "D4", "brak.pdf", "C5", "Druga");
            Writer writer = type == JpkType.BankWZlotychDemo ? new BankWZlotychDemoWriter(xlsx)
                : type == JpkType.JednostkaInna ? new JednostkaInnaWriter(xlsx, "zl")
                : type == JpkType.JednostkaMala ? new JednostkaMalaWriter(xlsx, "zl")
                : type == JpkType.ZakladUbezpieczen ? new ZakladUbezpieczenWriter(xlsx, "zl")
                : (Writer)new JednostkaOPWriter(xlsx, "zl");
            bool blad = false;
            string currentDirectory = System.IO.Directory.GetCurrentDirectory();
            string xml = ReportTestHelper.Write(writer, xlsx, w =>
            {
                w.WriteStartElement("Sprawozdanie");
                ((dynamic)writer).getDodInfo(w, ref blad);
                w.WriteEndElement();
            });

            Assert.True(blad);
            Assert.Equal("Plik nie istnieje.", ReportTestHelper.Cell(xlsx, "Dodat. informacje i objaśnienia", "E4"));
            Assert.Equal("", ReportTestHelper.Cell(xlsx, "Dodat. informacje i objaśnienia", "E5"));
            Assert.Equal(currentDirectory, System.IO.Directory.GetCurrentDirectory());
            var rows = XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "DodatkoweInformacjeIObjasnienia").ToList();
            // Row 4 still yields an element, with an empty first child because C4 is empty, while
            // row 5's first child is "Druga".
            Assert.Equal(new[] { "", "Druga" }, rows.Select(e => (string)e.Elements().First()));
            // A shared parent shows that the failed row's element was closed exactly once.
            Assert.Same(rows[0].Parent, rows[1].Parent);
        }
    }
}
