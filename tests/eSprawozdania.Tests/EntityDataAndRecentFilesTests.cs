/*
 * Checks three things. ReportsList keeps one entry per SprawozdanieKod, with the last save winning
 * and an unknown code giving a model with only that code. RecentFileList keeps the newest files
 * per code and extension without duplicates, and FileHelper numbers a default name that is already
 * taken.
 */
using System;
using System.IO;
using System.Linq;
using JPK.Helpers;
using JPK.Models;
using Xunit;

namespace eSprawozdania.Tests
{
    public class EntityDataAndRecentFilesTests
    {
        [Fact]
        public void EntityDataIsSavedAndLoadedPerReportType()
        {
            var reports = new ReportsList();
            reports.SaveData(new ReportModel { SprawozdanieKod = "A", PelnaNazwa = "Firma A" });
            reports.SaveData(new ReportModel { SprawozdanieKod = "B", PelnaNazwa = "Firma B" });
            reports.SaveData(new ReportModel { SprawozdanieKod = "A", PelnaNazwa = "Firma A2" });

            Assert.Equal("Firma A2", reports.GetData("A").PelnaNazwa);
            Assert.Equal("Firma B", reports.GetData("B").PelnaNazwa);
            var unknown = reports.GetData("C");
            Assert.Equal("C", unknown.SprawozdanieKod);
            Assert.Null(unknown.PelnaNazwa);
        }

        [Fact]
        public void RecentFilesKeepTheNewestWithoutDuplicates()
        {
            var recent = new RecentFileList();
            // Adding MaxNumberOfFiles + 1 files drops the oldest, f0. Re-adding f1 moves it to the
            // end instead of duplicating it, and removing f2 leaves f3 to fMax followed by f1,
            // which Range(3, MaxNumberOfFiles - 2) builds.
            for (int i = 0; i <= AppConfig.MaxNumberOfFiles; i++)
                recent.AddFile("f" + i, "A", ".xlsx");
            recent.AddFile("f1", "A", ".xlsx");
            recent.AddFile("x", "A", ".xml");
            recent.RemoveFile("f2", "A", ".xlsx");

            var expected = Enumerable.Range(3, AppConfig.MaxNumberOfFiles - 2).Select(i => "f" + i).Concat(new[] { "f1" });
            Assert.Equal(expected, recent.GetData("A", ".xlsx").Select(f => f.Path));
            Assert.Equal(new[] { "x" }, recent.GetData("A", ".xml").Select(f => f.Path));
        }

        [Fact]
        public void DefaultNamesNumberATakenName()
        {
            string tmp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Assert.Equal("name.xml", FileHelper.GetDefaultXmlName(tmp, "name"));
            File.WriteAllText(Path.Combine(tmp, "name.xml"), "");
            Assert.Equal("name (1).xml", FileHelper.GetDefaultXmlName(tmp, "name"));
            File.WriteAllText(Path.Combine(tmp, "name (1).xml"), "");
            Assert.Equal("name (2).xml", FileHelper.GetDefaultXmlName(tmp, "name"));
            // Numbering is per extension: name (1).xml exists, yet the taken name.xlsx gives name
            // (1).xlsx.
            File.WriteAllText(Path.Combine(tmp, "name.xlsx"), "");
            Assert.Equal("name (1).xlsx", FileHelper.GetDefaultExcelName(tmp, "name"));
        }
    }
}
