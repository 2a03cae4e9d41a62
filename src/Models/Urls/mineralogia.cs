/*
 * Crawls a journal's text index into DataYuan records and hands each record to listeners through
 * events. GetDetailData fetches the index page, and GetYearUrls lists its relative issue links.
 * For each link, GetYuans loads the issue page and pairs article links from GetSources with titles
 * and authors from GettitleAuthors, matching them by position, while GetPub takes year, volume and
 * issue from the link text. The events are invoked directly, so handlers must be attached to all
 * four before GetDetailData is called.
 */
using Ivony.Html;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WindowsFormsApp1.Models.Tempory;

namespace WindowsFormsApp1.Models.Urls
{
    public class mineralogia : WebHtml
    {
        /// <summary>
        /// Index page whose link table lists every issue page; GetDetailData starts here.
        /// </summary>
        public string url
        {
            get
            {
                return "http://www.mineralogia.pl/texts.html";
            }
        }
        /// <summary>
        /// Host used to make relative issue hrefs absolute; it is also stored as ref_domain on
        /// every record.
        /// </summary>
        public string rootUrl
        {
            get
            {
                return "www.mineralogia.pl";
            }
        }
        public string showStr
        {
            get
            {
                return "mineralogia.pl";
            }
        }

        public event EventHandler InsertSuccEvent;
        public event EventHandler InsertErrorEvent;
        public event EventHandler CompleteEvent;
        public event EventHandler ShowProcessEvent;

        /// <summary>
        /// Walks every issue link in order and builds, stamps and emits its records one by one, so
        /// listeners receive records while the crawl is still running.
        /// </summary>
        public void GetDetailData()
        {
            // Item1 is the anchor text, which GetPub parses for year, volume and issue; Item2 is
            // the href.
            List<Tuple<string, string>> yearurls = GetYearUrls(url);
            // The first progress event carries only the total number of issue pages.
            ShowProcessEvent(this, new ShowProces { sum = yearurls.Count });
            int NowSum = 0;
            for (int i = 0; i < yearurls.Count; i++)
            {
                Tuple<string, string> uu = yearurls[i];
                string rUrl = uu.Item2;
                if (!uu.Item2.StartsWith("http")) rUrl = string.Format("http://{0}/{1}", rootUrl, uu.Item2);
                year_issue_vol issueVol;
                List<DataYuan> yuans = GetYuans(new Tuple<string, string>(uu.Item1, rUrl), out issueVol);
                ShowProcessEvent(this, new ShowProces { msg = rUrl + "----" + yuans.Count });
                for (int j = 0; j < yuans.Count; j++)
                {
                    DataYuan y = yuans[j];
                    // GetPub always returns an object, so issueVol is null only when the page
                    // could not be loaded, and then yuans is empty anyway.
                    if (issueVol != null)
                    {
                        y.issue = issueVol.issue;
                        y.vol = issueVol.vol;
                        y.year = issueVol.year;
                    }
                    // Fixed catalogue values and the source page are written onto every record
                    // before it is emitted.
                    y.db_name = "MINI";
                    y.catogry = "05";
                    y.organization = "Mineralogical Society of Poland";
                    y.ref_domain = rootUrl;
                    y.ref_page = rUrl;
                    y.series_name = "Mineralogia Polonica";
                    y.special_no = "EISSN 1899-8526";
                    y.publisher = "Mineralogical Society of Poland";

                    InsertSuccEvent(this, new InsertSucc { yuan = y });
                    NowSum++;
                    // nowNum is the 1-based index of the current issue page; NowSum counts records
                    // across all pages.
                    ShowProcessEvent(this, new ShowProces { sum = yearurls.Count, nowNum = i + 1, NowSum = NowSum });

                }
            }

            // Raised once after all pages, even when no issue links or records were found.
            CompleteEvent(null, null);
        }

        private List<DataYuan> GetYuans(Tuple<string, string> uu, out year_issue_vol yiv)
        {
            // Set first so that the out parameter is defined on the early return.
            yiv = null;
            List<DataYuan> yuans = new List<DataYuan>();
            var doc = Froms.GetHtmlDocument(uu.Item2);
            if (doc == null) return yuans;
            yiv = GetPub(uu.Item1);
            // The article list is expected in the second cell of the third row of the page's first
            // table; if that cell is missing, the page yields no records and no error.
            var table = Froms.GetFirstIHtmlElement(doc.Find("body table tr:nth-child(3) td:nth-child(2)"));
            if (table != null)
            {
                // Both lists are built from the same cell in document order, so entry i of each is
                // taken to describe the same article.
                List<string> sources = GetSources(table);
                List<TitleAuthors> titleAuthors = GettitleAuthors(table);
                // A count mismatch means the positional pairing would attach titles to the wrong
                // links, so no records are produced for that page and it is reported.
                if (sources.Count == titleAuthors.Count)
                {
                    for (int i = 0; i < sources.Count; i++)
                    {
                        DataYuan yy = new DataYuan();
                        yy.source = sources[i];
                        yy.title = titleAuthors[i].title;
                        // authorList stays null for single-line entries and when the second line
                        // starts with "pp"; only the first three authors are kept.
                        if (titleAuthors[i].authorList != null)
                        {
                            int authorCount = titleAuthors[i].authorList.Count;
                            if (authorCount > 0) yy.author1 = titleAuthors[i].authorList[0];
                            if (authorCount > 1) yy.author2 = titleAuthors[i].authorList[1];
                            if (authorCount > 2) yy.author3 = titleAuthors[i].authorList[2];
                        }
                        yuans.Add(yy);
                    }
                }
                else
                {
                    InsertErrorEvent(this, new InsertErr { url = uu.Item2, reason = $"链接数{sources.Count}与标题数{titleAuthors.Count}不符" });
                }
            }
            return yuans;

        }

