using System.Collections.Generic;
using System.IO;
using System.Linq;
using WindowsFormsApp1.Models;
using WindowsFormsApp1.Models.Urls;
using Xunit;

namespace WindowsFormsApp1.Tests
{
    [Collection("stub")]
    public class RuleTests
    {
        public RuleTests(Stub stub) { }

        /// <summary>
        /// This one groupInfo div is enough for the worldscientific rule to build its record. The
        /// test traces it to a vol starting with 5, an issue starting with 2, year 2019 and
        /// publish_time "June 2019".
        /// </summary>
        public const string GroupInfoPage = "<html><body><div class=\"groupInfo\">Volume 5, Issue 2, June 2019</div></body></html>";

        /// <summary>
        /// Serves the proceedings list with two issue links but only the first issue's page. A run
        /// therefore yields one record from p1 and one failure for p2.
        /// </summary>
        internal static void IsaetPages()
        {
            Stub.Page("http://www.isaet.org/proceeding.php?type=5",
                "<div class='innerContent'><table><tr><td><a href='http://www.isaet.org/p1.php'>Vol 3 Issue 1 (2015)</a></td>" +
                "<td><a href='http://www.isaet.org/p2.php'>Vol 3 Issue 2 (2015)</a></td></tr></table></div>");
            Stub.Page("http://www.isaet.org/p1.php",
                "<div class='frontmain'><h1>International Journal of Mining, Metallurgy and Mechanical Engineering</h1></div>" +
                "<div class='innerContent'><table><tr><td><table><tr><td><strong><a href='http://www.isaet.org/a1.pdf'>Paper One</a></strong></td></tr>" +
                "<tr><td><p>A. Smith, B. Jones and C. Lee</p></td></tr></table></td></tr></table></div>" +
                "<div class='footer'><div class='footer_left'>ISAET</div></div>");
        }

