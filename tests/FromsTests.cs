using System.Collections.Generic;
using System.IO;
using System.Linq;
using WindowsFormsApp1.Models;
using Xunit;

namespace WindowsFormsApp1.Tests
{
    [Collection("stub")]
    public class FromsTests
    {
        public FromsTests(Stub stub) { }

        private static DataYuan Yuan()
        {
            // author2 is blank on purpose, to show that blank names are dropped from joins and
            // lists.
            return new DataYuan { db_name = "MINI", catogry = "05", title = "T", author1 = "A", author2 = " ", author3 = "C", organ2 = "O", publisher = "P", year = 2019, month = 5 };
        }

        [Fact]
        public void ToJournalsArticleMainTakesAGuiFromTheServiceAndJoinsNames()
        {
            var a = Froms.ToJournals_article_main(Yuan());
            // A gui is 32 lowercase hex digits.
            Assert.Matches("^[0-9a-f]{32}$", a.gui);
            // A gui is fetched afresh on each call, never reused.
            Assert.NotEqual(a.gui, Froms.ToJournals_article_main(Yuan()).gui);
            // The blank author2 is skipped, so A and C are joined as "A; C".
            Assert.Equal(("A; C", "O", "05", "MINI", "P"), (a.authors, a.organs, a.category, a.dbName, a.publisherName));
            Assert.Equal((2019, 5), (a.year, a.month));
        }

        [Fact]
        public void StandardFormatDropsEmptyGroupsAndSaveDataKeepsThemNull()
        {
            var sf = Froms.ToStandardFormat(Yuan());
            // No source or series fields are set, so these groups are null rather than empty
            // lists.
            Assert.Null(sf.source_Json);
            Assert.Null(sf.series_Json);
            Assert.Equal(new[] { "A", "C" }, sf.author_Json.Select(x => x.author));
            Assert.Equal("05", Assert.Single(sf.db_Json).category);
            var save = Froms.ToSaveData(sf);
            Assert.Null(save.source_json);
            Assert.Null(save.description);
            // Each group is stored as a JSON string. Even title becomes a quoted JSON string,
            // "\"T\"", while null groups stay null.
            Assert.Equal("[{\"author\":\"A\"},{\"author\":\"C\"}]", save.author_json);
            Assert.Equal("\"T\"", save.title);
            Assert.Null(Froms.ToStandardFormat(null));
        }

        [Fact]
        public void Md5FilesCountRepeatsAcrossFiles()
        {
            // This is the standard MD5 of "abc" in lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Froms.GetMd5("abc"));
            string dir = Path.GetFullPath("md5-test");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a_md5.txt"), "; x; y; x");
            File.WriteAllText(Path.Combine(dir, "b_md5.txt"), "; x");
            // Entries are split on ";" and empty ones are dropped, and a count holds repeats after
            // the first sighting across all *_md5.txt files. For example, x is seen in a (0),
            // again in a (1) and in b (2), while y is seen once (0).
            Assert.Equal(new Dictionary<string, int> { { "x", 2 }, { "y", 0 } }, Froms.GetMd5Dic(dir));
        }

        [Fact]
        public void ParsersReadVolumeIssueMonthYearAndAuthors()
        {
            Assert.Equal(System.Tuple.Create("12", "3"), Froms.GetVol_IssueFromStr("Vol 12 No 3"));
            Assert.Null(Froms.GetVol_IssueFromStr(" "));
            // "Vol" with no number after it gives null.
            Assert.Null(Froms.GetVol_IssueFromStr("Issue 3 Vol"));
            // Words between the volume and the number are skipped: "Vol 12 November 2019 No. 3"
            // still gives 12 and 3.
            Assert.Equal(System.Tuple.Create("12", "3"), Froms.GetVol_IssueFromStr("Vol 12 November 2019 No. 3"));
            // Month names are matched regardless of case, and a string with no month gives 0. The
            // year is the first four-digit run, or 0 when there is none.
            Assert.Equal(9, Froms.GetMonthFromStr(" 15 SEPTEMBER 2019"));
            Assert.Equal(0, Froms.GetMonthFromStr("2019"));
            Assert.Equal(2019, Froms.GetYearFromStr("May 2019 (3)"));
            Assert.Equal(0, Froms.GetYearFromStr("no year"));
            // Names are trimmed, and the empty entry after the last ";" is dropped.
            Assert.Equal(new[] { "A", "B" }, Froms.GetAuthorsFromStr(" A ; B ;", ";"));
            // The Arabic word is dropped and only the English part is kept.
            Assert.Equal("Iraqi Journal", Froms.GetEng("\u0645\u062c\u0644\u0629 Iraqi Journal"));
        }

        [Fact]
        public void TextFilesHoldTabSeparatedUrls()
        {
            string path = Path.Combine("urls-test", "year.txt");
            if (Directory.Exists("urls-test")) Directory.Delete("urls-test", true);
            // Blank text is not written: WriteTxt returns its message, and reading the path
            // afterwards gives null. Real text gives null from WriteTxt.
            Assert.Equal("啥也没有", Froms.WriteTxt(path, " "));
            Assert.Null(Froms.GetUrlsFromTxt(path, "\t"));
            Assert.Null(Froms.WriteTxt(path, "http://a\t\thttp://b\t"));
            // The empty entries between and after the tabs are dropped.
            Assert.Equal(new[] { "http://a", "http://b" }, Froms.GetUrlsFromTxt(path, "\t"));
        }

        [Fact]
        public void AMissingPageGivesNoDocument()
        {
            // With no page at the URL, both the HTML string and the parsed document are null.
            Assert.Null(Froms.GethtmlStr("http://missing.test/page"));
            Assert.Null(Froms.GetHtmlDocument("http://missing.test/page"));
        }
    }
}