        private List<string> GetSources(IHtmlElement he)
        {
            List<string> li = new List<string>();
            List<Tuple<string, string>> lti = Froms.GetTextHrefFromAByIHtmlElementList(he.Find("a"));
            // Anchors whose text contains "Abstracts" or "top" are dropped, which leaves one
            // article link per entry; document order is kept so the pairing in GetYuans stays
            // aligned.
            lti.Where(x => !x.Item1.Contains("Abstracts"))
                        .Where(x => !x.Item1.Contains("top"))
                        .ToList()
                        .ForEach(x => li.Add(x.Item2));

            return li;
        }

        private List<TitleAuthors> GettitleAuthors(IHtmlElement he)
        {
            var yios = new List<TitleAuthors>();
            if (he != null)
            {
                // Works on the cell's plain text: it keeps the span from the first marker to the
                // last "top", splits it into one chunk per article, and reads each chunk line by
                // line.
                var titles = he.InnerText();
                var startStr = "Full text";
                var startIndex = titles.IndexOf(startStr);
                // "Abstract" is the fallback start marker for pages that have no "Full text"
                // label.
                if (startIndex == -1)
                {
                    startStr = "Abstract";
                    startIndex = titles.IndexOf(startStr);
                }
                var endIndex = titles.LastIndexOf("top");
                // If either marker is missing, or "top" does not come after the start, the result
                // is empty, and GetYuans then reports a mismatch whenever any links were found.
                if (startIndex >= 0 && endIndex > startIndex)
                {
                    titles = titles.Substring(startIndex, endIndex - startIndex);
                    List<string> yyls = new List<string>();

                    if (titles.Contains("Full text"))
                    {
                        // The span begins with the marker, so the empty leading piece is removed,
                        // and chunk i holds the text that follows the i-th marker.
                        yyls = titles.Split(new string[] { "Full text" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    }
                    else if (titles.Contains("Abstract"))
                    {
                        yyls = titles.Split(new string[] { "Abstract" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    }
                    yyls.ForEach(x =>
                    {
                        // For example, the chunk "Title X\r\nA, B\r\npp. 1-10" gives the title
                        // "Title X" and authors parsed from "A, B" split on commas.
                        var arr = x.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        int count = arr.Count;
                        if (count >= 2)
                        {
                            var titleAtth = new TitleAuthors();
                            titleAtth.title = arr[0];
                            if (!arr[1].Trim().StartsWith("pp")) titleAtth.authorList = Froms.GetAuthorsFromStr(arr[1], ",");
                            yios.Add(titleAtth);
                        }
                        else if (count == 1)
                        {
                            // A chunk on a single line is cut before its last "pp", so "Title Y
                            // pp. 5" becomes "Title Y ".
                            if (x.Contains("pp")) x = x.Substring(0, x.LastIndexOf("pp"));
                            var j = new TitleAuthors { title = x };
                            yios.Add(j);
                        }
                    });
                }
            }
            return yios;
        }
        private year_issue_vol GetPub(string uu)
        {
            // Always returns an object; vol and issue stay unset when the link text yields no
            // volume/issue pair.
            year_issue_vol yv = new year_issue_vol();
            yv.year = Froms.GetYearFromStr(uu);
            var issueVol = Froms.GetVol_IssueFromStr(uu);
            if (issueVol != null)
            {
                yv.vol = issueVol.Item1;
                yv.issue = issueVol.Item2;
            }
            return yv;
        }
        /// <summary>
        /// 获取年份的url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private List<Tuple<string, string>> GetYearUrls(string url)
        {
            // Uses the last table nested in a table row as the issue index; returns an empty list
            // if the page or table is missing.
            List<Tuple<string, string>> ll = new List<Tuple<string, string>>();
            var doc = Froms.GetHtmlDocument(url);
            if (doc == null) return ll;
            var table = doc.Find("body table  tr table").LastOrDefault();
            if (table != null)
            {
                var li = Froms.GetTextHrefFromAByIHtmlElementList(table.Find("a"));
                if (li != null)
                {
                    li.ForEach(x =>
                    {
                        // Only relative hrefs are kept, and GetDetailData prefixes them with the
                        // host.
                        if (!x.Item2.StartsWith("http"))
                            ll.Add(x);
                    });
                }
            }
            return ll;
        }
    }
}
