/*
 * Crawls a magazine archive into DataYuan records in two passes. GetDetailData gets year-page
 * hrefs from GetYears, collects every issue href from each year page through DetailByYear, and
 * then loads each issue page. From each issue page it reads volume, issue and date out of the h1
 * heading and builds one record per article found by GetTitleAuthorElement and GetTitleAuthors.
 * Records, per-page parse failures, progress and completion go out through the four events, which
 * are invoked directly and so need handlers before GetDetailData runs. An issue page that cannot
 * be loaded is reported in a message box and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.IO;
using WindowsFormsApp1.Models.Tempory;
using Ivony.Html;
using Ivony.Html.Parser;

namespace WindowsFormsApp1.Models.Urls
{
    class mineralogicalrecord : WebHtml
    {
        /// <summary>
        /// 所有年份的url
        /// </summary>
        public string url
        {
            get { return "https://mineralogicalrecord.com/issues.asp?pubyear=1970"; }

        }
        /// <summary>
        /// 根域名
        /// </summary>
        public string rootUrl
        {
            get
            {
                return "mineralogicalrecord.com";
            }
        }
        /// <summary>
        /// 站点的标识字符串
        /// </summary>
        public string showStr
        {
            get
            {
                return "mineralogicalrecord.com";
            }
        }

        private string cachePath = Path.Combine(Application.StartupPath, "cache", "mineralogicalrecord_urls.txt");

        /// <summary>
        /// 插入成功的事件
        /// </summary>
        public event EventHandler InsertSuccEvent;
        /// <summary>
        /// 插入失败的事件
        /// </summary>
        public event EventHandler InsertErrorEvent;
        /// <summary>
        /// 成功的时间
        /// </summary>
        public event EventHandler CompleteEvent;
        /// <summary>
        /// 显示进度条事件
        /// </summary>
        public event EventHandler ShowProcessEvent;

        /// <summary>
        /// 获取网站的所有详细数据
        /// </summary>
        public void GetDetailData()
        {
            // The first progress event is raised with null sender and arguments, so handlers must
            // accept a null EventArgs.
            ShowProcessEvent(null, null);
            List<string> yearUrls = GetYears(url);
            // GetYears returns null when the index cannot be fetched or parsed or has no links;
            // the run then completes without any records.
            if (yearUrls == null)
            {
                CompleteEvent(null, null);
                return;
            }
            ShowProcessEvent(null, new ShowProces { sum = yearUrls.Count });
            List<string> detailList = new List<string>();
            //****获取每年的url地址*************
            for (int i = 0; i < yearUrls.Count; i++)
            {
                string yearUrl = string.Format("https://{0}/{1}", rootUrl, yearUrls[i]);
                // Here sum is the number of issue hrefs gathered so far, not the number of years.
                ShowProcessEvent(null, new ShowProces
                {
                    sum = detailList.Count,
                    msg = yearUrl
                });


                // A year page that fails to load gives an empty list and adds nothing.
                List<string> dl = DetailByYear(yearUrl);
                if (dl != null && dl.Count > 0)
                {
                    detailList.AddRange(dl);
                    ShowProcessEvent(null, new ShowProces
                    {
                        sum = detailList.Count
                    });
                }
            }
            // Counts emitted records across all issue pages; it is reported as NowSum.
            int NowSucSum = 0;
            //*******遍历每期的url地址
            for (int i = 0; i < detailList.Count; i++)
            {
                string detailUrl = string.Format("https://{0}/{1}", rootUrl, detailList[i]);
                var doc = Froms.GetHtmlDocument(detailUrl);
                if (doc == null)
                {
                    // The message box blocks the crawl until the user dismisses it, and the page
                    // is then skipped.
                    MessageBox.Show(string.Format("{0}获取失败", detailUrl));
                    continue;
                }
                // These values stay null or 0 when the heading does not match the expected shape;
                // records are still produced without them.
                string vol = null;  //相当于期刊号
                string issue = null;
                string publish_time = null;//发布时间
                int yearg = 0;
                int month = 0;
                IHtmlElement dHead = doc.Find("h1").GetFirstIHtmlElement();
                if (dHead != null)
                {
                    string tt = dHead.InnerText();
                    if (!string.IsNullOrWhiteSpace(tt))
                    {
                        // "The Mineralogical Record - Volume 2, Number 1, Pages 1-32"
                        List<string> ll = tt.Split(new string[] { "—", "-" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        // The heading is split on em dashes and hyphens, and only a three-piece
                        // result (name, volume/issue text, date) is used.
                        if (ll.Count == 3)
                        {
                            string issueVol = ll[1].Trim();
                            // Anything from the last occurrence of the URL-decoded character
                            // onward is removed before volume and issue are split out.
                            int nbspIndex = issueVol.LastIndexOf(HttpUtility.UrlDecode("%c2%a0"));
                            if (nbspIndex >= 0) issueVol = issueVol.Substring(0, nbspIndex);
                            // For example, "Vol. 2, No. 1" splits on commas and periods into
                            // "Vol", " 2", " No", " 1", which gives vol "2" and issue "1"; any
                            // other piece count leaves both null.
                            var ii = issueVol.Split(new string[] { ",", "." }, StringSplitOptions.RemoveEmptyEntries).ToList();
                            if (ii.Count == 4)
                            {
                                vol = ii[1].Trim();
                                issue = ii[3].Trim();
                            }
                            // The third piece is stored as the publication time, and year and
                            // month are parsed from it.
                            publish_time = ll[2].Trim();
                            yearg = Froms.GetYearFromStr(publish_time);
                            month = Froms.GetMonthFromStr(publish_time);
                        }
                    }
                }

                List<List<IHtmlElement>> groupList;
                List<TitleAuthors> tas = null;
                // An exception while grouping or parsing articles is reported through
                // InsertErrorEvent, and the whole page is skipped, so it yields no partial
                // records.
                try
                {
                    groupList = GetTitleAuthorElement(doc);
                    tas = GetTitleAuthors(groupList);
                }
                catch (Exception e)
                {
                    InsertErrorEvent(this, new InsertErr
                    {
                        reason = e.Message,
                        url = detailUrl
                    });
                    continue;
                }
                for (int num = 0; num < tas.Count; num++)
                {
                    TitleAuthors ta = tas[num];
                    DataYuan yy = new DataYuan
                    {

                        vol = vol,
                        issue = issue,
                        publish_time = publish_time,
                        year = yearg,
                        month = month,
                        title = ta.title
                    };
                    // Only the first three authors are copied onto the record.
                    if (ta.authorList != null && ta.authorList.Count > 0)
                    {
                        int count = ta.authorList.Count;
                        if (count > 0) yy.author1 = ta.authorList[0];
                        if (count > 1) yy.author2 = ta.authorList[1];
                        if (count > 2) yy.author3 = ta.authorList[2];
                    }
                    // Fixed catalogue values and the issue page URL are written onto every record.
                    yy.db_name = "MINI";
                    yy.catogry = "05";
                    yy.organization = "The Mineralogical Record, Inc";
                    yy.ref_page = detailUrl;
                    yy.series_name = "Mineralogical Record";
                    yy.publisher = " The Mineralogical Record, Inc";
                    yy.ref_domain = rootUrl;
                    InsertSuccEvent(this, new InsertSucc
                    {
                        yuan = yy,
                        md5 = null
                    });
                    NowSucSum++;
                    ShowProcessEvent(null, new ShowProces
                    {
                        sum = detailList.Count,
                        nowNum = i,
                        NowSum = NowSucSum
                    });
                }
            }
            CompleteEvent(null, null);
        }

        /// <summary>
        /// Handles two group shapes: a section whose heading row has one cell followed by
        /// three-cell article rows, and an article whose first row holds the title and whose second
        /// row holds the author in an em element.
        /// </summary>
        private List<TitleAuthors> GetTitleAuthors(List<List<IHtmlElement>> groupList)
        {
            List<TitleAuthors> tas = new List<TitleAuthors>();
            for (int i = 0; i < groupList.Count; i++)
            {
                try
                {
                    List<IHtmlElement> ll = groupList[i];
                    var tds = ll[0].Find("td");
                    if (tds != null && tds.Count() == 1)
                    {
                        // Each three-cell row after the heading becomes one article: the heading
                        // "H" and the first cell "T" give the title "H T", and the second cell is
                        // the only author.
                        var thome = ll[0].Find("td").GetFirstIHtmlElement().InnerText();
                        if (!string.IsNullOrWhiteSpace(thome))
                        {
                            for (int j = 1; j < ll.Count; j++)
                            {
                                var tds1 = ll[j].Find("td").ToList();
                                if (tds1.Count == 3)
                                {
                                    var pp = tds1[0].InnerText();
                                    var aa = tds1[1].InnerText();
                                    if (!string.IsNullOrWhiteSpace(pp))
                                        tas.Add(new TitleAuthors { title = thome + " " + pp, authorList = new List<string> { aa } });
                                }

                            }
                        }
                    }
                    else
                    {
                        // Any first row that does not have exactly one cell is treated as a single
                        // article.
                        var tArt = ll[0];
                        // Needs at least two rows; GetTitleAuthorElement only emits groups of two
                        // or more.
                        var aArt = ll[1];
                        var title = tArt.Find("td").GetFirstIHtmlElement().InnerText();
                        var author = aArt.Find("em").GetFirstIHtmlElement();
                        string sAuthor = null;
                        // sAuthor stays null when there is no em element, and the author list then
                        // holds one null entry.
                        if (author != null) sAuthor = author.InnerText();
                        if (!string.IsNullOrWhiteSpace(title))
                            tas.Add(new TitleAuthors { title = title, authorList = new List<string> { sAuthor } });
                    }
                }
                catch
                {
                    throw;
                }
            }
            return tas;
        }
        /// <summary>
        /// Splits the rows of the last table nested three levels deep into groups, using rows that
        /// contain an image as separators. For example, rows A, B, image, C, image, D, E give the
        /// groups [A, B] and [D, E]; C is dropped because a single-row group is never kept.
        /// </summary>
        private List<List<IHtmlElement>> GetTitleAuthorElement(IHtmlDocument doc)
        {
            List<List<IHtmlElement>> titleAuthorList = new List<List<IHtmlElement>>();
            try
            {

                var table = doc.Find("body table table table ").LastOrDefault();
                if (table != null)
                {
                    //基于垂直方向排列的tr和图片交替按序排列
                    var trs = table.Find("tr").ToList();
                    List<IHtmlElement> trgroup = new List<IHtmlElement>();
                    for (int i = 0; i < trs.Count; i++)
                    {
                        var tr = trs[i];
                        var img = tr.Find("img").GetFirstIHtmlElement();
                        if (img == null)
                        {
                            trgroup.Add(tr);
                        }
                        else
                        {
                            if (trgroup.Count > 1) titleAuthorList.Add(trgroup);
                            // A new list is started instead of clearing the old one, because the
                            // stored group still refers to it.
                            trgroup = new List<IHtmlElement>();
                        }
                    }
                    // A trailing group after the last image counts as well.
                    if (trgroup.Count > 1) titleAuthorList.Add(trgroup);
                }
            }
            catch
            {
                throw;
            }
            return titleAuthorList;
        }

        /// <summary>
        /// 获取每年的详情url地址
        /// </summary>
        /// <param name="yearUrl"></param>
        /// <returns></returns>
        private List<string> DetailByYear(string yearUrl)
        {
            // Uses the fourth table nested three levels deep and collects the href of the first
            // anchor in each of its cells; fewer than four such tables, or a page that cannot be
            // loaded, gives an empty list.
            List<string> dlist = new List<string>();
            var doc = Froms.GetHtmlDocument(yearUrl);
            if (doc != null)
            {
                var els = doc.Find("body table table table").ToList();
                if (els != null && els.Count >= 4)
                {
                    var tr = els[3];
                    var tds = tr.Find("td");
                    if (tds != null && tds.Count() > 0)
                    {
                        tds.ToList().ForEach(x =>
                        {
                            var aEl = x.Find("a").GetFirstIHtmlElement();
                            if (aEl != null)
                            {
                                string ss = aEl.Attribute("href").Value();
                                if (!string.IsNullOrWhiteSpace(ss))
                                    dlist.Add(ss);
                            }
                        });

                    }
                }
            }
            return dlist;

        }
        /// <summary>
        /// 年份的Url的Hrefd
        /// </summary>
        /// <returns></returns>
        private List<string> GetYears(string ruUrl)
        {
            List<string> urList;
            // Fetches the raw HTML and parses it separately; parse exceptions are swallowed, so
            // null means the page could not be read.
            var str = Froms.GethtmlStr(ruUrl);
            if (string.IsNullOrWhiteSpace(str)) return null;
            IHtmlDocument doc = null;
            try
            {
                doc = new JumonyParser().Parse(str);
            }
            catch
            {

            }
            if (doc == null) return null;
            var di = doc.Find("body table table table").GetDiJi(1);
            // Each step uses ?. so that a missing table, cell or anchor set ends in null, and null
            // or no anchors returns null instead of an empty list.
            var el = di?.Find("table").GetFirstIHtmlElement()?.Find("td").GetFirstIHtmlElement()?.Find("a");
            if (el == null || el.Count() == 0) return null;
            urList = new List<string>();
            el.ToList().ForEach(a =>
            {
                string href = a.Attribute("href").Value();
                // Empty hrefs are skipped, and the rest are returned relative for GetDetailData to
                // prefix with the host.
                if (!string.IsNullOrWhiteSpace(href))
                    urList.Add(href);
            });
            return urList;
        }
    }
}
