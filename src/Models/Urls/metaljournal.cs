/*
 * Scrapes a journal archive in three levels. GetYears reads the year links, and GetYearGroup turns
 * each year page into issue links paired with year, volume and issue. GetDetailData then fetches
 * each issue through GetYuans, stamps fixed journal fields and the issue's numbers on every
 * record, and raises it. GetYuans builds one record per paragraph of the issue's content block and
 * makes a further request through GetDescription for an abstract. Year and issue hrefs are joined
 * to the host from rootUrl over http. GetpublicYuan and reg read the year, volume and number from
 * a file name instead.
 */
using Ivony.Html;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WindowsFormsApp1.Models.Tempory;

namespace WindowsFormsApp1.Models.Urls
{
    class metaljournal : WebHtml
    {
        public string url
        {
            get
            {
                return "http://www.metaljournal.com.ua/english-edition/archive/";
            }
        }
        public string rootUrl
        {
            get
            {
                return "www.metaljournal.com.ua";
            }
        }
        public string showStr
        {
            get
            {
                return "metaljournal.com";
            }
        }
        public event EventHandler InsertSuccEvent;
        public event EventHandler InsertErrorEvent;
        public event EventHandler CompleteEvent;
        public event EventHandler ShowProcessEvent;
        public void GetDetailData()
        {
            List<Tuple<string, int>> years = GetYears(url);
            // While links are being collected, sum first holds the year count, then the number of
            // issue links gathered so far.
            ShowProcessEvent(this, new ShowProces { sum = years.Count });
            List<Tuple<string, year_issue_vol>> all = new List<Tuple<string, year_issue_vol>>();
            years.ForEach(year =>
            {
                // The year href is appended to the host as is, and the year parsed from the link
                // text travels with it.
                List<Tuple<string, year_issue_vol>> group = GetYearGroup($"http://{rootUrl}{year.Item1}", year.Item2);
                if (group != null)
                    all.AddRange(group);
                ShowProcessEvent(this, new ShowProces { sum = all.Count });
            });
            // sum is fixed here as the number of issue pages: 3 years of 4 issues give 12.
            int sum = all.Count;
            int haddone = 0;
            for (int i = 0; i < sum; i++)
            {
                string uu = $"http://{rootUrl}{all[i].Item1}";
                year_issue_vol yvi = all[i].Item2;
                var yuans = GetYuans(uu);
                // An issue page that failed to load is skipped without an error event.
                if (yuans == null)
                    continue;
                yuans.ForEach(y =>
                {
                    y.db_name = "MINI";
                    y.catogry = "06";
                    y.organization = @"""Metaljournal"" publishing ";
                    y.ref_page = uu;
                    y.ref_domain = rootUrl;
                    y.series_name = "Metallurgical and Mining Industry";
                    y.special_no = "ISSN 2076-0507";
                    y.publisher = @"""Metaljournal"" publishing";
                    // Volume and issue come from the year page's link text; year is the number
                    // parsed from the year link, or 0 if that text was not a number.
                    if (yvi != null)
                    {
                        y.year = yvi.year;
                        y.vol = yvi.vol;
                        y.issue = yvi.issue;
                    }
                    InsertSuccEvent.Invoke(this, new InsertSucc { yuan = y });
                    haddone++;
                    // nowNum is the one-based issue index and NowSum the running record count; msg
                    // pairs the issue address with its number of records.
                    ShowProcessEvent(this, new ShowProces { sum = sum, nowNum = i+1, NowSum = haddone, msg = uu+"---"+yuans.Count});
                });
            }
            // Raised with a null sender and null arguments once all issue pages are processed.
            CompleteEvent(null, null);
        }

        /// <summary>
        /// Reads year, volume and number from the last path segment of an address through reg, and
        /// returns null when there is no segment or it does not match.
        /// </summary>
        private DataYuan GetpublicYuan(string ref_page)
        {
            DataYuan dy = null;
            string fileName = ref_page.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                if (reg.IsMatch(fileName))
                {
                    dy = new DataYuan();
                    string year = reg.Match(fileName).Groups["year"].Value;
                    int a = 0;
                    if (int.TryParse(year, out a))
                        dy.year = a;
                    // Each group re-runs the match on the same name, which gives the same result
                    // as the first match.
                    dy.vol = reg.Match(fileName).Groups["vol"].Value;
                    dy.issue = reg.Match(fileName).Groups["no"].Value;
                }
            }
            return dy;
        }