        [Fact]
        public void WorldscientificBuildsTheIssueRecordOrReportsAnUnreachablePage()
        {
            // With no page at the issue list, the run builds nothing but still reports one error
            // and completes once.
            Stub.Page("https://www.worldscientific.com/loi/mre", null);
            var failed = new RuleRun(new worldscientific());
            Assert.Empty(failed.Records);
            Assert.Single(failed.Errors);
            Assert.Equal(1, failed.Completed);

            Stub.Page("https://www.worldscientific.com/loi/mre", GroupInfoPage);
            var run = new RuleRun(new worldscientific());
            var y = Assert.Single(run.Records);
            Assert.Equal(2019, y.year);
            Assert.Equal("June 2019", y.publish_time);
            // Only the first character is checked, so vol and issue may carry more text after the
            // number.
            Assert.StartsWith("5", y.vol);
            Assert.StartsWith("2", y.issue);
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void SpringerCountsTheArticleLinksOfItsIssuePage()
        {
            // Two of the three toc items are marked no-access. For this page the first progress
            // report carries sum 1 and the last one sum 2.
            Stub.Page("https://link.springer.com/journal/10230/1/4/page/1",
                "<div class='toc-item no-access'><h3><a href='/article/1'>A</a></h3></div>" +
                "<div class='toc-item no-access'><h3><a href='/article/2'>B</a></h3></div>" +
                "<div class='toc-item'><h3><a href='/article/3'>C</a></h3></div>");
            var run = new RuleRun(new springer());
            Assert.Equal(1, run.Progress.First().sum);
            Assert.Equal(2, run.Progress.Last().sum);
        }

        [Fact]
        public void SmenetReadsAnAbstractPage()
        {
            // Every id from 7712 to 10000, 2289 pages in all, gets an empty page, so those
            // requests succeed but yield no record and no error.
            for (int id = 7712; id <= 10000; id++)
                Stub.Page("http://me.smenet.org/abstract.cfm?articleID=" + id, "");
            Stub.Page("http://me.smenet.org/abstract.cfm?articleID=7711",
                "<div class='main_block'><div class='internal_block'><h1>Shaft Sinking</h1><h2>Mining<br>A. Smith; B. Jones</h2>" +
                "<div>ABSTRACT: Deep shafts.</div><center><div>March 2015</div><span>Vol. 67 No. 3</span></center></div></div>");
            var run = new RuleRun(new smenet());
            var y = Assert.Single(run.Records);
            Assert.Equal("Shaft Sinking", y.title);
            // The h2 holds the subject before the br and the authors after it, split on ";". That
            // gives two names, and author3 stays null.
            Assert.Equal(new[] { "A. Smith", "B. Jones", null }, new[] { y.author1, y.author2, y.author3 });
            // The "ABSTRACT: " prefix is dropped from the description.
            Assert.Equal("Deep shafts.", y.description);
            // "March 2015" gives year 2015 and month 3, and "Vol. 67 No. 3" gives vol 67 and issue
            // 3.
            Assert.Equal((2015, 3, "67", "3"), (y.year, y.month, y.vol, y.issue));
            Assert.Equal("http://me.smenet.org/abstract.cfm?articleID=7711", y.ref_page);
            // The walk goes on through the empty pages up to id 10000.
            Assert.Equal(10000, run.Progress.Last().NowSum);
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void IsaetReadsProceedingsAndReportsAMissingPage()
        {
            IsaetPages();
            var run = new RuleRun(new isaet());
            var y = Assert.Single(run.Records);
            // The title and source come from the link inside strong on the p1 page.
            Assert.Equal(("Paper One", "http://www.isaet.org/a1.pdf"), (y.title, y.source));
            // "A. Smith, B. Jones and C. Lee" is split at the commas and at "and".
            Assert.Equal(new[] { "A. Smith", "B. Jones", "C. Lee" }, new[] { y.author1, y.author2, y.author3 });
            // These come from the link text "Vol 3 Issue 1 (2015)" on the proceedings list, not
            // from the issue page.
            Assert.Equal(("3", "1", 2015), (y.vol, y.issue, y.year));
            // The organization is the footer_left text. The ISSN text appears on none of the
            // pages, so it comes from the rule itself.
            Assert.Equal(("ISAET", "ISSN 2320-4052; EISSN 2320-4060"), (y.organization, y.special_no));
            // The single failure names the issue page that has no content.
            Assert.Equal("http://www.isaet.org/p2.php", Assert.Single(run.Errors).url);
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void MineralogiaPairsTitlesAndAuthorsWithTheirLinks()
        {
            // The issue link text "Vol 45 No 2 2014" gives vol 45, issue 2 and year 2014 for every
            // record of that issue.
            Stub.Page("http://www.mineralogia.pl/texts.html",
                "<html><body><table><tr><td><table><tr><td><a href='vol1.html'>Vol 45 No 2 2014</a></td></tr></table></td></tr></table></body></html>");
            Stub.Page("http://www.mineralogia.pl/vol1.html",
                "<html><body><table><tr><td>head</td></tr><tr><td>menu</td></tr><tr><td>left</td><td>Contents<br>" +
                "<a href='a1.pdf'>Full text</a><br>First Title<br>A. Smith, B. Jones<br>" +
                "<a href='a2.pdf'>Full text</a><br>Second Title<br>pp. 5-9<br><a href='#'>top</a></td></tr></table></body></html>");
            var run = new RuleRun(new mineralogia());
            Assert.Equal(2, run.Records.Count);
            // source keeps the relative href "a1.pdf", while ref_page is the absolute issue URL.
            Assert.Equal(("a1.pdf", "First Title", "A. Smith", "B. Jones"), (run.Records[0].source, run.Records[0].title, run.Records[0].author1, run.Records[0].author2));
            Assert.Equal(("a2.pdf", "Second Title", null), (run.Records[1].source, run.Records[1].title, run.Records[1].author1));
            Assert.All(run.Records, y => Assert.Equal(("45", "2", 2014, "http://www.mineralogia.pl/vol1.html"), (y.vol, y.issue, y.year, y.ref_page)));
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void MetaljournalWalksYearsIssuesAndAbstracts()
        {
            Stub.Page("http://www.metaljournal.com.ua/english-edition/archive/",
                "<div class='journal-year-pagination'><a href='/english-edition/archive/2015/'>2015</a></div>");
            Stub.Page("http://www.metaljournal.com.ua/english-edition/archive/2015/",
                "<div class='journal_title'><a href='/issue-2015-7/'>Vol. 7, No. 12</a></div>" +
                "<div class='journal_title'><a href='/issue-2015-8/'>Vol. 8, November</a></div>");
            Stub.Page("http://www.metaljournal.com.ua/issue-2015-7/",
                "<div id='js_container'><p><strong>Rolling Mills </strong><em>A. Smith, B. Jones</em>" +
                "<a href='http://www.metaljournal.com.ua/abs1/'>Abstract</a><a href='http://www.metaljournal.com.ua/a1.pdf'>PDF</a></p></div>");
            Stub.Page("http://www.metaljournal.com.ua/abs1/", "<div class='content'><p>Abstract</p><p>Hot rolling.</p></div>");
            // An issue without a number, whose abstract page has nothing after its "Abstract" paragraph.
            Stub.Page("http://www.metaljournal.com.ua/issue-2015-8/",
                "<div id='js_container'><p><strong>Casting</strong><a href='http://www.metaljournal.com.ua/abs2/'>Abstract</a><a href='http://www.metaljournal.com.ua/a2.pdf'>PDF</a></p></div>");
            Stub.Page("http://www.metaljournal.com.ua/abs2/", "<div class='content'><p>Abstract</p></div>");
            var run = new RuleRun(new metaljournal());
            Assert.Equal(2, run.Records.Count);
            // abs2 has nothing after its "Abstract" paragraph, so the second record has a null
            // description.
            Assert.Equal(("Casting", null, "8", null), (run.Records[1].title, run.Records[1].description, run.Records[1].vol, run.Records[1].issue));
            var y = run.Records[0];
            // The trailing space of "Rolling Mills " is trimmed, and the em text is split at the
            // comma.
            Assert.Equal(("Rolling Mills", "A. Smith", "B. Jones"), (y.title, y.author1, y.author2));
            // The description is the paragraph after "Abstract" on the abstract page. The source
            // is the PDF link beside it.
            Assert.Equal(("Hot rolling.", "http://www.metaljournal.com.ua/a1.pdf"), (y.description, y.source));
            // The year 2015 is taken from the year page on which the issue was listed.
            Assert.Equal((2015, "7", "12"), (y.year, y.vol, y.issue));
            Assert.Equal("http://www.metaljournal.com.ua/issue-2015-7/", y.ref_page);
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void InteresjournalsReadsIssueArticlesAndAbstracts()
        {
            Stub.Page("https://www.interesjournals.org/geology-mining/archive.html",
                "<nav class='nav row'><a href='https://www.interesjournals.org/geology-mining/issue1.html'>Vol 3</a></nav>");
            Stub.Page("https://www.interesjournals.org/geology-mining/issue1.html",
                "<div class='col-12 col-sm-6'><p>Published by X. Interes Press</p></div>" +
                "<div class='col-12 col-sm-9 text-justify'><h2>Volume 3, Issue 2 (2014)</h2></div>" +
                "<ul><li class='list-group-item px-0'><h6 class='fweight-400 mb-2'><a href='#'>Paper A</a></h6>" +
                "<p class='mb-2 font-size-14'>A. Smith, B. Jones and C. Lee</p><p class='mb-0'>" +
                "<a href='https://www.interesjournals.org/abs1.html'>Abstract</a><a href='https://www.interesjournals.org/full1.pdf'>Full Article</a></p></li></ul>");
            Stub.Page("https://www.interesjournals.org/abs1.html", "<div class='col-12 col-sm-9 text-justify'><p>Ore bodies.</p></div>");
            var run = new RuleRun(new interesjournals());
            var y = Assert.Single(run.Records);
            // The names are split at "," and "and": the second keeps its leading space, and the
            // test trims the third.
            Assert.Equal(("Paper A", "A. Smith", " B. Jones", "C. Lee"), (y.title, y.author1, y.author2, y.author3.Trim()));
            // The description keeps a trailing "\r\n" after the abstract paragraph's text.
            Assert.Equal(("https://www.interesjournals.org/full1.pdf", "Ore bodies.\r\n"), (y.source, y.description));
            // "Volume 3, Issue 2 (2014)" gives vol 3, issue 2 and year 2014.
            Assert.Equal(("Interes Press", "3", "2", 2014), (y.publisher, y.vol, y.issue, y.year));
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void HrcakCrawlsFromTheTwentyFourthYear()
        {
            // Builds the 24 year links /y1 to /y24, of which only /y24 is given a page.
            string years = string.Concat(Enumerable.Range(1, 24).Select(i => $"<a href='/y{i}'>{i}</a> "));
            Stub.Page("https://hrcak.srce.hr/rgn-zbornik", $"<table><tr><td id='sadrzaj'><table class='spaced'><tr><td>{years}</td></tr></table></td></tr></table>");
            Stub.Page("https://hrcak.srce.hr/y24",
                "<table><tr class='bg-odd'><td><a href='/issue1'>1</a></td></tr><tr class='bg-even'><td><a href='/issue2'>2</a></td></tr></table>");
            // The h1's second link gives vol 30, issue 2, year 2015 and month 6. Below it, the
            // paragraphs hold the type, the title, the authors in strong and the abstract after
            // its "Abstract" line. The keywords after "Keywords" become the subject, and the
            // download link becomes the source.
            string article = "<table id='downloads'><tr><td><a href='/file/1'>PDF</a></td></tr></table>" +
                "<table><tr><td id='sadrzaj'><h1><a href='#'>RGN</a> <a href='#'>Vol. 30 No. 2 June 2015</a></h1>" +
                "<p>Original scientific paper</p><p>Drilling Fluids</p><p><strong>Ana Horvat</strong> ; <strong>Ivo Ivic</strong></p>" +
                "<p class='al-j'>Abstract<br>Mud weight.</p><p>Keywords<br>mining; drilling</p></td></tr></table>";
            Stub.Page("https://hrcak.srce.hr/issue1", article);
            // The second issue's abstract is its last paragraph: no subject follows it.
            Stub.Page("https://hrcak.srce.hr/issue2", article.Replace("<p>Keywords<br>mining; drilling</p>", ""));
            // Cleared under its lock so that the list holds only this run's requests.
            lock (Stub.Requested) Stub.Requested.Clear();
            var run = new RuleRun(new hrcak());
            Assert.Equal(2, run.Records.Count);
            var y = run.Records[0];
            Assert.Equal(("Drilling Fluids", "Ana Horvat", "Ivo Ivic"), (y.title, y.author1, y.author2));
            Assert.Equal(("Mud weight.", "mining; drilling"), (y.description, y.subject));
            Assert.Equal(("30", "2", 2015, 6), (y.vol, y.issue, y.year, y.month));
            // The relative /file/1 is made absolute on the site's host.
            Assert.Equal("https://hrcak.srce.hr/file/1", y.source);
            // Without a keywords paragraph the subject is null, but the abstract is still read.
            Assert.Equal(("Mud weight.", null), (run.Records[1].description, run.Records[1].subject));
            // y23 is never requested: the crawl starts from the 24th year link, not the one before
            // it.
            Assert.DoesNotContain("hrcak.srce.hr/y23", Stub.Requested);
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void IasjReadsLabelledArticleFields()
        {
            Stub.Page("https://www.iasj.net/iasj?func=issues&jId=225&uiLanguage=en",
                "<div id='issues'><table><tr><td><a href='/iasj?func=issueTOC&isId=1'>2015</a></td></tr></table></div>");
            // The issue and article pages are registered under http, the scheme the rule uses for
            // the links it follows from the https issue list.
            Stub.Page("http://www.iasj.net/iasj?func=issueTOC&isId=1",
                "<div id='result'><div class='data'><b><a href='/iasj?func=fulltext&aId=1'>Paper</a></b></div></div>");
            Stub.Page("http://www.iasj.net/iasj?func=fulltext&aId=1",
                "<div id='footerLeft'><a href='#'>University of Baghdad</a></div>" +
                "<div style='float:left; width:80%'><a href='#'>\u0645\u062c\u0644\u0629 Iraqi Journal of Science</a> " +
                "<strong>ISSN</strong>: 0067-2904 <strong>Year</strong>: 2015 <strong>Volume</strong>: 56 <strong>Issue</strong>: 2 " +
                "<h2>Paper Title</h2><p><a href='#'>Ali Hassan</a>, <a href='#'>Sara Ahmed</a></p></div>" +
                "<h3><a href='/download/1.pdf'>Download</a></h3><h3>Abstract</h3>Irrigation losses.");
            var run = new RuleRun(new IASJ());
            var y = Assert.Single(run.Records);
            Assert.Equal(("Paper Title", "Ali Hassan", "Sara Ahmed"), (y.title, y.author1, y.author2));
            // The Arabic word before the English journal name is dropped, and the organization is
            // the footerLeft link text.
            Assert.Equal(("Iraqi Journal of Science", "ISSN 0067-2904", "University of Baghdad"), (y.series_name, y.special_no, y.organization));
            Assert.Equal((2015, "56", "2"), (y.year, y.vol.Trim(), y.issue.Trim()));
            // The description is the text after the "Abstract" h3. The download link is made
            // absolute over http.
            Assert.Equal(("Irrigation losses.", "http://www.iasj.net/download/1.pdf"), (y.description, y.source));
            Assert.Empty(run.Errors);
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void MineralogicalrecordReadsTheIssuesOfEachYear()
        {
            // Wraps content in two nested tables, the layout the rule reads both page types from.
            string nest(string inner) => $"<html><body><table><tr><td><table><tr><td>{inner}</td></tr></table></td></tr></table></body></html>";
            // The year page holds a menu table, a table with the year link and then the issue
            // table with "Vol. 2, No. 1".
            Stub.Page("https://mineralogicalrecord.com/issues.asp?pubyear=1970", nest(
                "<table><tr><td>menu</td></tr></table>" +
                "<table><tr><td><table><tr><td><a href='issues.asp?pubyear=1970'>1970</a></td></tr></table></td></tr></table>" +
                "<table><tr><td><a href='issue.asp?id=1'>Vol. 2, No. 1</a></td></tr></table>"));
            // The h1 gives year 1971 and month 1 from "January 1971", though the issue is listed
            // under pubyear=1970.
            Stub.Page("https://mineralogicalrecord.com/issue.asp?id=1", "<h1>The Mineralogical Record \u2014 Vol. 2, No. 1 \u2014 January 1971</h1>" + nest(
                "<table><tr><td><table>" +
                "<tr><td>Title One</td><td>p. 3</td></tr><tr><td><em>John Doe</em></td></tr><tr><td><img src='x.gif'></td></tr>" +
                "<tr><td>Notes</td></tr><tr><td>p. 10</td><td>Jane Roe</td><td>x</td></tr><tr><td><img src='x.gif'></td></tr>" +
                "<tr><td>Last Title</td><td>p. 20</td></tr><tr><td><em>Ann Poe</em></td></tr>" +
                "</table></td></tr></table>"));
            var run = new RuleRun(new mineralogicalrecord());
            Assert.Equal(new[] { ("Title One", "John Doe"), ("Notes p. 10", "Jane Roe"), ("Last Title", "Ann Poe") }, run.Records.Select(y => (y.title, y.author1)));
            Assert.All(run.Records, y => Assert.Equal(("2", "1", 1971, 1, "January 1971"), (y.vol, y.issue, y.year, y.month, y.publish_time)));
            Assert.Equal(1, run.Completed);
        }

        [Fact]
        public void PubsReadsTheIssuePagesOfItsSavedYearLinks()
        {
            var rule = new pubs();
            // The rule reads its year links from this saved tab-separated file rather than from a
            // site page.
            Froms.WriteTxt(rule.hrefsYearPath, "https://pubs.acs.org/toc/ancham/1/1\thttps://pubs.acs.org/toc/ancham/1/2");
            Stub.Page("https://pubs.acs.org/toc/ancham/1/1", "<h2><a href='/doi/1'>One</a></h2>");
            Stub.Page("https://pubs.acs.org/toc/ancham/1/2", "<h2><a href='/doi/2'>Two</a></h2>");
            lock (Stub.Requested) Stub.Requested.Clear();
            try
            {
                var run = new RuleRun(rule);
                Assert.Equal(1, run.Completed);
                // Exactly the two saved links are fetched, in file order, each recorded as host
                // and path.
                Assert.Equal(new[] { "pubs.acs.org/toc/ancham/1/1", "pubs.acs.org/toc/ancham/1/2" }, Stub.Requested);
            }
            finally
            {
                // The file is removed even when an assertion fails, so no later run of the rule
                // reads these links.
                File.Delete(rule.hrefsYearPath);
            }
        }

        [Fact]
        public void SciencedirectReadsItsArticleListsAndSkipsKnownArticles()
        {
            // The rule keeps its list and its err files in this folder. It is emptied first so
            // that exactly one err file exists after the run.
            string dir = @"C:\Users\Administrator\Desktop\caiji\sciencedirect";
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // Three relative article paths. The trailing tab adds no fourth entry.
            File.WriteAllText(Path.Combine(dir, "list.txt"), "/science/article/pii/A1\t/science/article/pii/A2\t/science/article/pii/A3\t");
            // A3 is an interstitial page with none of the article's elements.
            Stub.Page("https://www.sciencedirect.com/science/article/pii/A3", "<html><body><p>Please wait</p></body></html>");
            Stub.Page("https://www.sciencedirect.com/science/article/pii/A1",
                "<h2 id='publication-title'><a>International Journal of Rock Mechanics and Mining Sciences &amp; Geomechanics Abstracts</a></h2>" +
                "<div class='publication-volume'><span class='size-m'>Volume 33, Issue 8, December 1996, Pages 1-10</span></div>" +
                "<h1 class='Head'><span class='title-text'>Rock Joints</span></h1>" +
                "<div id='author-group'><a><span class='text given-name'>John</span> <span class='text surname'>Smith</span></a></div>" +
                "<div id='aep-abstract-sec-id5'>Shear tests.</div><div id='doi-link'><a>https://doi.org/10.1016/0148-9062(96)00001-1</a></div>");
            // Only A2's md5 is known, so A2 is refused as already stored while A1 and A3 are
            // fetched.
            Form1.allMd5Dic = new Dictionary<string, int> { { Froms.GetMd5("https://www.sciencedirect.com/science/article/pii/A2"), 0 } };
            // Runs on a task bounded to a minute because failed articles are retried.
            var task = System.Threading.Tasks.Task.Run(() => new RuleRun(new sciencedirect()));
            Assert.True(task.Wait(60000), "the retries did not end");
            var run = task.Result;
            var y = Assert.Single(run.Records);
            Assert.Equal(("Rock Joints", "John Smith", "Shear tests."), (y.title, y.author1, y.description));
            // Both values come from the DOI "10.1016/0148-9062(96)00001-1": the identifier drops
            // the "10.1016/" prefix, and the ISSN is the part before "(".
            Assert.Equal(("ISSN 0148-9062", "DOI 0148-9062(96)00001-1"), (y.special_no, y.identifier));
            // "Volume 33, Issue 8, December 1996, Pages 1-10" gives vol 33, issue 8, the
            // lowercased "december 1996", month 12 and year 1996. The pages part is dropped.
            Assert.Equal(("33", "8", "december 1996", 12, 1996), (y.vol, y.issue, y.publish_time, y.month, y.year));
            // The known article and the empty page are saved to an err file in the folder, retried once and fail again.
            Assert.Equal(2, run.Errors.Count(e => e.reason.Contains("经排重")));
            Assert.Equal(2, run.Errors.Count(e => e.reason == "没有任何数据"));
            // The err file lists the two failing paths separated by a tab, with no trailing tab.
            Assert.Equal("/science/article/pii/A2\t/science/article/pii/A3", File.ReadAllText(Assert.Single(Directory.GetFiles(dir, "err*.txt"))));
            // The last progress report shows 2 of 2.
            Assert.Equal((2, 2), (run.Progress.Last().sum, run.Progress.Last().NowSum));
            Assert.Equal(1, run.Completed);
        }
    }
}