        List<DataYuan> GetYuans(string uu)
        {
            List<DataYuan> yuans = null;
            IHtmlDocument doc = Froms.GetHtmlDocument(uu);
            if (doc == null)
            {
                // A failed load shows a modal message box and returns null, so the run waits until
                // the box is closed.
                MessageBox.Show($"{uu}加载失败！");
                return null;
            }
            // Each paragraph in the container is a possible article.
            IEnumerable<IHtmlElement> pList = doc.Find("div#js_container p");
            if (pList == null)
                return null;
            yuans = new List<DataYuan>();
            pList.ToList().ForEach(p =>
            {
                DataYuan yuanb = null;
                //处理author1,2,3
                IHtmlElement emE = Froms.GetFirstIHtmlElement(p.Find("em"));
                // Authors come from the first em element, split on commas by GetAuthorsFromStr;
                // only the first three are kept.
                List<string> authorList = emE?.InnerText().GetAuthorsFromStr(new string[] { "," });
                if (authorList != null)
                {
                    if (yuanb == null)
                        yuanb = new DataYuan();
                    int a = authorList.Count;
                    if (a > 0)
                        yuanb.author1 = authorList[0];
                    if (a > 1)
                        yuanb.author2 = authorList[1];
                    if (a > 2)
                        yuanb.author3 = authorList[2];
                }
                IHtmlElement titleE = Froms.GetFirstIHtmlElement(p.Find("strong"));
                if (titleE != null)
                {
                    if (yuanb == null)
                        yuanb = new DataYuan();
                    yuanb.title = titleE.InnerText().Trim();
                }
                IEnumerable<IHtmlElement> alist = p.Find("a");
                if (alist != null)
                {
                    // With two or more links, the first is taken as the abstract page and fetched
                    // for a description. The last link always gives the source, so a single link
                    // sets only the source.
                    if (alist.Count() > 1)
                    {
                        if (yuanb == null)
                            yuanb = new DataYuan();
                        string desurl = alist.First().Attribute("href").Value();
                        yuanb.description = GetDescription(desurl);//描述
                    }
                    if (alist.LastOrDefault() != null)
                    {
                        if (yuanb == null)
                            yuanb = new DataYuan();
                        yuanb.source = alist.LastOrDefault().Attribute("href").Value();
                    }
                }
                // Paragraphs with no em, strong or link element produce no record.
                if (yuanb != null)
                    yuans.Add(yuanb);
            });
            return yuans;
        }
        /*获取描述*/
        string GetDescription(string abs)
        {
            // Returns null when the page fails to load or no paragraph follows one that mentions
            // 'abstract'.
            IHtmlDocument absdoc = Froms.GetHtmlDocument(abs);
            if (absdoc != null)
            {
                IEnumerable<IHtmlElement> pList = absdoc.Find("div.content p");
                if (pList != null)
                {
                    List<IHtmlElement> plist = pList.ToList();
                    for (int i = 0; i < plist.Count; i++)
                    {
                        // The abstract is the paragraph right after the first one that mentions
                        // "abstract"; a last paragraph that mentions it has none after it.
                        if (plist[i].InnerText().ToLower().Contains("abstract") && i + 1 < plist.Count)
                        {
                            return plist[i + 1].InnerText();
                        }
                    }
                }
            }
            return null;
        }

        List<Tuple<string, year_issue_vol>> GetYearGroup(string yearurl, int year)
        {
            List<Tuple<string, year_issue_vol>> li = new List<Tuple<string, year_issue_vol>>();
            IHtmlDocument doc = Froms.GetHtmlDocument(yearurl);
            if (doc != null)
            {
                // Each pair holds the link text and the href, used as Item1 and Item2 below.
                List<Tuple<string, string>> aList = Froms.GetTextHrefFromAByIHtmlElementList(doc.Find("div.journal_title a"));
                aList.ForEach(x =>
                {
                    string str = x.Item1;
                    // Link text is split on commas, spaces and periods; the token after a "vol"
                    // word gives the volume and the token after the word "no" gives the issue
                    // number. A label as the last token gives null.
                    List<string> slist = str.Split(new string[] { ",", " ", "." }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    string vol = null, issue = null;
                    // With 'Vol. 7, No. 3' the tokens are Vol, 7, No, 3, giving vol 7 and issue 3;
                    // the issue test matches 'no' only as a whole word, so 'november' is not taken
                    // as the label.
                    for (int i = 0; i < slist.Count; i++)
                    {
                        if (slist[i].Trim().ToLower().Contains("vol"))
                            vol = slist.ElementAtOrDefault(i + 1)?.Trim();
                        else if (Regex.IsMatch(slist[i].Trim().ToLower(), @"^no\b"))
                            issue = slist.ElementAtOrDefault(i + 1)?.Trim();
                    }
                    // The year is the one passed in from the year link, not read from this text.
                    year_issue_vol yivi = new year_issue_vol(year, issue, vol);
                    li.Add(new Tuple<string, year_issue_vol>(x.Item2, yivi));
                });
            }
            return li;
        }
        public metaljournal() { }

        /*获取年份列表*/
        List<Tuple<string, int>> GetYears(string url)
        {
            List<Tuple<string, int>> years = new List<Tuple<string, int>>();
            IHtmlDocument doc = Froms.GetHtmlDocument(url);
            if (doc != null)
            {
                IEnumerable<IHtmlElement> dlist = doc.Find("div.journal-year-pagination a");
                /*年份url列表*/
                if (dlist != null)
                {
                    dlist.ToList().ForEach(a =>
                    {
                        string astr = a.InnerText().Trim();
                        int year = 0;
                        // Link text that is not a number gives year 0, and the link is still kept.
                        int.TryParse(astr, out year);
                        years.Add(new Tuple<string, int>(a.Attribute("href").Value(), year));
                    });
                }
            }
            return years;
        }
        /// <summary>
        /// Named groups year, vol and no are read by GetpublicYuan; year needs four digits and the
        /// others one or more, in that order with any text between.
        /// </summary>
        Regex reg = new Regex(@"(?<year>\d{4}).*(?<vol>\d{1,}).*(?<no>\d{1,})");
    }
}
